/*
 * Hidden from Awake on until SetText fills it, sizes the background to the text, moves it beside
 * the point and shows it. HoverOut hides it.
 */
using UnityEngine;

/// <summary>
/// Plain text tooltip, sized to its text and placed beside the thing hovered.
/// </summary>
public class HoverBox : BigPharmaBase {
	private const float DEPTH = -2f;
	private const float PADDING = 20f;
	private static Vector3 OFFSET = new Vector3(0.2f, 0, 0);

	private tk2dTextMesh _text;
	public tk2dTextMesh text {
		get {
			if (_text == null) {
				_text = transform.Find("Text").GetComponent<tk2dTextMesh>();
			}
			return _text;
		}
	}

	private tk2dSlicedSprite _background;
	public tk2dSlicedSprite background {
		get {
			if (_background == null) {
				_background = transform.Find("Background").GetComponent<tk2dSlicedSprite>();
			}
			return _background;
		}
	}

	private void Awake() {
		gameObject.SetActive(false);
	}

	public void SetText(string s, Vector3 position) {
		text.text = s;
		Vector3 size = text.GetEstimatedMeshBoundsForString(s).size;
		// Mesh bounds are multiplied by 100, then PADDING is added, so text 1.5 by 0.3 gives a 170
		// by 50 background.
		background.dimensions = new Vector2(size.x * 100f + PADDING, size.y * 100f + PADDING);
		transform.position = new Vector3(position.x, position.y, DEPTH) + OFFSET;
		gameObject.SetActive(true);
	}

	public void HoverOut() {
		gameObject.SetActive(false);
	}
}
