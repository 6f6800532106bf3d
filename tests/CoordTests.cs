/*
 * Checks Coord's arithmetic, equality, hashing, text form and rotation in one test, on small
 * worked values.
 */
using UnityEngine;
using Xunit;

public class CoordTests
{
	[Fact]
	public void ArithmeticEqualityAndRotation()
	{
		Coord a = new Coord(3, -2);
		Assert.Equal(new Coord(4, 0), a + new Coord(1, 2));
		Assert.Equal(new Coord(2, -4), a - new Coord(1, 2));
		Assert.Equal(new Vector2(1.5f, -1f), a * 0.5f);
		// Min and Max work per component: Min takes x from a and y from the argument, and Max does
		// the reverse.
		Assert.Equal(new Coord(3, -3), a.Min(new Coord(5, -3)));
		Assert.Equal(new Coord(5, -2), a.Max(new Coord(5, -3)));
		Assert.Equal(a.GetHashCode(), new Coord(3, -2).GetHashCode());
		Assert.Equal("3,-2", a.ToString());
		// The engine's left-handed turn: at 90 degrees (1,0) becomes (0,-1).
		Assert.Equal(new Coord(0, -1), new Coord(1, 0).Rotate(90));
		Assert.Equal(new Coord(-1, 0), new Coord(1, 0).Rotate(180));
	}
}
