/*
 * A single label-and-value row of the cure info panel: the Label, Value and Background children
 * are found by name once and cached, SetInfo fills the two texts, and height lets the panel stack
 * rows.
 */
using UnityEngine;

/// <summary>
/// One labelled figure in the cure info panel.
/// </summary>
public class CureInfoItem : BigPharmaBase {

	private tk2dTextMesh _label;
	public tk2dTextMesh label {
		get {
			if (_label == null) {
				_label = transform.Find("Label").GetComponent<tk2dTextMesh>();
			}
			return _label;
		}
	}

	private tk2dTextMesh _value;
	public tk2dTextMesh value {
		get {
			if (_value == null) {
				_value = transform.Find("Value").GetComponent<tk2dTextMesh>();
			}
			return _value;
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

	public float height {
		get {
			// Background dimensions divided by 100, so a background 40 high gives a row height of
			// 0.4, which CureInfoPanel passes to AddRow.
			return background.dimensions.y / 100f;
		}
	}

	public void SetInfo(string label, string value) {
		this.label.text = label;
		this.value.text = value;
	}
}
