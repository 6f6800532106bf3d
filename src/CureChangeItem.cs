using UnityEngine;

/// <summary>
/// One cause of change in the number of sufferers of a cure over the tracked months, as the market
/// logs it: the time of year, infection, follow-on from another cure, or an event.
/// </summary>
public class CureChangeItem : BigPharmaBase {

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
			return background.dimensions.y / 100f;
		}
	}

	/// <summary>
	/// Follow-on ids are "followup.&lt;effect&gt;" or "followdown.&lt;effect&gt;"; the effect is named in
	/// the label. Other ids are string codes of their own.
	/// </summary>
	public void SetChange(MarketSimulator.DemandChangeHistory change) {
		string[] split = change.id.Split(new char[] { '.' }, 2);
		if (split[0] == "followup" || split[0] == "followdown") {
			label.text = SS("&" + split[0] + ">", "&" + split[1] + ">");
		} else {
			label.text = SS("&" + change.id + ">");
		}
		int amount = change.GetMonthChange();
		value.text = (amount > 0 ? "+" : "") + amount;
		value.color = amount >= 0 ? backbone.POSITIVE_TEXT : backbone.NEGATIVE_TEXT;
	}
}
