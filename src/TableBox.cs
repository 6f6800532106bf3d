using UnityEngine;
using System;

/// <summary>
/// One cell of the products table, heading or value. Headings sort the table when clicked and
/// show an arrow for the sort direction.
/// </summary>
public class TableBox : BigPharmaBase {

	private tk2dSlicedSprite _background;
	public tk2dSlicedSprite background {
		get {
			if (_background == null) {
				_background = transform.Find("Background").GetComponent<tk2dSlicedSprite>();
			}
			return _background;
		}
	}

	private tk2dTextMesh _text;
	public tk2dTextMesh text {
		get {
			if (_text == null) {
				_text = transform.Find("Text").GetComponent<tk2dTextMesh>();
			}
			return _text;
		}
	}

	private tk2dSprite _arrow;
	public tk2dSprite arrow {
		get {
			if (_arrow == null) {
				_arrow = transform.Find("Arrow").GetComponent<tk2dSprite>();
			}
			return _arrow;
		}
	}

	private tk2dUIItem _uiItem;
	public tk2dUIItem uiItem {
		get {
			if (_uiItem == null) {
				_uiItem = GetComponent<tk2dUIItem>();
			}
			return _uiItem;
		}
	}

	/// <summary>
	/// width is in world units; the background is sized in pixels, 100 to the unit.
	/// </summary>
	public void Setup(float width, string text) {
		background.dimensions = new Vector2(width * 100f, background.dimensions.y);
		this.text.text = text;
		SetArrow(false, false);
	}

	public void SetText(string text) {
		this.text.text = text;
	}

	/// <summary>
	/// A flipped arrow points up, for the reversed order.
	/// </summary>
	public void SetArrow(bool show, bool flipped) {
		arrow.gameObject.SetActive(show);
		Vector3 scale = arrow.scale;
		scale.y = flipped ? -Mathf.Abs(scale.y) : Mathf.Abs(scale.y);
		arrow.scale = scale;
	}

	public void SetClick(Action action) {
		uiItem.OnClick += action;
	}

	public void SetUIParent(tk2dUIItem parent) {
		uiItem.ManuallySetParent(parent);
	}
}
