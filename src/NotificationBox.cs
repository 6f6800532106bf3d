using UnityEngine;

/// <summary>
/// Short message shown by the mouse, such as "insufficient funds". It hides itself after a few
/// seconds; a new text restarts the wait.
/// </summary>
public class NotificationBox : BigPharmaBase {
	private const float DEPTH = -3f;
	private const float SHOW_TIME = 2f;
	private const float PADDING = 20f;
	private static Vector3 OFFSET = new Vector3(0, 0.3f, 0);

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

	private float hideAt;

	public void SetText(string s) {
		text.text = s;
		Vector3 size = text.GetEstimatedMeshBoundsForString(s).size;
		background.dimensions = new Vector2(size.x * 100f + PADDING, size.y * 100f + PADDING);
		transform.position = new Vector3(backbone.guiPos.x, backbone.guiPos.y, DEPTH) + OFFSET;
		hideAt = Time.time + SHOW_TIME;
		gameObject.SetActive(true);
	}

	private void Update() {
		if (Time.time >= hideAt) {
			gameObject.SetActive(false);
		}
	}
}
