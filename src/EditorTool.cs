using UnityEngine;

/// <summary>
/// Colours the map editor paints with: one per plot number (0 to 9), and one per side of a block
/// for connection tiles (0 to 3, in TWMath.adjacents order).
/// </summary>
public class EditorTool {
	public static Color[] COLOR_FROM_NUMBER = new Color[] {
		new Color(0.90f, 0.30f, 0.30f, 1f),
		new Color(0.30f, 0.70f, 0.30f, 1f),
		new Color(0.30f, 0.45f, 0.90f, 1f),
		new Color(0.95f, 0.80f, 0.25f, 1f),
		new Color(0.70f, 0.35f, 0.85f, 1f),
		new Color(0.25f, 0.80f, 0.80f, 1f),
		new Color(0.95f, 0.55f, 0.20f, 1f),
		new Color(0.55f, 0.35f, 0.20f, 1f),
		new Color(0.95f, 0.55f, 0.75f, 1f),
		new Color(0.50f, 0.50f, 0.50f, 1f)
	};

	public static Color[] CONNECTION_COLOR_FROM_SIDE = new Color[] {
		new Color(1f, 1f, 1f, 1f),
		new Color(0.15f, 0.15f, 0.15f, 1f),
		new Color(1f, 0.4f, 0.7f, 1f),
		new Color(0.4f, 1f, 0.7f, 1f)
	};
}
