/*
 * An integer pair m,n with value equality, used both for tile indexes and for world-unit points.
 * List Contains and Remove calls on Coord lists rely on the Equals override here.
 */
using UnityEngine;
using System;

[Serializable]
public class Coord : IEquatable<object>
{
    public int m;
    public int n;
    
    public Coord()
    {
    }
    
    public Coord(int m, int n)
    {
        this.m = m;
        this.n = n;
    }
    
    public Coord Min(Coord c)
    {
        return new Coord(Mathf.Min(m, c.m), Mathf.Min(n, c.n));
    }

    public Coord Max(Coord c)
    {
        return new Coord(Mathf.Max(m, c.m), Mathf.Max(n, c.n));
    }
    
    /// <summary>
    /// Rotates about the Y axis, with m as x and n as z, and rounds the result. For example, 1,0
    /// turned by 90 gives 0,-1. It returns a new Coord and leaves this one unchanged.
    /// </summary>
    public Coord Rotate(int angle)
    {
        Vector3 vector = new Vector3(this.m, 0, this.n);
        vector = Quaternion.Euler(0, angle, 0) * vector;
        return new Coord(Mathf.RoundToInt(vector.x), Mathf.RoundToInt(vector.z));
    }
    
    public override bool Equals(object obj)
    {
        // Only an object of exactly type Coord can be equal; an instance of a subclass never is.
        if (obj != null && obj.GetType() == typeof(Coord)) {
            Coord c = (Coord) obj;
            return (this.m == c.m && this.n == c.n);
        }
        return false;
    }

    public override int GetHashCode()
    {
        return 27644437 * m + 12342 * n;
    }
    
    public override string ToString()
    {
        return m + "," + n;
    }
    
    public static Coord operator+(Coord c1, Coord c2)
    {
        return new Coord(c1.m + c2.m, c1.n + c2.n);
    }

    public static Coord operator-(Coord c1, Coord c2)
    {
        return new Coord(c1.m - c2.m, c1.n - c2.n);
    }
     
    public static Vector2 operator*(Coord c, float f)
    {
        return new Vector2(c.m * f, c.n * f);
    }
}
