using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One company, the player's or a computer's: its money, research, upgrade points, patents, tests
/// and monthly books. Saved whole with the game, so everything kept is a public field.
/// </summary>
public class CompanyData
{
	private static Color PLAYER_COLOR = TWMath.ColorFromHex(0x4FC3E8FF);

	public string player;
	public string face;
	public string displayName;

	public int money;
	public int totalRevenue;

	public ResearchData research;
	public UpgradeAccumulator researchUpgrades;
	public UpgradeAccumulator explorationUpgrades;

	public List<Patent> patents;
	/// <summary>
	/// Patients tested so far, by effect id.
	/// </summary>
	public Dictionary<string, int> tests;
	/// <summary>
	/// The books, one entry per period (month), oldest first.
	/// </summary>
	public List<MonthData> months;

	/// <summary>
	/// Takings and spending of one period, or the sum over several. startingCash is the money the
	/// company had when the entry was opened (from Init or at the period's first tick, before any
	/// money moves in it), and startTick the period's first tick.
	/// </summary>
	public class MonthData
	{
		public int period;
		public int startTick;
		public int startingCash;
		public int totalRevenue;
		public int ingredientCosts;
		public int processCosts;
		public int explorerCosts;
		public int researcherCosts;
		public int testerCosts;
		public int interestCosts;
		public int patentCosts;
		public int capitalExpenditure;

		public MonthData() {
		}

		public int GetOperatingProfit() {
			return totalRevenue - ingredientCosts - processCosts;
		}
	}

	public CompanyData() {
	}

	/// <summary>
	/// A fresh company. player is "player" for the player's company and the face for a computer
	/// company. Init must follow.
	/// </summary>
	public void NewGame(string player, string face, List<string> startingResearch, int startingMoney, int nStartingIngredients, int randomStartingIngredientPoolSize) {
		this.player = player;
		this.face = face;
		money = startingMoney;
		totalRevenue = 0;
		research = new ResearchData();
		research.NewGame(startingResearch, nStartingIngredients, randomStartingIngredientPoolSize);
		researchUpgrades = new UpgradeAccumulator();
		explorationUpgrades = new UpgradeAccumulator();
		patents = new List<Patent>();
		tests = new Dictionary<string, int>();
		months = new List<MonthData>();
	}

	/// <summary>
	/// Runs after NewGame or a load: rebuilds the research values, resumes the patents and opens the
	/// books' entry of each period as it starts.
	/// </summary>
	public void Init() {
		research.Init(player);
		foreach (Patent patent in new List<Patent>(patents)) {
			patent.Init(player);
		}
		GetCurrentMonth();
		SingletonPrefab<Backbone>.instance.tickManager.AddActionOnMovement(() => GetCurrentMonth(), TickManager.Order.PRE);
	}

	public string GetDisplayName() {
		if (string.IsNullOrEmpty(displayName)) {
			if (player == GameState.PLAYER) {
				return BigPharmaBase.SS("&playercompany>");
			}
			return BigPharmaBase.SS("&company." + face + ">");
		}
		return displayName;
	}

	public Color GetColor() {
		if (player == GameState.PLAYER) {
			return PLAYER_COLOR;
		}
		return AI.GetColor();
	}

	#region Books

	/// <summary>
	/// The entry of the current period, started when first asked for in the period.
	/// </summary>
	private MonthData GetCurrentMonth() {
		TickManager tickManager = SingletonPrefab<Backbone>.instance.tickManager;
		int period = tickManager.GetPeriodNumber();
		if (months.Count == 0 || months[months.Count - 1].period != period) {
			MonthData month = new MonthData();
			month.period = period;
			month.startTick = TickManager.GetFirstTickOfPeriod(period);
			month.startingCash = money;
			months.Add(month);
		}
		return months[months.Count - 1];
	}

	public void AddRevenue(int v) {
		totalRevenue += v;
		GetCurrentMonth().totalRevenue += v;
	}

	public void AddIngredientCost(int v) {
		GetCurrentMonth().ingredientCosts += v;
	}

	public void AddProcessCost(int v) {
		GetCurrentMonth().processCosts += v;
	}

	public void AddExplorerCost(int v) {
		GetCurrentMonth().explorerCosts += v;
	}

	public void AddResearcherCost(int v) {
		GetCurrentMonth().researcherCosts += v;
	}

	public void AddTesterCost(int v) {
		GetCurrentMonth().testerCosts += v;
	}

	public void AddInterestCost(int v) {
		GetCurrentMonth().interestCosts += v;
	}

	public void AddPatentCost(int v) {
		GetCurrentMonth().patentCosts += v;
	}

	/// <summary>
	/// Buildings, machines, plots and hiring. Refunds come in negative.
	/// </summary>
	public void AddCapitalCost(int v) {
		GetCurrentMonth().capitalExpenditure += v;
	}

	/// <summary>
	/// Sums the periods from startPeriod to endPeriod, both included. startingCash is that of the
	/// earliest period in the range with entries, or the money now if there is none.
	/// </summary>
	public MonthData GetDataBetween(int startPeriod, int endPeriod) {
		MonthData sum = new MonthData();
		sum.period = startPeriod;
		sum.startingCash = money;
		bool first = true;
		foreach (MonthData m in months) {
			if (m.period < startPeriod || m.period > endPeriod) {
				continue;
			}
			if (first) {
				sum.startingCash = m.startingCash;
				sum.startTick = m.startTick;
				first = false;
			}
			sum.totalRevenue += m.totalRevenue;
			sum.ingredientCosts += m.ingredientCosts;
			sum.processCosts += m.processCosts;
			sum.explorerCosts += m.explorerCosts;
			sum.researcherCosts += m.researcherCosts;
			sum.testerCosts += m.testerCosts;
			sum.interestCosts += m.interestCosts;
			sum.patentCosts += m.patentCosts;
			sum.capitalExpenditure += m.capitalExpenditure;
		}
		return sum;
	}

	/// <summary>
	/// Operating profit (revenue less ingredient and process costs) per day over the last finished
	/// period, or over the current one so far while the books hold no earlier period.
	/// </summary>
	public int GetDailyOperatingProfit() {
		if (months.Count == 0) {
			return 0;
		}
		TickManager tickManager = SingletonPrefab<Backbone>.instance.tickManager;
		int period = tickManager.GetPeriodNumber();
		if (months[0].period >= period) {
			MonthData current = months[months.Count - 1];
			return current.GetOperatingProfit() / Mathf.Max(1, tickManager.tickNumber - current.startTick);
		}
		MonthData previous = GetDataBetween(period - 1, period - 1);
		return previous.GetOperatingProfit() / (TickManager.GetFirstTickOfPeriod(period) - TickManager.GetFirstTickOfPeriod(period - 1));
	}

	#endregion

	#region Patents

	/// <summary>
	/// The player's patent on a product.
	/// </summary>
	public void StartPatent(ProductData product, int duration, int draftingPeriod, int cost) {
		patents.Add(Patent.GeneratePatent(product, duration, draftingPeriod, cost));
	}

	/// <summary>
	/// A computer company's patent on the drug of one of its lines.
	/// </summary>
	public void StartPatent(DrugData drug, int duration, int draftingPeriod, int cost) {
		patents.Add(Patent.GeneratePatent(drug, player, duration, draftingPeriod, cost));
	}

	/// <summary>
	/// This company's patent with the id, or null.
	/// </summary>
	public Patent GetPatentForId(string id) {
		foreach (Patent p in patents) {
			if (p.id == id) {
				return p;
			}
		}
		return null;
	}

	public void RemovePatentInProgress(Patent patent) {
		patents.Remove(patent);
	}

	/// <summary>
	/// Another company has completed a patent on the same formula: this company's drafts of it are
	/// cancelled (half the fee comes back), and the player is told. Returns true when at least one
	/// was cancelled.
	/// </summary>
	public bool CancelPatentsWithSameFormula(Patent completed) {
		bool cancelled = false;
		foreach (Patent p in new List<Patent>(patents)) {
			if (p != completed && p.id == completed.id && !p.IsComplete()) {
				p.Cancel();
				cancelled = true;
			}
		}
		if (cancelled && player == GameState.PLAYER) {
			SingletonPrefab<Backbone>.instance.gameGUI.messageQueue.AddPatentCancelledMessage(completed);
		}
		return cancelled;
	}

	#endregion

	#region Tests

	public void AddTest(Effect effect, int nPatients) {
		int n;
		tests.TryGetValue(effect.id, out n);
		tests[effect.id] = n + nPatients;
	}

	public bool HasTestedEffect(Effect effect) {
		int n;
		return tests.TryGetValue(effect.id, out n) && n > 0;
	}

	#endregion
}
