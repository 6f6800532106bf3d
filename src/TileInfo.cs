using System;

/// <summary>
/// Saved form of one tile of a plot: its position, its paint (p, a sprite name) and its paint
/// colour number (c, -1 for a paint without colours).
/// </summary>
[Serializable]
public class TileInfo
{
	public int m;
	public int n;
	public string p;
	public int c;

	public TileInfo()
	{
	}

	public TileInfo(int m, int n)
	{
		this.m = m;
		this.n = n;
		this.c = -1;
	}

	public Coord GetCoord()
	{
		return new Coord(m, n);
	}
}
