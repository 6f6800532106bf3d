/*
 * Shows one tutorial step as a line of text with a tick. Setup records the text's starting colour,
 * so SetComplete can switch between grey and that colour as often as needed.
 */
using UnityEngine;

/// <summary>
/// One line of the tutorial's list of steps, ticked once the step is done.
/// </summary>
public class ObjectiveItem : BigPharmaBase {
	const float HEIGHT = 0.45f;
	static Color DONE_TEXT = new Color(0.55f, 0.55f, 0.55f, 1f);

	private tk2dTextMesh _text = null;
	public tk2dTextMesh text {
		get {
			if (_text == null) {
				_text = transform.Find("Text").GetComponent<tk2dTextMesh>();
			}
			return _text;
		}
	}

	private GameObject _tick = null;
	public GameObject tick {
		get {
			if (_tick == null) {
				_tick = transform.Find("Tick").gameObject;
			}
			return _tick;
		}
	}

	private Color textColor;

	public float height {
		get { return HEIGHT * backbone.heightScale; }
	}

	public void Setup(string objective, bool complete) {
		text.text = objective;
		// Taken before SetComplete greys the text, so unticking a step brings back the prefab's
		// colour.
		textColor = text.color;
		SetComplete(complete);
	}

	public void SetComplete(bool complete) {
		tick.SetActive(complete);
		text.color = complete ? DONE_TEXT : textColor;
	}
}
