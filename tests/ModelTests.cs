using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// The rules of the model classes: the tick clock, a company's books, the drug form tables, a
/// loan's terms, a patent race and what the patents research lets a company patent.
/// </summary>
public class ModelTests
{
	[Fact]
	public void TheClockRunsEachPhasesActionsByOrderThenRegistrationAndStartsATickAtMovement()
	{
		TestGame.NewGame();
		TickManager clock = TestGame.backbone.tickManager;
		List<string> log = new List<string>();
		Action removed = () => log.Add("removed");
		clock.AddActionOnMovement(() => log.Add("m.LAST " + clock.tickNumber), TickManager.Order.LAST);
		clock.AddActionOnMovement(() => log.Add("m.NORMAL1 " + clock.tickNumber));
		clock.AddActionOnMovement(() => log.Add("m.PRE " + clock.tickNumber), TickManager.Order.PRE);
		clock.AddActionOnMovement(removed, TickManager.Order.FIRST);
		clock.AddActionOnMovement(() => log.Add("m.NORMAL2 " + clock.tickNumber));
		clock.AddActionOnMovement(() => log.Add("m.FIRST " + clock.tickNumber), TickManager.Order.FIRST);
		clock.AddActionOnProduction(() => log.Add("p.LAST " + clock.tickNumber), TickManager.Order.LAST);
		clock.AddActionOnProduction(() => log.Add("p.PRE " + clock.tickNumber), TickManager.Order.PRE);
		clock.RemoveAction(removed);

		TestGame.FramesUntil(() => log.Exists(s => s.StartsWith("m.PRE")));
		log.RemoveRange(0, log.FindIndex(s => s.StartsWith("m.PRE")));
		int tick = clock.tickNumber;
		TestGame.FramesUntil(() => log.Count >= 12);

		Assert.Equal(new[] {
			"m.PRE " + tick, "m.FIRST " + tick, "m.NORMAL1 " + tick, "m.NORMAL2 " + tick, "m.LAST " + tick,
			"p.PRE " + tick, "p.LAST " + tick,
			"m.PRE " + (tick + 1), "m.FIRST " + (tick + 1), "m.NORMAL1 " + (tick + 1), "m.NORMAL2 " + (tick + 1), "m.LAST " + (tick + 1)
		}, log.GetRange(0, 12));
	}

	[Fact]
	public void JumpingForwardLandsOnTheDateAndMonthlyPeriodOfTheNewTick()
	{
		TickManager clock = new TickManager();
		clock.JumpForward(30);
		Assert.Equal(new DateTime(2001, 1, 31), clock.GetCurrentDate());
		Assert.Equal(0, clock.GetPeriodNumber());
		Assert.False(clock.IsNewPeriod());

		clock.JumpForward(1);
		Assert.Equal(1, clock.GetPeriodNumber());
		Assert.True(clock.IsNewPeriod());

		clock.JumpForward(365 - 31);
		Assert.Equal(new DateTime(2002, 1, 1), clock.GetCurrentDate());
		Assert.Equal(12, clock.GetPeriodNumber());
		Assert.True(clock.IsNewPeriod());
		Assert.Equal(365, TickManager.GetFirstTickOfPeriod(12));
	}

	/// <summary>
	/// Bookings in March, April and the next March: the cash-flow window of the last twelve
	/// periods, as CashflowInfo asks for it, leaves out the first March, and the daily operating
	/// profit is that of the last finished month over its days.
	/// </summary>
	[Fact]
	public void TheBooksSumTheWindowsPeriodsAndTheDailyProfitIsTheLastFinishedMonthsOverItsDays()
	{
		TestGame.Start();
		TickManager clock = TestGame.backbone.tickManager;
		CompanyData company = new CompanyData();
		company.money = 1000;
		company.months = new List<CompanyData.MonthData>();

		clock.SetTickNumber(TickManager.GetFirstTickOfPeriod(2) + 10, "movement");
		company.AddRevenue(500);
		company.money = 1500;
		clock.JumpForward(25);
		company.AddRevenue(3100);
		company.AddIngredientCost(1000);
		company.AddInterestCost(40);
		company.money = 3560;
		clock.SetTickNumber(TickManager.GetFirstTickOfPeriod(4) + 3, "movement");
		Assert.Equal((3100 - 1000) / 30, company.GetDailyOperatingProfit());

		clock.SetTickNumber(TickManager.GetFirstTickOfPeriod(14), "movement");
		company.AddRevenue(7);
		CompanyData.MonthData window = company.GetDataBetween(14 - 11, 14);
		Assert.Equal(3107, window.totalRevenue);
		Assert.Equal(1000, window.ingredientCosts);
		Assert.Equal(40, window.interestCosts);
		Assert.Equal(1500, window.startingCash);
		Assert.Equal(3607, company.totalRevenue);
	}

	[Fact]
	public void EveryDrugFormRoundTripsThroughItsNameAndIngredientFormsAreUnfinished()
	{
		foreach (Drug.Type type in Enum.GetValues(typeof(Drug.Type))) {
			Assert.Equal(type, Drug.TYPE_FROM_NAME[Drug.NAME_FROM_TYPE[type]]);
		}
		Assert.Equal(Enum.GetValues(typeof(Drug.Type)).Length, Drug.TYPE_FROM_NAME.Count);
		foreach (Drug.Type type in Drug.WIP_DRUG_TYPES) {
			Assert.Equal(Drug.Type.NONE, type & Drug.Type.ALL_FINISHED_BOX);
			Assert.Equal(type, type & Drug.Type.ALL);
		}
	}

	/// <summary>
	/// A slot freed at no revenue is offered only loans without a revenue floor; at high revenue
	/// the starter loan (capped at 100000) is no longer offered. The game's interest factor scales
	/// the rate, and a period's interest is a twelfth of the year's.
	/// </summary>
	[Fact]
	public void NewLoanOffersFollowTheRevenueBoundsAndTheInterestFactor()
	{
		GameState game = TestGame.NewGame();
		game.gameSettings.loanInterestFactor = 2;
		for (int round = 0; round < 20; round++) {
			game.playerData.totalRevenue = round % 2 == 0 ? 0 : 300000;
			game.availableLoans = new AvailableLoan[3];
			for (int i = 0; i < 3; i++) {
				Assert.True(game.GenerateNewLoan());
			}
			Assert.False(game.GenerateNewLoan());
			foreach (AvailableLoan loan in game.availableLoans) {
				LoanSpec spec = loan.GetSpec();
				Assert.True(spec.minimumRevenue <= game.playerData.totalRevenue);
				Assert.True(spec.maximumRevenue <= 0 || spec.maximumRevenue >= game.playerData.totalRevenue);
				Assert.Equal(spec.interest * 2, loan.interest);
				Assert.False(loan.taken);
			}
		}
		AvailableLoan small = new AvailableLoan(TestGame.backbone.store.loansById["loan_small"]);
		Assert.Equal(Math.Round(25000 * 0.10 / 12), small.GetInterestPerPeriod());
	}

	/// <summary>
	/// A competitor completes a patent on the formula the player is drafting: the player's draft
	/// is cancelled, half its fee comes back, and a message tells the player.
	/// </summary>
	[Fact]
	public void ACompetitorsCompletedPatentCancelsThePlayersDraftRefundsHalfAndTellsThePlayer()
	{
		GameState game = TestGame.NewGame();
		DrugSpec ingredient = game.ingredients[0];
		DrugData drug = new DrugData(ingredient.effects, Drug.Type.PILL, ingredient.concentration, 0, 0, 0);
		ProductData product = game.AddProduct(drug, GameState.PLAYER);
		game.playerData.StartPatent(product, 5, 300, 10000);
		CompanyData rival = null;
		foreach (CompanyData company in game.companyDatas) {
			if (company.player != GameState.PLAYER) {
				rival = company;
			}
		}
		rival.StartPatent(drug, 5, 3, 8000);
		int money = game.money;

		TestGame.backbone.tickManager.gameSpeed = 30;
		TestGame.FramesUntil(() => game.playerData.patents.Count == 0, 600);

		Assert.Equal(money + 5000, game.money);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<MessageBubble>(), b => b.dialogType == DialogType.PATENT_CANCELLED);
	}

	/// <summary>
	/// Nothing can be patented before the patents research; after it, a product of the data's top
	/// cure level can, from its row's patent cell through the patent dialog; while the patent drafts
	/// the row says so and files no second one.
	/// </summary>
	[Fact]
	public void ThePatentsResearchLetsACompanyPatentACureOfTheTopLevelOnce()
	{
		GameState game = TestGame.NewGame();
		Effect top = null;
		foreach (Effect e in TestGame.backbone.store.allEffects.Values) {
			if (e != null && (top == null || e.level > top.level)) {
				top = e;
			}
		}
		int concentration = Enumerable.Range(0, 21).First(c => top.IsInRegion(c));
		Effect[] effects = { top, null, null, null };
		Assert.False(PatentDialog.CanCompanyPatentProduct(game.playerData, effects, concentration));

		game.playerData.research.UnlockResearch(TestGame.backbone.store.researchById["research_patents"]);
		Assert.True(PatentDialog.CanCompanyPatentProduct(game.playerData, effects, concentration));

		ProductData product = game.AddProduct(new DrugData(effects, Drug.Type.PILL, concentration, 0, 0, 0), GameState.PLAYER);
		product.name = "Patentol";
		product.Sale(0, 5, 1);
		TestGame.Click("GameGui/GameBar/BottomLeft/Tabs/Company");
		ProductListItem row = null;
		TestGame.FramesUntil(() => (row = Array.Find(UnityEngine.Object.FindObjectsOfType<ProductListItem>(), r => r.gameObject.activeInHierarchy)) != null, 600);
		string cell = PlayerScene.PathOf(row.gameObject) + "/ProductCell(Clone)#7";
		tk2dTextMesh text = PlayerScene.Find(cell + "/Text").GetComponent<tk2dTextMesh>();
		Assert.Equal(TestGame.backbone.SS("&filepatent>"), text.text);
		TestGame.Click(cell);
		TestGame.Frames(30);
		TestGame.Click(PlayerScene.PathOf(TestGame.backbone.gameGUI.patentDialog.draftButton.gameObject));
		TestGame.Frames(60);
		Assert.Single(game.playerData.patents);
		Assert.False(game.playerData.patents[0].IsExpired());
		Assert.StartsWith(TestGame.backbone.SS("&patentdrafting>", ""), text.text);
		TestGame.Click(cell);
		TestGame.Frames(30);
		Assert.False(TestGame.backbone.gameGUI.patentDialog.visible);
	}
}
