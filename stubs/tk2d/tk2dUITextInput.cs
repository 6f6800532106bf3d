// Stand-in for 2D Toolkit (tk2d): tk2dUITextInput, a text field. Setting Text (as typing does)
// shows it on the input label and raises OnTextChange. A click into the field is taken by its
// tk2dUIItem, which it adds to its object when there is none, and gives it the focus.
using System;
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour {
	tk2dTextMesh _inputLabel;
	string text = "";

	public event Action<tk2dUITextInput> OnTextChange;

	void Awake() {
		tk2dUIItem item = GetComponent<tk2dUIItem>();
		if (item == null) {
			item = gameObject.AddComponent<tk2dUIItem>();
		}
		item.OnClick += SetFocus;
	}

	// The text mesh that shows the text (child "InputLabel").
	public tk2dTextMesh inputLabel {
		get {
			if (_inputLabel == null) {
				Transform t = transform.Find("InputLabel");
				if (t == null) {
					t = new GameObject("InputLabel").transform;
					t.SetParent(transform, false);
				}
				_inputLabel = t.GetComponent<tk2dTextMesh>();
				if (_inputLabel == null) {
					_inputLabel = t.gameObject.AddComponent<tk2dTextMesh>();
				}
			}
			return _inputLabel;
		}
	}

	public string Text {
		get { return text; }
		set {
			if (text != value) {
				text = value;
				inputLabel.text = text;
				if (OnTextChange != null) {
					OnTextChange(this);
				}
			}
		}
	}

	// Takes the keyboard focus. No keyboard is read here (typing sets Text), so nothing is kept.
	public void SetFocus() {
	}
}
