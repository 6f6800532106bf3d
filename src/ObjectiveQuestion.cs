/*
 * Shows the current tutorial step's text and its answer button. Awake adds the click handler once,
 * and each Setup only swaps the stored callback, so showing a new step does not add handlers.
 */
using UnityEngine;
using System;

/// <summary>
/// The tutorial step being shown: its instructions and a button the player presses once it is
/// done.
/// </summary>
public class ObjectiveQuestion : BigPharmaBase {
	private tk2dTextMesh _text = null;
	public tk2dTextMesh text {
		get {
			if (_text == null) {
				_text = transform.Find("Text").GetComponent<tk2dTextMesh>();
			}
			return _text;
		}
	}

	private tk2dUIItem _button = null;
	public tk2dUIItem button {
		get {
			if (_button == null) {
				_button = transform.Find("Button").GetComponent<tk2dUIItem>();
			}
			return _button;
		}
	}

	private tk2dTextMesh _buttonText = null;
	public tk2dTextMesh buttonText {
		get {
			if (_buttonText == null) {
				_buttonText = transform.Find("Button/Text").GetComponent<tk2dTextMesh>();
			}
			return _buttonText;
		}
	}

	private Action onAnswer;

	void Awake() {
		button.OnClick += delegate {
			// Until Setup supplies a callback, clicks are ignored.
			if (onAnswer != null) {
				onAnswer();
			}
		};
	}

	/// <summary>
	/// Replaces any earlier callback; passing null makes the button do nothing.
	/// </summary>
	public void Setup(string question, string answer, Action onAnswer) {
		text.text = question;
		buttonText.text = answer;
		this.onAnswer = onAnswer;
	}
}
