using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tints a set of floor tiles, such as the line a delete drag covers. Highlights are kept and
/// reused: a cleared one is only switched off.
/// </summary>
public class TileHighlightManager : BigPharmaBase {

	private Dictionary<Coord, TileHighlight> highlightByCoord = new Dictionary<Coord, TileHighlight>();
	private List<TileHighlight> spare = new List<TileHighlight>();

	/// <summary>
	/// Clears every highlight, then highlights coords in color.
	/// </summary>
	public void ClearAndAddHighlightToCoords(List<Coord> coords, Color color) {
		ClearTiles();
		AddHighlightToCoords(coords, color);
	}

	/// <summary>
	/// A tile already highlighted takes the new color.
	/// </summary>
	public void AddHighlightToCoords(List<Coord> coords, Color color) {
		foreach (Coord c in coords) {
			TileHighlight highlight;
			if (!highlightByCoord.TryGetValue(c, out highlight)) {
				highlight = GetSpare();
				highlight.transform.position = new Vector3(c.m, 0, c.n);
				highlight.gameObject.SetActive(true);
				highlightByCoord[c] = highlight;
			}
			highlight.GetComponent<tk2dSprite>().color = color;
		}
	}

	public void ClearTiles() {
		foreach (TileHighlight highlight in highlightByCoord.Values) {
			highlight.gameObject.SetActive(false);
			spare.Add(highlight);
		}
		highlightByCoord.Clear();
	}

	private TileHighlight GetSpare() {
		if (spare.Count > 0) {
			TileHighlight highlight = spare[spare.Count - 1];
			spare.RemoveAt(spare.Count - 1);
			return highlight;
		}
		return backbone.AddToGameplay(backbone.CreateTileHighlight().gameObject).GetComponent<TileHighlight>();
	}
}
