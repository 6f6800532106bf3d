using UnityEngine;

/// <summary>
/// Base of the production tools. A tool is a plain object, not a component: the ToolPicker reads
/// the mouse over the grid every frame and hands the cursor position and the button events to the
/// selected tool through these members.
/// </summary>
public abstract class MouseTool {

	/// <summary>
	/// What a tool reports for the tiles under its preview. NO_TILE: off the grid or on a tile not
	/// bought. BLOCKED: something is in the way. MISMATCH: the piece would not join its neighbours.
	/// </summary>
	public enum SpaceValid {
		VALID,
		BLOCKED,
		MISMATCH,
		NO_TILE
	}

	protected Backbone backbone {
		get {
			return SingletonPrefab<Backbone>.instance;
		}
	}

	public abstract string GetId();

	/// <summary>
	/// Called every frame while the tool is selected and the cursor is over the grid. toolWorldPos
	/// is the cursor on the ground plane; m and n are the tile under it.
	/// </summary>
	public abstract void UpdateGraphics(Vector3 toolWorldPos, int m, int n);

	public abstract void OnLeftDown();
	public abstract void OnLeftUp();
	public abstract void OnRightDown();
	public abstract void OnRightUp();

	/// <summary>
	/// A press and release on the same tile.
	/// </summary>
	public abstract void OnLeftClick();
	public abstract void OnRightClick();

	/// <summary>
	/// The left button went down on one tile and the cursor has left it: m and n are the tile the
	/// press started on.
	/// </summary>
	public abstract void OnDragStart(Vector3 startPos, int m, int n);
	public abstract void OnDragEnd(Vector3 endPos, int m, int n);

	public abstract void SetSubtype(string subtype);

	public abstract Vector3 GetToolOffset();

	/// <summary>
	/// direction is +1 for clockwise and -1 for anticlockwise. False when the tool does not turn.
	/// </summary>
	public abstract bool RotateTool(float direction);
}
