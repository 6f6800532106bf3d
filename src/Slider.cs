using UnityEngine;
using System;

/// <summary>
/// A draggable knob on a bar. p is the knob position from 0 to 1; the setting it stands for is
/// p * multiplier + addOn, rounded to roundTo. The value shows as one of valueStrings (chosen by
/// how many valueBoundaries p lies above), else through valueInsert, else as a percentage.
/// Changes are reported as (id, value) when the knob is let go.
/// </summary>
public class Slider : BigPharmaBase, ICustomGameForm {
	const float HEIGHT = 0.55f;
	const float PRE_SPACER = 0.1f;

	public string id;
	[HideInInspector] public float p;

	private Action<string, float> onChange;
	private string[] valueStrings;
	private float[] valueBoundaries;
	private float startingValue;
	private float multiplier = 1f;
	private float addOn;
	private string valueInsert;
	private float roundTo;
	private bool dragging;

	private tk2dTextMesh _label = null;
	public tk2dTextMesh label {
		get {
			if (_label == null) {
				_label = transform.Find("Label").GetComponent<tk2dTextMesh>();
			}
			return _label;
		}
	}

	private tk2dTextMesh _valueText = null;
	public tk2dTextMesh valueText {
		get {
			if (_valueText == null) {
				_valueText = transform.Find("Value").GetComponent<tk2dTextMesh>();
			}
			return _valueText;
		}
	}

	private tk2dSlicedSprite _bar = null;
	public tk2dSlicedSprite bar {
		get {
			if (_bar == null) {
				_bar = transform.Find("Bar").GetComponent<tk2dSlicedSprite>();
			}
			return _bar;
		}
	}

	private tk2dSlicedSprite _fill = null;
	public tk2dSlicedSprite fill {
		get {
			if (_fill == null) {
				_fill = transform.Find("Bar/Fill").GetComponent<tk2dSlicedSprite>();
			}
			return _fill;
		}
	}

	private Transform _knob = null;
	public Transform knob {
		get {
			if (_knob == null) {
				_knob = transform.Find("Bar/Knob");
			}
			return _knob;
		}
	}

	private tk2dUIItem _uiItem = null;
	public tk2dUIItem uiItem {
		get {
			if (_uiItem == null) {
				_uiItem = bar.GetComponent<tk2dUIItem>();
			}
			return _uiItem;
		}
	}

	/// <summary>
	/// Bar length in world units; sprite dimensions are in pixels at 100 to the unit.
	/// </summary>
	private float barWidth {
		get {
			return bar.dimensions.x / 100f;
		}
	}

	void Awake() {
		uiItem.OnDown += delegate {
			dragging = true;
		};
		uiItem.OnRelease += delegate {
			if (dragging) {
				dragging = false;
				Drag();
				Changed();
			}
		};
	}

	void Update() {
		if (dragging) {
			Drag();
		}
	}

	private void Drag() {
		float left = bar.transform.position.x;
		p = Mathf.Clamp01((backbone.guiPos.x - left) / barWidth);
		UpdateProgressDisplay();
	}

	/// <summary>
	/// May run again on a live slider to change its range; p is kept. The label comes from the id.
	/// </summary>
	public void Setup(string id, Action<string, float> onChange, string[] valueStrings, float[] valueBoundaries, float startingValue, float multiplier, float addOn, string valueInsert, float roundTo) {
		this.id = id;
		this.onChange = onChange;
		this.valueStrings = valueStrings;
		this.valueBoundaries = valueBoundaries;
		this.startingValue = startingValue;
		this.multiplier = multiplier;
		this.addOn = addOn;
		this.valueInsert = valueInsert;
		this.roundTo = roundTo;
		// Named after its setting so each slider can be told apart in the form.
		name = id;
		label.text = SS("&" + id + ">");
	}

	public void SetUIParent(tk2dUIItem parent) {
		uiItem.ManuallySetParent(parent);
	}

	/// <summary>
	/// Takes a setting value, places the knob for it and reports it as a change.
	/// </summary>
	public void SetValue(float value) {
		p = Mathf.Clamp01((value - addOn) / multiplier);
		UpdateProgressDisplay();
		Changed();
	}

	/// <summary>
	/// For example multiplier 3, addOn 0 and roundTo 1 give 0, 1, 2 or 3 along the bar. A roundTo
	/// of 0 leaves the value unrounded.
	/// </summary>
	public float GetValue() {
		float value = p * multiplier + addOn;
		if (roundTo > 0f) {
			value = Mathf.Round(value / roundTo) * roundTo;
		}
		return value;
	}

	public void UpdateProgressDisplay() {
		knob.localPosition = new Vector3(p * barWidth, knob.localPosition.y, knob.localPosition.z);
		fill.dimensions = new Vector2(p * bar.dimensions.x, fill.dimensions.y);

		float value = GetValue();
		if (valueStrings != null) {
			int i = 0;
			if (valueBoundaries != null) {
				foreach (float boundary in valueBoundaries) {
					if (p > boundary) {
						i++;
					}
				}
			}
			valueText.text = SS(valueStrings[Mathf.Min(i, valueStrings.Length - 1)]);
		} else if (valueInsert != null) {
			valueText.text = string.Format(SS(valueInsert), value);
		} else {
			valueText.text = Mathf.RoundToInt(value * 100f) + "%";
		}
	}

	private void Changed() {
		if (onChange != null) {
			onChange(id, GetValue());
		}
	}

	public void RevertToDefaultValue() {
		p = startingValue;
		UpdateProgressDisplay();
		Changed();
	}

	public float preSpacer {
		get { return PRE_SPACER * backbone.heightScale; }
	}

	public float height {
		get { return HEIGHT * backbone.heightScale; }
	}

	Transform ICustomGameForm.transform {
		get { return transform; }
	}
}
