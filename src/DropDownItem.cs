using UnityEngine;

/// <summary>
/// One entry of a DropDownList. The list sets its text and position and listens to uiItem; a
/// disabled entry is greyed and keeps its collider off when the list opens.
/// </summary>
public class DropDownItem : BigPharmaBase {
	static Color DISABLED_TEXT = new Color(0.6f, 0.6f, 0.6f, 1f);

	[HideInInspector] public bool en = true;
	private Color enabledColor;
	private bool colorKept;

	private tk2dTextMesh _text = null;
	public tk2dTextMesh text {
		get {
			if (_text == null) {
				_text = transform.Find("Text").GetComponent<tk2dTextMesh>();
			}
			return _text;
		}
	}

	private tk2dSlicedSprite _background = null;
	public tk2dSlicedSprite background {
		get {
			if (_background == null) {
				_background = transform.Find("Background").GetComponent<tk2dSlicedSprite>();
			}
			return _background;
		}
	}

	private BoxCollider _boxCollider = null;
	public BoxCollider boxCollider {
		get {
			if (_boxCollider == null) {
				_boxCollider = GetComponent<BoxCollider>();
			}
			return _boxCollider;
		}
	}

	private tk2dUIItem _uiItem = null;
	public tk2dUIItem uiItem {
		get {
			if (_uiItem == null) {
				_uiItem = GetComponent<tk2dUIItem>();
			}
			return _uiItem;
		}
	}

	private tk2dUIToggleButton _toggleButton = null;
	public tk2dUIToggleButton toggleButton {
		get {
			if (_toggleButton == null) {
				_toggleButton = GetComponent<tk2dUIToggleButton>();
			}
			return _toggleButton;
		}
	}

	private tk2dUIUpDownHoverButton _upDownHover = null;
	public tk2dUIUpDownHoverButton upDownHover {
		get {
			if (_upDownHover == null) {
				_upDownHover = GetComponent<tk2dUIUpDownHoverButton>();
			}
			return _upDownHover;
		}
	}

	/// <summary>
	/// Only the collider of an enabled item is switched on here; a closed list keeps every
	/// collider off and DropDownList.Open turns the enabled ones back on.
	/// </summary>
	public void SetEnabled(bool enabled) {
		if (!colorKept) {
			enabledColor = text.color;
			colorKept = true;
		}
		en = enabled;
		text.color = enabled ? enabledColor : DISABLED_TEXT;
		if (!enabled) {
			boxCollider.enabled = false;
		}
	}
}
