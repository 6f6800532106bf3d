using UnityEngine;

/// <summary>
/// The price tag floating over a plot that can be bought. Clicking it buys the plot when the
/// player has the money. Every plot costs the game's next plot price times the player's
/// researched plot cost factor, and the price goes up with each plot bought.
/// </summary>
public class PlotButton : BigPharmaBase
{
	private Plot plot;
	private int cost;

	private tk2dTextMesh _text = null;
	public tk2dTextMesh text {
		get {
			if (_text == null) {
				_text = transform.Find("Text").GetComponent<tk2dTextMesh>();
			}
			return _text;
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

	public void Setup(Plot plot)
	{
		this.plot = plot;
		uiItem.OnClick += Buy;
		CalculateCostOfPlot(false);
	}

	/// <summary>
	/// With animate the tag pops up to show that the price changed.
	/// </summary>
	public void CalculateCostOfPlot(bool animate)
	{
		cost = Mathf.RoundToInt(backbone.currentGame.gameSettings.nextPlotCost * backbone.currentGame.playerResearch.GetFloatValuesById("plotCost"));
		text.text = SS("&$>" + cost);
		if (animate) {
			RemoveTween();
			Go.from(transform, 0.3f, new GoTweenConfig().scale(Vector3.zero).setEaseType(GoEaseType.QuadOut));
		}
	}

	public void RemoveTween()
	{
		Go.killAllTweensWithTarget(transform);
	}

	private void Buy()
	{
		if (!backbone.money.IsHaveEnoughMoney(cost)) {
			backbone.soundBox.PlaySound("cannot_afford");
			backbone.notificationBox.SetText(SS("&insufficientfunds>"));
			backbone.soundBox.PlaySound("VO.insufficient_funds");
			return;
		}

		backbone.money.SubtractMoney(cost, plot.GetCenter());
		backbone.currentGame.AddCapitalCost(cost);
		backbone.grid.plotButtons.Remove(this);
		backbone.grid.PurchasePlot(plot);
		backbone.soundBox.PlaySound("buy_plot");

		RemoveTween();
		Destroy(gameObject);
	}
}
