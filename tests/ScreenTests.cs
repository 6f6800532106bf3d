using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The in-game screens' jobs, clicked as the player clicks them: the game bar's tabs, research from
/// its box, a trial from the trial dialog, a loan from the money indicator, hiring researchers, a
/// cure's info on hover, a market event's message, the Company tab's cash row, and a challenge's medals.
/// </summary>
public class ScreenTests
{
	private static ResearchBox Box(string id)
	{
		return Object.FindObjectsOfType<ResearchBox>().First(b => b.spec.id == id);
	}

	[Fact]
	public void EachTabOfTheGameBarSlidesInItsView()
	{
		TestGame.NewGame("freebuild");
		GameGUI gui = TestGame.backbone.gameGUI;
		string[] tabs = { "Ingredients", "Cures", "Research", "Company", "Production" };
		GameGUI.Tab[] views = { GameGUI.Tab.INGREDIENTS_TAB, GameGUI.Tab.CURES_TAB, GameGUI.Tab.RESEARCH_TAB, GameGUI.Tab.COMPANY_TAB, GameGUI.Tab.PRODUCTION_TAB };
		for (int i = 0; i < tabs.Length; i++) {
			TestGame.Click("GameGui/GameBar/BottomLeft/Tabs/" + tabs[i]);
			// A click during the previous slide is queued and runs once that view is in.
			TestGame.FramesUntil(() => gui.currentTab == views[i], 300);
		}
	}

	[Fact]
	public void ResearchStartedFromItsBoxCompletesOnItsTickAndUnlocksItsYields()
	{
		GameState game = TestGame.NewGame();
		TickManager clock = TestGame.backbone.tickManager;
		ResearchBox box = Box("research_cooler");
		ResearchProgress progress = game.playerData.research.GetProgressBySpec(box.spec);
		EquipmentSpec cooler = TestGame.backbone.store.equipmentSpecsById["cooler"];
		WorkforceHirer hirer = TestGame.backbone.gameGUI.researchGUI.workforceHirer;
		TestGame.Click(hirer.hireButton);
		TestGame.Click(hirer.hireButton);

		TestGame.Click(box);
		Assert.Equal(0, progress.progress);
		int days = box.spec.GetAdjustedDuration();
		// The first day of work is the tick the project starts on, unless that tick's work is done.
		int lastDay = clock.tickNumber + days - (clock.state == TickManager.State.movement ? 1 : 0);
		clock.gameSpeed = 30;
		TestGame.FramesUntil(() => progress.IsResearched(), 60 * days);

		Assert.Equal(lastDay, clock.tickNumber);
		Assert.Equal(days * ResearchBox.PROGRESS_PER_DAY, progress.progress);
		Assert.True(game.playerData.research.IsEquipmentUnlocked(cooler));
		Assert.Contains(Object.FindObjectsOfType<MessageBubble>(), b => b.dialogType == DialogType.RESEARCH);
		Assert.Equal(2, TestGame.backbone.gameGUI.workforceManager.GetIdle(WorkforceType.RESEARCHER));

		// A competitor's upgrade that cuts a machine's process cost counts from then on.
		CompanyData rival = game.companyDatas.Find(c => c.player != GameState.PLAYER);
		int cost = rival.research.GetMachineProcessCost(cooler);
		ResearchBox.UnlockUpgrade(rival, box.spec, 0);
		Assert.Equal(cost - 2, rival.research.GetMachineProcessCost(cooler));
	}

	/// <summary>
	/// A project needs its project size in idle researchers: clicking its box with one too few
	/// leaves it waiting, hiring the missing researcher lets the same click start it, and staff on
	/// the project can't be let go.
	/// </summary>
	[Fact]
	public void HiringAResearcherLetsAWaitingProjectStart()
	{
		GameState game = TestGame.NewGame();
		ResearchBox box = Box("research_cooler");
		ResearchProgress progress = game.playerData.research.GetProgressBySpec(box.spec);
		WorkforceHirer hirer = TestGame.backbone.gameGUI.researchGUI.workforceHirer;
		int money = game.money;
		TestGame.Click(hirer.hireButton);

		TestGame.Click(box);
		TestGame.Frames(300);
		Assert.Equal(-1, progress.progress);

		TestGame.Click(hirer.hireButton);
		TestGame.Click(box);
		TestGame.Frames(300);
		Assert.True(progress.progress > 0);
		Assert.Equal(0, TestGame.backbone.gameGUI.workforceManager.GetIdle(WorkforceType.RESEARCHER));
		// Researchers on a project can't be let go.
		TestGame.Click(hirer.fireButton);
		Assert.Equal(2, TestGame.backbone.gameGUI.workforceManager.GetTotal(WorkforceType.RESEARCHER));
		Assert.True(game.money <= money - 2 * WorkforceManager.GetBaseHireCostForType(WorkforceType.RESEARCHER));
	}

	[Fact]
	public void ATrialStartedFromTheTrialDialogEndsWithItsResults()
	{
		GameState game = TestGame.NewGame();
		// An ingredient's cure shows only once its concentration is shifted into the cure's range.
		DrugSpec ingredient = game.ingredients.First(i => i.effects.Any(e => e != null && e.level >= 0));
		Effect cure = ingredient.effects.First(e => e != null && e.level >= 0);
		int concentration = Enumerable.Range(0, 21).First(c => cure.IsInRegion(c));
		ProductData product = game.AddProduct(ingredient.effects, concentration, Drug.Type.PILL, GameState.PLAYER);
		product.name = "Testol";
		TrialDialog dialog = TestGame.backbone.gameGUI.trialDialog;
		dialog.AnimateIn(product);
		TestGame.Frames(30);
		TrialItem university = Object.FindObjectsOfType<TrialItem>().First(t => t.type == "university");
		int money = game.money;
		int cost = university.GetCost();
		TestGame.Click(university.startButton);
		int start = TestGame.backbone.tickManager.tickNumber;

		Assert.Equal(money - cost, game.money);
		Assert.Single(product.trials);
		TestGame.backbone.tickManager.gameSpeed = 30;
		TestGame.FramesUntil(() => product.completedTrials.Count == 1, 3000);

		TrialData trial = product.completedTrials[0];
		Assert.Empty(product.trials);
		Assert.Equal(TrialItem.DEFAULT_PATIENTS, trial.numberOfPatients);
		Assert.Equal(start + trial.duration, TestGame.backbone.tickManager.tickNumber);
		Assert.Equal(product.GetActiveEffects().Select(e => e.id), trial.results.Select(r => r.id));
		Assert.Contains(Object.FindObjectsOfType<MessageBubble>(), b => b.dialogType == DialogType.TRIAL_COMPLETE);
		Assert.False(dialog.visible);
		Assert.Equal("Testol", TrialMessage().texts[2].text);
		TestGame.Click(TestGame.backbone.gameGUI.messageDialog.buttons[0]);
		TestGame.FramesUntil(() => TestGame.backbone.gameGUI.messageDialog == null, 120);

		// A product whose only active effect is a side effect has no cure to average.
		Effect side = TestGame.backbone.store.allEffects.Values.First(e => e != null && e.level < 0);
		ProductData harmful = game.AddProduct(new Effect[] { side, null, null, null }, Enumerable.Range(0, 21).First(c => side.IsInRegion(c)), Drug.Type.PILL, GameState.PLAYER);
		harmful.name = "Harmol";
		dialog.AnimateIn(harmful);
		TestGame.Frames(30);
		TestGame.Click(Object.FindObjectsOfType<TrialItem>().First(t => t.type == "university").startButton);
		TestGame.FramesUntil(() => harmful.completedTrials.Count == 1, 3000);
		MessageDialog message = TrialMessage();
		Assert.Equal("Harmol", message.texts[2].text);
		Assert.Equal(harmful.completedTrials[0].GetResultRatings(), message.texts[5].text);
	}

	static MessageDialog TrialMessage()
	{
		TestGame.Click(Object.FindObjectsOfType<MessageBubble>().First(b => b.dialogType == DialogType.TRIAL_COMPLETE));
		return TestGame.backbone.gameGUI.messageDialog;
	}

	/// <summary>
	/// The money indicator opens the loan dialog; taking a loan pays its cash, the first day of
	/// each month charges a twelfth of its yearly interest, and paying it back frees the slot.
	/// </summary>
	[Fact]
	public void ALoanTakenPaysItsCashChargesItsInterestMonthlyAndCanBePaidBack()
	{
		GameState game = TestGame.NewGame();
		TickManager clock = TestGame.backbone.tickManager;
		TestGame.Click(TestGame.backbone.gameGUI.moneyIndicator);
		TestGame.Frames(30);
		Assert.True(TestGame.backbone.gameGUI.loanDialog.visible);
		LoanItem item = Object.FindObjectsOfType<LoanItem>().First(i => i.name == "Loan0");
		AvailableLoan loan = game.availableLoans[0];
		int money = game.money;

		TestGame.Click(item.button);
		Assert.True(loan.taken);
		Assert.Equal(money + loan.cash, game.money);
		Assert.Equal(loan.cash, game.GetTotalPlayerDebt());

		int period = clock.GetPeriodNumber();
		clock.gameSpeed = 30;
		TestGame.FramesUntil(() => clock.GetPeriodNumber() == period + 1 && clock.state == TickManager.State.production, 3000);
		TestGame.Frames(2);
		int interest = (int)System.Math.Round(loan.cash * loan.interest / 100 / 12);
		Assert.True(interest > 0);
		Assert.Equal(money + loan.cash - interest, game.money);
		Assert.Equal(interest, game.playerData.GetDataBetween(period + 1, period + 1).interestCosts);

		TestGame.Click(item.button);
		Assert.Equal(money - interest, game.money);
		Assert.Equal(0, game.GetTotalPlayerDebt());
		Assert.NotSame(loan, game.availableLoans[0]);
		Assert.False(game.availableLoans[0].taken);
	}

	/// <summary>
	/// A cure's next level stays unnamed on the cures chart until the player has sold the cure.
	/// </summary>
	[Fact]
	public void SellingACureNamesTheNextLevelOfItsFamilyOnTheCuresChart()
	{
		GameState game = TestGame.NewGame();
		Effect first = TestGame.backbone.store.effectsByFamily.Values.Where(f => f.ContainsKey(0) && f.ContainsKey(1)).Select(f => f[0]).First(e => !game.IsCureVisible(TestGame.backbone.store.effectsByFamily[e.family][1], false));
		Effect next = TestGame.backbone.store.effectsByFamily[first.family][1];
		CureBox box = Object.FindObjectsOfType<CureBox>().First(b => b.effect == next);
		int concentration = Enumerable.Range(0, 21).First(c => first.IsInRegion(c));
		ProductData product = game.AddProduct(new Effect[] { first, null, null, null }, concentration, Drug.Type.PILL, GameState.PLAYER);
		TestGame.Frames(120);
		Assert.Equal(TestGame.backbone.SS("&unknowncure>"), box.title.text);

		product.Sale(100, 50, 1);
		TestGame.FramesUntil(() => game.IsCureVisible(next, false), 200);
		TestGame.Frames(1);
		Assert.Equal(TestGame.backbone.SS("&" + next.id + ">"), box.title.text);
	}

	/// <summary>
	/// The pointer over a known cure's box on the cures chart shows that cure's info panel; moving on
	/// hides it.
	/// </summary>
	[Fact]
	public void HoveringACureBoxShowsItsInfoPanelUntilThePointerMovesOn()
	{
		GameState game = TestGame.NewGame();
		TestGame.Click("GameGui/GameBar/BottomLeft/Tabs/Cures");
		TestGame.FramesUntil(() => TestGame.backbone.gameGUI.currentTab == GameGUI.Tab.CURES_TAB, 300);
		CureBox box = Object.FindObjectsOfType<CureBox>().First(b => game.IsCureVisible(b.effect, false));
		CureInfoPanel panel = TestGame.backbone.cureInfoPanel;
		tk2dUIItem.SimulateHover(box.uiItem);
		Assert.True(panel.gameObject.activeSelf);
		Assert.Contains(TestGame.backbone.SS("&" + box.effect.id + ">"), panel.title.text);
		tk2dUIItem.SimulateHover(null);
		Assert.False(panel.gameObject.activeSelf);
	}

	/// <summary>
	/// A market event comes in as a message; its dialog tells the event, and its button dismisses it.
	/// </summary>
	[Fact]
	public void AMarketEventsMessageOpensADialogThatTellsTheEvent()
	{
		TestGame.NewGame();
		Backbone backbone = TestGame.backbone;
		backbone.marketSimulator.ForceEvent();
		EventSpec spec = backbone.marketSimulator.data.events.Last().GetSpec();
		MessageBubble bubble = null;
		TestGame.FramesUntil(() => (bubble = Object.FindObjectsOfType<MessageBubble>().FirstOrDefault(b => b.dialogType == DialogType.EVENT)) != null, 6000);
		TestGame.Click(bubble);
		MessageDialog dialog = backbone.gameGUI.messageDialog;
		Assert.Equal(DialogType.EVENT, dialog.dialogType);
		Assert.Equal(backbone.SS("&event." + spec.id + ".title>"), dialog.texts[0].text);
		TestGame.Click(dialog.buttons[0]);
		TestGame.FramesUntil(() => backbone.gameGUI.messageDialog == null, 120);
	}

	/// <summary>
	/// A hire on the first day, before anything else is booked: the cash row shows all the money
	/// moved since the start, the hire fee included.
	/// </summary>
	[Fact]
	public void TheCashRowShowsTheMoneysWholeChangeOverTheWindow()
	{
		GameState game = TestGame.NewGame();
		int start = game.money;
		TestGame.Click("GameGui/IngredientsGUI/WorkforceHirer/HireButton");
		TestGame.Click("GameGui/GameBar/BottomLeft/Tabs/Company");
		TestGame.Frames(120);
		Assert.Equal(TestGame.backbone.SS("&$>" + (start - game.money)), Object.FindObjectOfType<CashflowInfo>().cashChange.text);
	}

	/// <summary>
	/// The first revenue challenge, won at bronze: a player who answers No and plays on to the gold
	/// revenue has gold recorded, without a second dialog.
	/// </summary>
	[Fact]
	public void AChallengeWonAtBronzeRecordsAHigherMedalReachedAfterwards()
	{
		GameState game = TestGame.NewGame();
		game.AddRevenue(50000);
		TestGame.FramesUntil(() => Object.FindObjectOfType<YesNoDialog>() != null, 300);
		TestGame.Click(Object.FindObjectOfType<YesNoDialog>().noButton);
		TestGame.Frames(60);
		game.AddRevenue(150000);
		TestGame.Frames(120);
		Assert.Equal(3, TestGame.backbone.store.globalSave.GetChallengeMedal("challenge_first_revenue"));
		Assert.Null(Object.FindObjectOfType<YesNoDialog>());
	}
}
