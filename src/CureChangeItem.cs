using UnityEngine;

/// <summary>
/// One cause of change in the number of sufferers of a cure over the tracked months, as the market
/// logs it: the time of year, infection, follow-on from another cure, or an event.
/// </summary>
public class CureChangeItem : CureInfoItem {

	/// <summary>
	/// Follow-on ids are "followup.&lt;effect&gt;" or "followdown.&lt;effect&gt;"; the effect is named in
	/// the label. Other ids are string codes of their own.
	/// </summary>
	public void SetChange(MarketSimulator.DemandChangeHistory change) {
		string[] split = change.id.Split(new char[] { '.' }, 2);
		string cause;
		if (split[0] == "followup" || split[0] == "followdown") {
			cause = SS("&" + split[0] + ">", "&" + split[1] + ">");
		} else {
			cause = SS("&" + change.id + ">");
		}
		int amount = change.GetMonthChange();
		SetInfo(cause, (amount > 0 ? "+" : "") + amount);
		value.color = amount >= 0 ? backbone.POSITIVE_TEXT : backbone.NEGATIVE_TEXT;
	}
}
