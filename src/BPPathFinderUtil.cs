using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds belt paths over the floor. It keeps a walkable map over a rectangle of the grid: width by
/// height cells starting at (originM, originN). A cell is walkable when it is purchased floor with
/// nothing built on it; the grid keeps the map up to date as equipment comes and goes.
/// </summary>
public class BPPathFinderUtil
{
	// A step costs this much and a turn costs 1, so among the shortest paths the one with the
	// fewest turns wins.
	private const int STEP_COST = 1000;

	private int width;
	private int height;
	private int originM;
	private int originN;
	private bool[,] walkable;

	public BPPathFinderUtil(Grid grid, int width, int height, int originM, int originN)
	{
		this.width = width;
		this.height = height;
		this.originM = originM;
		this.originN = originN;
		walkable = new bool[width, height];
		for (int i = 0; i < width; i++)
		{
			for (int j = 0; j < height; j++)
			{
				Tile t = grid.tiles[i + originM, j + originN];
				walkable[i, j] = t != null && t.isPurchased && t.equipment == null;
			}
		}
	}

	/// <summary>
	/// Cells outside the map are ignored.
	/// </summary>
	public void SetWalkable(int m, int n, bool isWalkable)
	{
		int i = m - originM;
		int j = n - originN;
		if (i >= 0 && j >= 0 && i < width && j < height)
		{
			walkable[i, j] = isWalkable;
		}
	}

	public void SetWalkable(Coord c, bool isWalkable)
	{
		SetWalkable(c.m, c.n, isWalkable);
	}

	public bool IsWalkable(int m, int n)
	{
		int i = m - originM;
		int j = n - originN;
		return i >= 0 && j >= 0 && i < width && j < height && walkable[i, j];
	}

	/// <summary>
	/// The shortest path over walkable cells from start to end, both included, with as few turns
	/// as possible; null when there is none. The start cell itself need not be walkable (a drag
	/// may begin on a belt), but every other cell must be.
	/// </summary>
	public List<Coord> GetPathBetween(Coord start, Coord end)
	{
		if (start.Equals(end))
		{
			return new List<Coord>() { start };
		}
		if (!IsWalkable(end.m, end.n))
		{
			return null;
		}

		// A search state is a cell plus the direction it was entered from (4 for the start).
		Dictionary<long, int> cost = new Dictionary<long, int>();
		Dictionary<long, long> cameFrom = new Dictionary<long, long>();
		PriorityQueue<long, int> open = new PriorityQueue<long, int>();
		long startKey = Key(start.m, start.n, 4);
		cost[startKey] = 0;
		open.Enqueue(startKey, 0);

		while (open.Count > 0)
		{
			long key;
			int priority;
			open.TryDequeue(out key, out priority);
			if (priority > cost[key])
			{
				continue;
			}
			int m, n, dir;
			FromKey(key, out m, out n, out dir);
			if (m == end.m && n == end.n)
			{
				return BuildPath(cameFrom, key, startKey);
			}
			for (int d = 0; d < 4; d++)
			{
				Coord next = new Coord(m, n) + TWMath.adjacents[d];
				if (!IsWalkable(next.m, next.n))
				{
					continue;
				}
				int nextCost = priority + STEP_COST + ((dir != 4 && dir != d) ? 1 : 0);
				long nextKey = Key(next.m, next.n, d);
				int known;
				if (!cost.TryGetValue(nextKey, out known) || nextCost < known)
				{
					cost[nextKey] = nextCost;
					cameFrom[nextKey] = key;
					open.Enqueue(nextKey, nextCost);
				}
			}
		}
		return null;
	}

	private List<Coord> BuildPath(Dictionary<long, long> cameFrom, long key, long startKey)
	{
		List<Coord> path = new List<Coord>();
		int m, n, dir;
		while (true)
		{
			FromKey(key, out m, out n, out dir);
			path.Add(new Coord(m, n));
			if (key == startKey)
			{
				break;
			}
			key = cameFrom[key];
		}
		path.Reverse();
		return path;
	}

	private long Key(int m, int n, int dir)
	{
		return ((long)(m - originM) * height + (n - originN)) * 5 + dir;
	}

	private void FromKey(long key, out int m, out int n, out int dir)
	{
		dir = (int)(key % 5);
		long cell = key / 5;
		m = (int)(cell / height) + originM;
		n = (int)(cell % height) + originN;
	}
}
