/*
 * Shows and hides a menu dialog with shared move, scale and fade tweens, and tracks whether it is
 * visible and mid-animation. Subclasses call Appear to bring it in; Dismiss, reached from the Exit
 * button, Escape or outside code, plays the reverse tweens and calls OnDismiss once the fade-out
 * ends. The four tweens are static, built on first use and shared by every dialog.
 */
using UnityEngine;
using System;

/// <summary>
/// A menu dialog that grows in from its top-left corner as it fades in, and shrinks back as it fades
/// out. The Exit button and Escape dismiss it; OnDismiss runs once it has gone.
/// </summary>
public class MenuDialog : BigPharmaBase {
	/// <summary>
	/// The in-tweens are from-tweens: they start at localPosition zero and scale zero and run to
	/// the values Appear has just set, while the out-tweens run back to those zeros.
	/// </summary>
	static Tweendle _MOVE_IN;
	static Tweendle MOVE_IN {
		get {
			if (_MOVE_IN == null) _MOVE_IN = new Tweendle(new GoTweenConfig().localPosition(Vector3.zero).setEaseType(GoEaseType.QuadInOut).setIsFrom());
			return _MOVE_IN;
		}
	}
	static Tweendle _SCALE_IN;
	static Tweendle SCALE_IN {
		get {
			if (_SCALE_IN == null) _SCALE_IN = new Tweendle(new GoTweenConfig().scale(Vector3.zero).setEaseType(GoEaseType.QuadInOut).setIsFrom());
			return _SCALE_IN;
		}
	}
	static Tweendle _MOVE_OUT;
	static Tweendle MOVE_OUT {
		get {
			if (_MOVE_OUT == null) _MOVE_OUT = new Tweendle(new GoTweenConfig().localPosition(Vector3.zero).setEaseType(GoEaseType.QuadInOut));
			return _MOVE_OUT;
		}
	}
	static Tweendle _SCALE_OUT;
	static Tweendle SCALE_OUT {
		get {
			if (_SCALE_OUT == null) _SCALE_OUT = new Tweendle(new GoTweenConfig().scale(Vector3.zero).setEaseType(GoEaseType.QuadInOut));
			return _SCALE_OUT;
		}
	}

	private tk2dSlicedSprite _background = null;
	public tk2dSlicedSprite background {
		get {
			if (_background == null) _background = transform.Find("Background").GetComponent<tk2dSlicedSprite>();
			return _background;
		}
	}
	private tk2dUIItem _dismissButton = null;
	public tk2dUIItem dismissButton {
		get {
			if (_dismissButton == null) _dismissButton = transform.Find("Exit").GetComponent<tk2dUIItem>();
			return _dismissButton;
		}
	}
	private tk2dTextMesh _title = null;
	public tk2dTextMesh title {
		get {
			if (_title == null) _title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			return _title;
		}
	}
	private Fader _fader = null;
	public Fader fader {
		get {
			if (_fader == null) _fader = GetComponent<Fader>();
			return _fader;
		}
	}

	public Action OnDismiss;

	protected bool visible;
	protected bool animating;

	protected virtual void Start() {
		dismissButton.OnClick += delegate {
			Dismiss();
		};
	}

	/// <summary>
	/// Escape is ignored while a tween runs, so a dialog that is still entering or already leaving
	/// is not dismissed twice.
	/// </summary>
	protected virtual void Update() {
		if (Input.GetKeyDown(KeyCode.Escape) && visible && !animating) {
			Dismiss();
		}
	}

	/// <summary>
	/// instant puts the dialog in place at once, for when the screen is still covered.
	/// </summary>
	protected void Appear(bool instant = false) {
		// Scale is reset because the last Dismiss left it shrunk to zero.
		transform.localScale = Vector3.one;
		visible = true;
		// The resting spot is half the background's dimensions divided by 100, left and up; a 400
		// by 300 background sits at (-2, 1.5).
		transform.localPosition = new Vector3(-background.dimensions.x / 200f, background.dimensions.y / 200f, 0f);
		if (instant) {
			animating = false;
			fader.FadeIn(0f);
			return;
		}
		animating = true;
		fader.FadeIn(.2f, delegate {
			animating = false;
		});
		MOVE_IN.PlayTween(transform, .2f);
		SCALE_IN.PlayTween(transform, .2f);
		backbone.soundBox.PlaySound("menu_dialog_appear");
	}

	public virtual void Dismiss(bool doOnDismiss = true) {
		visible = false;
		animating = true;
		MOVE_OUT.PlayTween(transform, .2f);
		SCALE_OUT.PlayTween(transform, .2f);
		fader.FadeOut(.2f, delegate {
			animating = false;
			// With doOnDismiss false the dialog hides without running OnDismiss.
			if (doOnDismiss) {
				OnDismiss();
			}
		});
		backbone.soundBox.PlaySound("menu_dialog_dismiss");
	}
}
