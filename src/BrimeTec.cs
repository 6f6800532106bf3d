using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Grid and debugging helpers. Those TWMath also carries are handed on to TWMath.
/// </summary>
public static class BrimeTec {

	public static Coord[] adjacents {
		get {
			return TWMath.adjacents;
		}
	}

	/// <summary>
	/// The cell itself, then its four neighbours in direction order.
	/// </summary>
	public static Coord[] centreThenAdjacents = new Coord[] {
		new Coord(0, 0),
		TWMath.adjacents[0],
		TWMath.adjacents[1],
		TWMath.adjacents[2],
		TWMath.adjacents[3]
	};

	public static int mod(int x, int m) {
		return TWMath.mod(x, m);
	}

	public static float mod(float x, float m) {
		return TWMath.mod(x, m);
	}

	public static IEnumerator DoInOneFrame(Callback callback) {
		return TWMath.DoInOneFrame(callback);
	}

	public static string GenerateUniqueProductId(Effect[] effects, int concentration, Drug.Type type, string player) {
		return TWMath.GenerateUniqueProductId(effects, concentration, type, player);
	}

	public static string GetUppercaseFirst(string s) {
		return TWMath.GetUppercaseFirst(s);
	}

	/// <summary>
	/// The cells on the straight line from start to end, both included, one per step along the
	/// longer axis (Bresenham).
	/// </summary>
	public static List<Coord> GetCoordsBetweenTwoPoints(Coord start, Coord end) {
		List<Coord> coords = new List<Coord>();
		int dm = System.Math.Abs(end.m - start.m);
		int dn = System.Math.Abs(end.n - start.n);
		int sm = start.m < end.m ? 1 : -1;
		int sn = start.n < end.n ? 1 : -1;
		int err = dm - dn;
		int m = start.m;
		int n = start.n;
		while (true) {
			coords.Add(new Coord(m, n));
			if (m == end.m && n == end.n) {
				break;
			}
			int e2 = 2 * err;
			if (e2 > -dn) {
				err -= dn;
				m += sm;
			}
			if (e2 < dm) {
				err += dm;
				n += sn;
			}
		}
		return coords;
	}

	/// <summary>
	/// Effect ids in slot order for logs, "-" for an empty slot: "acne, -, cough, -".
	/// </summary>
	public static string PrintEffects(Effect[] effects) {
		List<string> ids = new List<string>();
		foreach (Effect effect in effects) {
			ids.Add(effect != null ? effect.id : "-");
		}
		return string.Join(", ", ids.ToArray());
	}

	/// <summary>
	/// New outer and inner lists; the elements are shared. No list copies to null.
	/// </summary>
	public static List<List<T>> DeepCopyListOfLists<T>(List<List<T>> list) {
		if (list == null) {
			return null;
		}
		List<List<T>> copy = new List<List<T>>();
		foreach (List<T> inner in list) {
			copy.Add(new List<T>(inner));
		}
		return copy;
	}
}
