using UnityEngine;

/// <summary>
/// The tool in use whenever no other tool is picked: a click on a piece of equipment selects it and
/// shows it in the inspector (an idle socket also opens the ingredient sidebar), a click on empty
/// floor or a right click clears the selection.
/// </summary>
public class SelectTool : MouseTool {

	private Equipment _selected;
	private int m;
	private int n;

	/// <summary>
	/// Setting this tells the old and new socket (they light up) and the inspector.
	/// </summary>
	public Equipment selected {
		get {
			return _selected;
		}
		set {
			if (_selected != null && _selected.GetType() == typeof(Socket)) {
				((Socket)_selected).SetSelected(false);
			}
			_selected = value;
			if (_selected != null && _selected.GetType() == typeof(Socket)) {
				((Socket)_selected).SetSelected(true);
			}
			if (backbone.inspector != null) {
				backbone.inspector.selected = _selected;
			}
		}
	}

	public override string GetId() {
		return "SelectTool";
	}

	public override void UpdateGraphics(Vector3 toolWorldPos, int m, int n) {
		this.m = m;
		this.n = n;
	}

	public override void OnLeftDown() {}
	public override void OnLeftUp() {}
	public override void OnRightDown() {}
	public override void OnRightUp() {}

	public override void OnLeftClick() {
		Equipment e = backbone.grid.equipment[new Coord(m, n)];
		if (e != null && e != selected) {
			selected = e;
			// A socket that neither imports nor exports yet asks what to import.
			if (e.GetType() == typeof(Socket) && ((Socket)e).state == Socket.State.NONE) {
				backbone.toolPicker.ChooseImport((Socket)e);
			}
		} else {
			selected = null;
		}
	}

	public override void OnRightClick() {
		selected = null;
	}

	public override void OnDragStart(Vector3 startPos, int m, int n) {}
	public override void OnDragEnd(Vector3 endPos, int m, int n) {}

	public override void SetSubtype(string subtype) {}

	public override Vector3 GetToolOffset() {
		return Vector3.zero;
	}

	public override bool RotateTool(float direction) {
		return false;
	}
}
