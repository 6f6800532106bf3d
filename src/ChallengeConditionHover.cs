using UnityEngine;

/// <summary>
/// The tooltip of a challenge condition: where the player stands against each tier. One is shared
/// by every condition item of the challenge window.
/// </summary>
public class ChallengeConditionHover : BigPharmaBase {
	const float DEPTH = -1f;

	private tk2dTextMesh _text = null;
	public tk2dTextMesh text {
		get {
			if (_text == null) {
				_text = transform.Find("Text").GetComponent<tk2dTextMesh>();
			}
			return _text;
		}
	}

	public void HoverOver(string hoverText, Vector3 position) {
		text.text = hoverText;
		transform.position = new Vector3(position.x, position.y, DEPTH);
		gameObject.SetActive(true);
	}

	public void HoverOut() {
		gameObject.SetActive(false);
	}
}
