using UnityEngine;

/// <summary>
/// The player's cash. The amount itself is kept in the current game; this component changes it
/// and shows each change: a floating amount where the money was spent or earned on the floor, or
/// on the money indicator for changes made from the menus. capitalExpenditure adds up what was
/// spent on building and patents since the game was set up.
/// </summary>
public class Money : BigPharmaBase
{
	private static Color GAIN_COLOR = new Color(0.6f, 1f, 0.6f, 1f);
	private static Color LOSS_COLOR = new Color(1f, 0.55f, 0.55f, 1f);

	/// <summary>
	/// The floating amounts start this high above the floor.
	/// </summary>
	private static Vector3 FLOAT_OFFSET = new Vector3(0f, 1f, 0f);

	public int capitalExpenditure;

	public void Init()
	{
		capitalExpenditure = 0;
		backbone.tickManager.AddActionOnProduction(ChargeInterest);
		// The game bar shows the cash, and beside the speed buttons the date, from the start of play.
		backbone.gameGUI.moneyIndicator.Init();
		backbone.gameGUI.speedControls.Init();
	}

	/// <summary>
	/// On the first day of each period the taken loans charge their interest for the period.
	/// </summary>
	private void ChargeInterest()
	{
		if (!backbone.tickManager.IsNewPeriod()) {
			return;
		}
		foreach (AvailableLoan loan in backbone.currentGame.availableLoans) {
			if (loan != null && loan.taken) {
				int amount = loan.GetInterestPerPeriod();
				AddMoney(-amount);
				backbone.currentGame.AddInterestCost(amount);
			}
		}
	}

	public bool IsHaveEnoughMoney(int amount)
	{
		return backbone.currentGame.money >= amount;
	}

	public void AddMoney(int amount)
	{
		backbone.currentGame.money += amount;
	}

	public void AddMoney(int amount, Vector3 position)
	{
		AddMoney(amount);
		CreateFloatText(SS("&+$>" + amount), GAIN_COLOR, position, 0f);
	}

	/// <summary>
	/// The cash may go below zero: ingredients are bought whether or not it is there.
	/// </summary>
	public void SubtractMoney(int amount, Vector3 position, float delay = 0f)
	{
		backbone.currentGame.money -= amount;
		CreateFloatText(SS("&-$>" + amount), LOSS_COLOR, position, delay);
	}

	public void AddMoneyGUI(int amount)
	{
		AddMoney(amount);
		backbone.gameGUI.moneyIndicator.ShowChange(amount);
	}

	public void SubtractMoneyGUI(int amount)
	{
		backbone.currentGame.money -= amount;
		backbone.gameGUI.moneyIndicator.ShowChange(-amount);
	}

	private void CreateFloatText(string s, Color color, Vector3 position, float delay)
	{
		FloatText floatText = backbone.CreateFloatText();
		floatText.transform.position = position + FLOAT_OFFSET;
		floatText.Init(s, color, delay);
	}
}
