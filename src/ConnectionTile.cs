using UnityEngine;

/// <summary>
/// One floor tile of a corridor joining two buildings. Its sprite joins up with the corridor
/// tiles on its four sides.
/// </summary>
public class ConnectionTile : BigPharmaBase
{
	public int m;
	public int n;

	private tk2dSprite _sprite = null;
	public tk2dSprite sprite {
		get {
			if (_sprite == null) {
				_sprite = GetComponent<tk2dSprite>();
			}
			return _sprite;
		}
	}

	public void SetUp(int m, int n)
	{
		this.m = m;
		this.n = n;
		gameObject.name = "Connection " + m + "," + n;
	}

	/// <summary>
	/// The sprite name ends with one bit per side joined to another corridor tile: 1 for +m, 2 for
	/// +n, 4 for -m and 8 for -n.
	/// </summary>
	public void UpdateSprite()
	{
		int mask = 0;
		for (int d = 0; d < 4; d++) {
			Coord c = new Coord(m, n) + TWMath.adjacents[d];
			if (backbone.grid.connectionTiles[c.m, c.n] != null) {
				mask |= 1 << d;
			}
		}
		sprite.SetSprite("connection_" + mask);
	}
}
