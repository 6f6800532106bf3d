/*
 * Models one plot of a building as a set of grid tiles, with a purchase state and links to
 * neighbouring plots by index. The tiles are serialized as a list and mirrored in a coordinate
 * dictionary for lookups. After loading, Setup must run to fill that dictionary and to turn
 * connectedPlotNumbers into Plot references taken from the parent building. Offset and Rotate
 * rebuild the dictionary as they move tiles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Plot {
	public List<TileInfo> tiles = new List<TileInfo>();
	public bool purchased;
	public List<int> connectedPlotNumbers = new List<int>();
	public bool isStartingPlot;

	[NonSerialized] private bool plotButtonCreated;
	[NonSerialized] private Dictionary<Coord, TileInfo> _tilesByCoord;
	/// <summary>
	/// Not saved; Setup rebuilds it from connectedPlotNumbers.
	/// </summary>
	[NonSerialized] private List<Plot> connectedPlots = new List<Plot>();

	public Plot() { }

	Dictionary<Coord, TileInfo> tilesByCoord {
		get {
			if (_tilesByCoord == null) {
				_tilesByCoord = new Dictionary<Coord, TileInfo>();
			}
			return _tilesByCoord;
		}
	}

	public List<Plot> GetConnectedPlots() {
		return connectedPlots;
	}

	public void SetPlotButtonCreated() {
		plotButtonCreated = true;
	}

	public bool IsPlotButtonCreated() {
		return plotButtonCreated;
	}

	public void AddPlotConnection(Plot plot) {
		connectedPlots.Add(plot);
	}

	/// <summary>
	/// Adds the fixed increase from the game settings to the given cost.
	/// </summary>
	public static int IncreaseCost(int nextPlotCost) {
		return nextPlotCost + Backbone.instance.currentGame.gameSettings.plotCostIncrease;
	}

	public void Setup(Building parent) {
		foreach (int i in connectedPlotNumbers) {
			connectedPlots.Add(parent.plots[i]);
		}
		foreach (TileInfo ti in tiles) {
			tilesByCoord[ti.GetCoord()] = ti;
		}
	}

	#region Tiles
	public List<TileInfo> GetTileCoords() {
		return tiles;
	}

	public bool DoesContainTile(int m, int n) {
		return DoesContainTile(new Coord(m, n));
	}

	public bool DoesContainTile(Coord c) {
		return tilesByCoord.ContainsKey(c);
	}

	public void AddTileAt(int m, int n) {
		Coord coord = new Coord(m, n);
		if (!DoesContainTile(coord)) {
			TileInfo tileInfo = new TileInfo(m, n);
			tiles.Add(tileInfo);
			tilesByCoord[coord] = tileInfo;
		}
	}

	public void RemoveTileAt(int m, int n) {
		Coord coord = new Coord(m, n);
		if (DoesContainTile(coord)) {
			TileInfo tileInfo = tilesByCoord[coord];
			tilesByCoord.Remove(coord);
			tiles.Remove(tileInfo);
		}
	}
	#endregion

	public void CalculatePlotConnections(Building parent, int myPlotNumber) {
		// Recomputes neighbours by checking every adjacent cell of every tile. A negative plot
		// number means no plot there, and this plot's own number and duplicates are skipped. Only
		// the numbers change; Setup turns them into references.
		connectedPlotNumbers.Clear();
		foreach (TileInfo ti in tiles) {
			for (int i = 0; i < TWMath.adjacents.Length; i++) {
				int plotNumber = parent.GetPlotNumberFromTile(ti.GetCoord() + TWMath.adjacents[i]);
				if (plotNumber >= 0 && plotNumber != myPlotNumber && !connectedPlotNumbers.Contains(plotNumber)) {
					connectedPlotNumbers.Add(plotNumber);
				}
			}
		}
	}

	public Vector3 GetCenter() {
		// Mean tile position on the x-z plane.
		Vector3 v = Vector3.zero;
		int i = 0;
		foreach (TileInfo ti in tiles) {
			v += new Vector3(ti.m, 0, ti.n);
			i++;
		}
		return v / i;
	}

	public float GetAverageDistanceFromCenter() {
		Vector3 c = GetCenter();
		float d = 0;
		int i = 0;
		foreach (TileInfo ti in tiles) {
			d += (new Vector3(ti.m, 0, ti.n) - c).magnitude;
			i++;
		}
		return d / i;
	}

	public float GetAspectRatio() {
		// Get dimensions of box
		Coord min = new Coord(99, 99);
		Coord max = new Coord(-99, -99);
		foreach (TileInfo ti in tiles) {
			min = min.Min(ti.GetCoord());
			max = max.Max(ti.GetCoord());
		}
		int width = max.m - min.m;
		int height = max.n - min.n;
		int smaller = Mathf.Min(width, height);
		float larger = Mathf.Max(width, height);
		return smaller / larger;
	}

	public void Offset(int dX, int dZ) {
		// Clears and refills the lookup, because every key changes.
		tilesByCoord.Clear();
		foreach (TileInfo ti in tiles) {
			ti.m += dX;
			ti.n += dZ;
			tilesByCoord[ti.GetCoord()] = ti;
		}
	}

	public void Rotate(int angle) {
		tilesByCoord.Clear();
		foreach (TileInfo ti in tiles) {
			Vector3 v = new Vector3(ti.m, 0, ti.n);
			// Rotates about the origin and snaps to the grid: 90 degrees maps (1, 0) to (0, -1).
			v = Quaternion.Euler(0, angle, 0) * v;
			ti.m = Mathf.RoundToInt(v.x);
			ti.n = Mathf.RoundToInt(v.z);
			tilesByCoord[ti.GetCoord()] = ti;
		}
	}

	public void Paint(string paint, int c) {
		foreach (TileInfo ti in tiles) {
			ti.p = paint;
			ti.c = c;
		}
	}

	public void PaintTile(string paint, int cNumber, int m, int n) {
		Coord coord = new Coord(m, n);
		if (tilesByCoord.ContainsKey(coord)) {
			TileInfo ti = tilesByCoord[coord];
			ti.p = paint;
			ti.c = cNumber;
		}
	}

}
