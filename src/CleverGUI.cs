using UnityEngine;

/// <summary>
/// Base of the inspector panels. Content is laid out in rows from the top down: y starts at 0 and
/// goes negative as rows are added, and each item is put at one of the panel's column x positions
/// (columnX, set by the panel and already multiplied by scale).
/// </summary>
public class CleverGUI : MonoBehaviour {

	private const float DEFAULT_SPACE = 0.1f;

	protected float[] columnX;
	protected float scale = 1f;
	protected float y = 0f;

	/// <summary>
	/// Leaves a gap of height below the current row. scaled multiplies the gap by scale; pass false
	/// for heights that are already scaled.
	/// </summary>
	public void Spacer(float height = DEFAULT_SPACE, bool scaled = true) {
		if (scaled) {
			y -= height * scale;
		} else {
			y -= height;
		}
	}

	/// <summary>
	/// Puts the text at the current row in column. With s null the text keeps what it says.
	/// </summary>
	public void SetText(tk2dTextMesh text, int column, string s = null) {
		if (s != null) {
			text.text = s;
		}
		SetAnyTransform(text.transform, column);
	}

	public void SetAnyTransform(Transform t, int column) {
		t.localPosition = new Vector3(columnX[column], y, t.localPosition.z);
	}

	/// <summary>
	/// Moves the row down past the text, however many lines it wraps to.
	/// </summary>
	public void NextLine(tk2dTextMesh text) {
		y -= text.GetEstimatedMeshBoundsForString(text.text).size.y;
	}

	/// <summary>
	/// The row reached so far, as y: zero or negative, so the content is -GetHeight() tall.
	/// </summary>
	public float GetHeight() {
		return y;
	}
}
