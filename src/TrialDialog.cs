/*
 * Shows the trial choices for one product as a dialog that grows out of its centre. AnimateIn
 * records the product, builds the items on first use, fills in the name and each item's figures,
 * then plays the move and scale tweens with a fade; Dismiss plays them the other way. The items
 * read the product back through the public product field when a trial starts, and they call
 * Dismiss themselves. Camera scrolling is off from AnimateIn until Dismiss.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Modal dialog for starting a trial of one of the player's products, with one TrialItem per kind
/// of trial. The items are built on first showing and reused after that.
/// </summary>
public class TrialDialog : BigPharmaBase {
	private const float DEPTH = -1f;

	/// <summary>
	/// Kinds of trial. Each has its own base cost and accuracy in the research values
	/// "&lt;type&gt;_trialsCost" and "&lt;type&gt;_trialsBaseAccuracy".
	/// </summary>
	public static string[] TRIAL_TYPES = new string[] { "university", "cro" };

	/// <summary>
	/// The four tween recipes are static, so every dialog shares them, and each is built on first
	/// use. The in tweens run from the given value to the dialog's current one; the out tweens run
	/// to the given value.
	/// </summary>
	private static Tweendle _MOVE_IN;
	private static Tweendle MOVE_IN {
		get {
			if (_MOVE_IN == null) {
				_MOVE_IN = new Tweendle(new GoTweenConfig().localPosition(new Vector3(0, 0, DEPTH), false).setEaseType(GoEaseType.QuadOut).setIsFrom());
			}
			return _MOVE_IN;
		}
	}

	private static Tweendle _SCALE_IN;
	private static Tweendle SCALE_IN {
		get {
			if (_SCALE_IN == null) {
				_SCALE_IN = new Tweendle(new GoTweenConfig().scale(new Vector3(0, 0, 1), false).setEaseType(GoEaseType.QuadOut).setIsFrom());
			}
			return _SCALE_IN;
		}
	}

	private static Tweendle _MOVE_OUT;
	private static Tweendle MOVE_OUT {
		get {
			if (_MOVE_OUT == null) {
				_MOVE_OUT = new Tweendle(new GoTweenConfig().localPosition(new Vector3(0, 0, DEPTH), false).setEaseType(GoEaseType.QuadIn));
			}
			return _MOVE_OUT;
		}
	}

	private static Tweendle _SCALE_OUT;
	private static Tweendle SCALE_OUT {
		get {
			if (_SCALE_OUT == null) {
				_SCALE_OUT = new Tweendle(new GoTweenConfig().scale(new Vector3(0, 0, 1), false).setEaseType(GoEaseType.QuadIn));
			}
			return _SCALE_OUT;
		}
	}

	private Transform _dialog;
	public Transform dialog {
		get {
			if (_dialog == null) {
				_dialog = transform.Find("Dialog");
			}
			return _dialog;
		}
	}

	private tk2dSlicedSprite _background;
	public tk2dSlicedSprite background {
		get {
			if (_background == null) {
				_background = transform.Find("Dialog/Background").GetComponent<tk2dSlicedSprite>();
			}
			return _background;
		}
	}

	private tk2dUIItem _dismissUIItem;
	public tk2dUIItem dismissUIItem {
		get {
			if (_dismissUIItem == null) {
				_dismissUIItem = transform.Find("Dialog/Exit").GetComponent<tk2dUIItem>();
			}
			return _dismissUIItem;
		}
	}

	private tk2dUIItem _uiBlocker;
	public tk2dUIItem uiBlocker {
		get {
			if (_uiBlocker == null) {
				_uiBlocker = transform.Find("UIBlocker").GetComponent<tk2dUIItem>();
			}
			return _uiBlocker;
		}
	}

	private tk2dTextMesh _productName;
	public tk2dTextMesh productName {
		get {
			if (_productName == null) {
				_productName = transform.Find("Dialog/ProductName").GetComponent<tk2dTextMesh>();
			}
			return _productName;
		}
	}

	private Fader _fader;
	public Fader fader {
		get {
			if (_fader == null) {
				_fader = GetComponent<Fader>();
			}
			return _fader;
		}
	}

	private Transform _container;
	public Transform container {
		get {
			if (_container == null) {
				_container = dialog.Find("Container");
			}
			return _container;
		}
	}

	private List<TrialItem> items = new List<TrialItem>();
	private float spacer;

	public bool visible;
	public ProductData product;

	void Start() {
		dismissUIItem.OnClick += () => {
			Dismiss();
		};
		// Only a blocker click reported with id 1 dismisses the dialog; any other id leaves it
		// open.
		uiBlocker.OnClickWithId += (int i) => {
			if (i == 1)
				Dismiss();
		};
	}

	public void AnimateIn(ProductData product) {
		this.product = product;
		visible = true;
		transform.position = new Vector3(0, 0, DEPTH);
		// Dismiss leaves the dialog scaled to zero, and SCALE_IN runs from zero up to the current
		// scale, so the scale must be set back to one first or the dialog would stay invisible.
		dialog.localScale = Vector3.one;

		CreateTrialItems();
		productName.text = product.name;
		UpdateValues();

		// The dialog is set off by half the background's size (its dimensions over 100, halved),
		// plus 0.35 upward. MOVE_IN then carries it from the centre to this spot.
		dialog.localPosition = new Vector3(-background.dimensions.x / 200, background.dimensions.y / 200 + .35f, 0);
		MOVE_IN.PlayTween(dialog.transform, .3f);
		SCALE_IN.PlayTween(dialog.transform, .3f);
		fader.FadeIn(.3f);

		backbone.soundBox.PlaySound("message_dialog_appear");
		backbone.mainCamera.isScrollEnabled = false;
	}

	public void Dismiss() {
		MOVE_OUT.PlayTween(dialog.transform, .3f).play();
		SCALE_OUT.PlayTween(dialog.transform, .3f).play();
		fader.FadeOut(.3f, () => {
			// visible stays true while the out tweens play and turns false only when the fade has
			// finished.
			visible = false;
		}, 0);
		backbone.mainCamera.isScrollEnabled = true;
		backbone.soundBox.PlaySound("message_dialog_dismiss");
	}

	private void CreateTrialItems() {
		// Items are made only while the list is empty, so the items, with their patient counts and
		// gagging choices, carry over to later showings.
		if (items.Count == 0) {
			for (int i = 0; i < TRIAL_TYPES.Length; i++) {
				TrialItem item = backbone.CreateTrialItem();
				// The spacing is taken once, from the first item's width in units plus 0.01. A
				// 300-wide background gives 3.01, which puts the items at x 0 and 3.01.
				if (spacer == 0) {
					spacer = item.background.dimensions.x / 100 + .01f;
				}
				item.transform.parent = container;
				item.transform.localPosition = new Vector3(spacer * i, 0, 0);
				item.SetType(TRIAL_TYPES[i], this);
				items.Add(item);
			}
		}
	}

	public void UpdateValues() {
		foreach (TrialItem item in items) {
			item.UpdateInfo();
		}
	}
}
