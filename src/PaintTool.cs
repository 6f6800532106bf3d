using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Paints what a click or a drag goes over, each for the paint cost: a belt in the first belt
/// colour, a bought tile with nothing on it in the first colour paint Tile lists. Tiles under
/// machines are left alone.
/// </summary>
public class PaintTool : MouseTool {

	private bool dragging = false;
	private int startM;
	private int startN;
	private List<Coord> toPaint = new List<Coord>();

	public override string GetId() {
		return "PaintTool";
	}

	/// <summary>
	/// Highlights what would be painted: the tile under the cursor, or the line from the drag start.
	/// </summary>
	public override void UpdateGraphics(Vector3 toolWorldPos, int m, int n) {
		Coord end = new Coord(m, n);
		toPaint.Clear();
		foreach (Coord c in BrimeTec.GetCoordsBetweenTwoPoints(dragging ? new Coord(startM, startN) : end, end)) {
			Tile t = backbone.grid.tiles[c.m, c.n];
			Equipment e = backbone.grid.equipment[c];
			if (e != null ? e.IsOfTypeOrSubtype(typeof(Belt)) : t != null && t.isPurchased) {
				toPaint.Add(c);
			}
		}
		backbone.gameGUI.productionGUI.tileHighlightManager.ClearAndAddHighlightToCoords(toPaint, Color.white);
	}

	/// <summary>
	/// A press starts afresh, so a drag the picker cut short (another tool picked) is forgotten.
	/// </summary>
	public override void OnLeftDown() {
		dragging = false;
	}

	public override void OnLeftUp() {}
	public override void OnRightDown() {}
	public override void OnRightUp() {}

	public override void OnLeftClick() {
		Paint();
	}

	public override void OnRightClick() {
		backbone.toolPicker.DeselectTool();
	}

	public override void OnDragStart(Vector3 startPos, int m, int n) {
		dragging = true;
		startM = m;
		startN = n;
	}

	/// <summary>
	/// Paints the line the last UpdateGraphics found.
	/// </summary>
	public override void OnDragEnd(Vector3 endPos, int m, int n) {
		dragging = false;
		Paint();
	}

	public override void SetSubtype(string subtype) {}

	public override Vector3 GetToolOffset() {
		return Vector3.zero;
	}

	public override bool RotateTool(float direction) {
		return false;
	}

	private void Paint() {
		int cost = backbone.store.paintData.cost;
		if (!backbone.money.IsHaveEnoughMoney(cost * toPaint.Count)) {
			backbone.soundBox.PlaySound("cannot_afford", 1f);
			backbone.notificationBox.SetText(BigPharmaBase.SS("&insufficientfunds>"));
			backbone.soundBox.PlaySound("VO.insufficient_funds", 1f);
			return;
		}
		foreach (Coord c in toPaint) {
			Equipment e = backbone.grid.equipment[c];
			if (e != null) {
				((Belt)e).Paint(0);
			} else {
				backbone.grid.tiles[c.m, c.n].Paint(Tile.RANDOM_COLOR_PAINTS[0], 0, true);
			}
			backbone.money.SubtractMoney(cost, new Vector3(c.m, 0, c.n));
			backbone.currentGame.AddCapitalCost(cost);
		}
	}
}
