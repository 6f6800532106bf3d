using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One wall block around the owned floor. Its sprite joins up with the walls on its four sides;
/// a wall that holds a socket opening draws the opening instead. Walls are layered with the
/// equipment of their building.
/// </summary>
public class Wall : BigPharmaBase, Relayered, IComparable<Relayered>
{
	public int m;
	public int n;
	public Coord coord;

	private SocketTile _socketTile;
	private RelayeredInfo relayeredInfo;
	private List<Coord> coords;

	private tk2dSprite _sprite = null;
	public tk2dSprite sprite {
		get {
			if (_sprite == null) {
				_sprite = GetComponent<tk2dSprite>();
			}
			return _sprite;
		}
	}

	/// <summary>
	/// Setting the socket opening hands this wall to the socket, which then takes its place in the
	/// wall as a piece of equipment.
	/// </summary>
	public SocketTile socketTile {
		get {
			return _socketTile;
		}
		set {
			_socketTile = value;
			_socketTile.AttachToWall(this);
		}
	}

	public void Setup(int m, int n)
	{
		this.m = m;
		this.n = n;
		coord = new Coord(m, n);
		coords = new List<Coord>() { coord };
		gameObject.name = "Wall " + m + "," + n;
	}

	/// <summary>
	/// The sprite name ends with one bit per side that has a wall: 1 for +m, 2 for +n, 4 for -m
	/// and 8 for -n. For example a wall with walls at +m and -m is "wall_5".
	/// </summary>
	public void UpdateSprite()
	{
		if (_socketTile != null) {
			sprite.SetSprite("wall_socket_" + _socketTile.angle);
			return;
		}
		int mask = 0;
		for (int d = 0; d < 4; d++) {
			Coord c = coord + TWMath.adjacents[d];
			if (backbone.grid.wallMatrix[c.m, c.n] != null) {
				mask |= 1 << d;
			}
		}
		sprite.SetSprite("wall_" + mask);
	}

	public List<Coord> GetCoords()
	{
		return coords;
	}

	public void SetOrder(int order)
	{
		sprite.SortingOrder = order;
	}

	public RelayeredInfo GetRelayeredInfo()
	{
		return relayeredInfo;
	}

	public void AssignRelayeredInfo(RelayeredInfo newInfo)
	{
		relayeredInfo = newInfo;
	}

	/// <summary>
	/// Same ordering as equipment: 1 when the other piece is at or beyond this wall on both axes,
	/// -1 when at or before it on both, and 0 when they are too far apart to overlap.
	/// </summary>
	public int CompareTo(Relayered other)
	{
		int closestX = 99;
		int closestY = 99;
		int direction = 0;
		foreach (Coord otherC in other.GetCoords()) {
			int dx = otherC.m - m;
			int dy = otherC.n - n;
			closestX = Mathf.Min(closestX, Mathf.Abs(dx));
			closestY = Mathf.Min(closestY, Mathf.Abs(dy));
			if (direction != 0) {
				continue;
			}
			if (dx >= 0 && dy >= 0) {
				direction = 1;
			} else if (dx <= 0 && dy <= 0) {
				direction = -1;
			}
		}

		if (closestX > Grid.MAX_ORDER_DISTANCE || closestY > Grid.MAX_ORDER_DISTANCE) {
			return 0;
		}
		return direction;
	}
}
