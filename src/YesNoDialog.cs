/*
 * Shows one question or notice at a time and reports the answer through OnYes or OnNo. AnimateIn
 * fills the texts and decides which buttons show, sets the blocker and depth, then grows the
 * dialog from zero and fades it in. Start hooks the buttons, and Update maps Return to yes and
 * Escape to no, or to yes when there is no No button. Answer acts only once per showing: it
 * shrinks and fades the dialog, destroys the object when the fade ends, and calls the chosen
 * action straight away.
 */
using UnityEngine;
using System;

/// <summary>
/// A question or notice in front of everything else. With showNo false it is a notice with one OK
/// button. blockBehind puts up a blocker that takes every click outside the dialog. The dialog
/// destroys itself once answered, so while one exists FindObjectOfType finds it.
/// </summary>
public class YesNoDialog : BigPharmaBase {
	const float DEPTH = -5f;

	static Tweendle _SCALE_IN;
	/// <summary>
	/// The tween is built once and shared by every dialog. setIsFrom makes it grow from zero width
	/// and height to the scale the dialog has when it plays.
	/// </summary>
	static Tweendle SCALE_IN {
		get {
			if (_SCALE_IN == null) {
				_SCALE_IN = new Tweendle(new GoTweenConfig().scale(new Vector3(0f, 0f, 1f)).setEaseType(GoEaseType.QuadOut).setIsFrom());
			}
			return _SCALE_IN;
		}
	}
	static Tweendle _SCALE_OUT;
	/// <summary>
	/// Shrinks width and height to zero and leaves z at 1.
	/// </summary>
	static Tweendle SCALE_OUT {
		get {
			if (_SCALE_OUT == null) {
				_SCALE_OUT = new Tweendle(new GoTweenConfig().scale(new Vector3(0f, 0f, 1f)).setEaseType(GoEaseType.QuadIn));
			}
			return _SCALE_OUT;
		}
	}

	private Transform _dialog = null;
	public Transform dialog {
		get {
			if (_dialog == null) {
				_dialog = transform.Find("Dialog");
			}
			return _dialog;
		}
	}

	private tk2dTextMesh _title = null;
	public tk2dTextMesh title {
		get {
			if (_title == null) {
				_title = dialog.Find("Title").GetComponent<tk2dTextMesh>();
			}
			return _title;
		}
	}

	private tk2dTextMesh _text = null;
	public tk2dTextMesh text {
		get {
			if (_text == null) {
				_text = dialog.Find("Text").GetComponent<tk2dTextMesh>();
			}
			return _text;
		}
	}

	private tk2dUIItem _yesButton = null;
	public tk2dUIItem yesButton {
		get {
			if (_yesButton == null) {
				_yesButton = dialog.Find("Yes").GetComponent<tk2dUIItem>();
			}
			return _yesButton;
		}
	}

	private tk2dUIItem _noButton = null;
	public tk2dUIItem noButton {
		get {
			if (_noButton == null) {
				_noButton = dialog.Find("No").GetComponent<tk2dUIItem>();
			}
			return _noButton;
		}
	}

	private GameObject _blocker = null;
	public GameObject blocker {
		get {
			if (_blocker == null) {
				_blocker = transform.Find("Blocker").gameObject;
			}
			return _blocker;
		}
	}

	private Fader _fader = null;
	public Fader fader {
		get {
			if (_fader == null) {
				_fader = GetComponent<Fader>();
			}
			return _fader;
		}
	}

	public Action OnYes;
	public Action OnNo;

	private bool showNo;
	/// <summary>
	/// Set by the first answer, so a key and a click in the same frame, or repeated presses, run
	/// only one action.
	/// </summary>
	private bool answered;

	void Start() {
		yesButton.OnClick += Yes;
		noButton.OnClick += No;
	}

	void Update() {
		if (answered) {
			return;
		}
		if (Input.GetKeyDown(KeyCode.Return)) {
			Yes();
		} else if (Input.GetKeyDown(KeyCode.Escape)) {
			if (showNo) {
				No();
			} else {
				Yes();
			}
		}
	}

	/// <summary>
	/// depth moves the dialog further forward than the usual dialog depth.
	/// </summary>
	public void AnimateIn(string title, string text, bool showYes, bool showNo, bool blockBehind, float depth) {
		this.showNo = showNo;
		answered = false;
		this.title.text = title;
		this.text.text = text;
		// A notice with no No button still shows Yes, labelled OK, so there is always a way to
		// close it.
		yesButton.gameObject.SetActive(showYes || !showNo);
		noButton.gameObject.SetActive(showNo);
		yesButton.transform.Find("Text").GetComponent<tk2dTextMesh>().text = showNo ? SS("&yes>") : SS("&ok>");
		noButton.transform.Find("Text").GetComponent<tk2dTextMesh>().text = SS("&no>");
		blocker.SetActive(blockBehind);

		// With depth 2, z becomes -5 - 2 = -7.
		transform.position = new Vector3(0f, 0f, DEPTH - depth);
		// Resets the scale so the from tween reads full size as its end value, even when the
		// dialog was shrunk to zero.
		dialog.localScale = Vector3.one;
		SCALE_IN.PlayTween(dialog, 0.2f);
		fader.FadeIn(0.2f);
		backbone.soundBox.PlaySound("message_dialog_appear");
	}

	private void Yes() {
		Answer(OnYes);
	}

	private void No() {
		Answer(OnNo);
	}

	private void Answer(Action action) {
		if (answered) {
			return;
		}
		answered = true;
		SCALE_OUT.PlayTween(dialog, 0.2f);
		// The object is destroyed only after the 0.2-second fade ends.
		fader.FadeOut(0.2f, delegate {
			Destroy(gameObject);
		});
		backbone.soundBox.PlaySound("message_dialog_dismiss");
		// The action runs at once, while the dialog is still fading out.
		if (action != null) {
			action();
		}
	}
}
