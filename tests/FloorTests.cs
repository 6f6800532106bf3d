using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The factory floor as the player works it: tools picked on the production screen, the mouse on
/// the floor, ticks run by frames. The free-build floor owns m -4..4, n -4..0; its sockets open
/// onto (-4,-2) from the west wall, (4,-2) from the east wall, and (-2,-4), (2,-4) from the south.
/// </summary>
public class FloorTests
{
	static Backbone backbone {
		get { return TestGame.backbone; }
	}

	static Backbone NewFloor()
	{
		TestGame.NewGame("freebuild");
		return backbone;
	}

	// ---- the player's hands ----

	static void DragFloor(float x0, float z0, float x1, float z1)
	{
		TestGame.Hover(x0, z0);
		Input.SetMouseButton(0, true);
		TestGame.Frames(1);
		TestGame.Hover(x1, z1);
		Input.SetMouseButton(0, false);
		TestGame.Frames(1);
	}

	static Transform FindDeep(Transform t, string name)
	{
		if (t.gameObject.name == name && t.gameObject.activeInHierarchy) {
			return t;
		}
		for (int i = 0; i < t.childCount; i++) {
			Transform found = FindDeep(t.GetChild(i), name);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	/// <summary>Opens the build menu, picks the machine and clicks the floor at (x, z).</summary>
	static void BuildMachine(string id, float x, float z)
	{
		ToolPicker picker = backbone.toolPicker;
		TestGame.Click(picker.buildMenuButton);
		Transform button = FindDeep(picker.popoutSidebar.transform, id);
		Assert.True(button != null, "no " + id + " in the build menu");
		TestGame.Click(button);
		TestGame.ClickFloor(x, z);
	}

	static int PillValue(DrugSpec s)
	{
		return Drug.CalculateCombinedValue(Drug.Type.PILL, s.effects, s.concentration, GameState.PLAYER);
	}

	/// <summary>
	/// With the select tool, clicks the socket and picks an ingredient from the sidebar: the one
	/// worth most as a pill, or with rank 1 the next one.
	/// </summary>
	static DrugSpec ImportAt(Socket socket, int rank = 0)
	{
		TestGame.ClickFloor(socket.m, socket.n);
		PopoutSidebar sidebar = backbone.toolPicker.popoutSidebar;
		Assert.True(sidebar.isOut);
		List<DrugSpec> specs = new List<DrugSpec>();
		foreach (DrugSpec s in backbone.currentGame.ingredientsByNumber.Values) {
			if (s.IsDiscovered()) {
				specs.Add(s);
			}
		}
		specs.Sort((a, b) => PillValue(b).CompareTo(PillValue(a)));
		TestGame.Click(FindDeep(sidebar.transform, specs[rank].name));
		return specs[rank];
	}

	static Socket SocketAt(int m, int n)
	{
		return (Socket)backbone.grid.equipment[new Coord(m, n)];
	}

	static Equipment At(int m, int n)
	{
		return backbone.grid.equipment[new Coord(m, n)];
	}

	// ---- the jobs ----

	[Fact]
	public void TheBuildMenuPicksAMachineThatIsBuiltUnderTheCursorForItsPrice()
	{
		NewFloor();
		EquipmentSpec evaporator = backbone.store.equipmentSpecsById["evaporator"];
		int cost = backbone.currentGame.playerResearch.GetMachineCost(evaporator);
		int money = backbone.currentGame.money;

		// The cursor on the middle of the two tiles it takes.
		BuildMachine("evaporator", -2.5f, -2f);
		Machine machine = (Machine)At(-3, -2);
		Assert.Equal(evaporator, machine.equipmentSpec);
		Assert.Same(machine, At(-2, -2));
		Assert.Equal(money - cost, backbone.currentGame.money);

		// The tiles are taken now: a second click builds nothing and costs nothing.
		TestGame.ClickFloor(-2.5f, -2f);
		Assert.Equal(money - cost, backbone.currentGame.money);
		Assert.Single(backbone.machines);
	}

	/// <summary>
	/// The west socket's belt into a machine at (-3,-2)..(-2,-2), and belts from its output at
	/// (-1,-2) to the east socket, which then sells. The belt tool is put down again.
	/// </summary>
	static void BuildLine(string machine)
	{
		BuildMachine(machine, -2.5f, -2f);
		backbone.toolPicker.DeselectTool();
		TestGame.Click(backbone.toolPicker.beltToolButton);
		TestGame.ClickFloor(-4, -2);
		DragFloor(-1, -2, 4, -2);
		TestGame.ClickFloor(0, -3, 1);
	}

	[Fact]
	public void AnImportedIngredientRidesTheBeltsThroughAMachineAndIsSoldAtTheOtherSocket()
	{
		NewFloor();
		backbone.store.globalSave.whenProductNeedsName = 2;
		BuildLine("pill_maker");
		Socket seller = SocketAt(5, -2);
		Assert.Equal(Socket.State.EXPORT, seller.state);

		ImportAt(SocketAt(-5, -2));
		Assert.Equal(Socket.State.IMPORT, SocketAt(-5, -2).state);

		// The pill waits at the socket for the production phase that sells it.
		TestGame.FramesUntil(() => seller.inputDrug != null);
		int money = backbone.currentGame.money;
		int spent = Spent();
		TestGame.FramesUntil(() => seller.inputDrug == null);
		int earned = backbone.currentGame.money - money + (Spent() - spent);
		Assert.Equal(Drug.Type.PILL, seller.type);
		Assert.True(earned > 0);
		Assert.Equal(earned, backbone.currentGame.playerData.totalRevenue);
	}

	/// <summary>What this month's books show spent so far.</summary>
	static int Spent()
	{
		List<CompanyData.MonthData> months = backbone.currentGame.playerData.months;
		CompanyData.MonthData month = months[months.Count - 1];
		return month.ingredientCosts + month.processCosts + month.explorerCosts + month.researcherCosts + month.testerCosts
			+ month.interestCosts + month.patentCosts;
	}

	[Fact]
	public void AJunctionMergesTwoLinesIntoOneAndAnotherSplitsOneIntoTwo()
	{
		NewFloor();
		backbone.store.globalSave.whenProductNeedsName = 2;
		BuildMachine("pill_maker", 0.5f, -2f);
		BuildMachine("pill_maker", 0.5f, 0f);
		backbone.toolPicker.DeselectTool();

		TestGame.Click(backbone.toolPicker.beltToolButton);
		// The west socket's line to the first machine; the south-west socket's line joins it at
		// (-2,-2); a line from (-1,-2) to the second machine leaves it.
		DragFloor(-4, -2, -1, -2);
		DragFloor(-2, -4, -2, -2);
		DragFloor(-1, 0, -1, -2);
		// Each machine to a socket of its own.
		DragFloor(2, -2, 2, -4);
		DragFloor(2, 0, 4, -2);
		TestGame.ClickFloor(-3, -3, 1);

		ImportAt(SocketAt(-5, -2), 0);
		ImportAt(SocketAt(-2, -5), 1);
		TBelt merger = (TBelt)At(-2, -2);
		TBelt splitter = (TBelt)At(-1, -2);
		Assert.Equal(TBelt.Type.MERGER, merger.type);
		Assert.Equal(TBelt.Type.SPLITTER, splitter.type);
		Socket south = SocketAt(2, -5);
		Socket east = SocketAt(5, -2);

		// Both ingredients pass the merger; the splitter feeds both machines, so both sockets sell.
		TestGame.FramesUntil(() => SoldProducts() == 2 && south.type == Drug.Type.PILL && east.type == Drug.Type.PILL, 9000);
	}

	[Fact]
	public void TheDeleteToolRemovesWhatItIsDraggedOverAndPaysBackHalfItsBuildCost()
	{
		NewFloor();
		BuildMachine("pill_maker", -2.5f, -2f);
		backbone.toolPicker.DeselectTool();
		TestGame.Click(backbone.toolPicker.beltToolButton);
		TestGame.ClickFloor(-4, -2);
		TestGame.ClickFloor(0, -3, 1);
		int money = backbone.currentGame.money;
		int capital = backbone.money.capitalExpenditure;

		// From the belt over both tiles of the machine; the socket beyond the floor stays.
		TestGame.Click(backbone.toolPicker.deleteToolButton);
		DragFloor(-4, -2, -2, -2);
		TestGame.Frames(5);
		Assert.Null(At(-4, -2));
		Assert.Null(At(-3, -2));
		Assert.Null(At(-2, -2));
		Assert.Empty(backbone.machines);
		Assert.IsType<Socket>(At(-5, -2));
		int refund = backbone.store.equipmentSpecsById["pill_maker"].GetAdjustedBuildCost() / 2
			+ backbone.store.straightBeltEquipmentSpec.GetAdjustedBuildCost() / 2;
		Assert.Equal(money + refund, backbone.currentGame.money);
		Assert.Equal(capital - refund, backbone.money.capitalExpenditure);
	}

	[Fact]
	public void ThePaintKeysToolPaintsTilesAndBeltsForTheirCostWhileTheMoneyLasts()
	{
		GameState game = NewFloor().currentGame;
		TestGame.Click(backbone.toolPicker.beltToolButton);
		TestGame.ClickFloor(-1, -3);
		int money = game.money;

		// Three bare tiles and the belt; the save keeps them painted.
		TestGame.Keys(KeyCode.Alpha5);
		DragFloor(-4, -3, -1, -3);
		Assert.Equal(money - 4 * backbone.store.paintData.cost, game.money);
		game.SaveToJson("painted");
		backbone.StartNewGame(SaveGame.Load("painted"), false);
		TestGame.FramesUntil(() => backbone.currentGame != game && backbone.mode == Backbone.Mode.GAMEPLAY_RUNNING
			&& !backbone.transitionScreen.gameObject.activeSelf);
		Assert.All(new int[] { -4, -3, -2 }, m => Assert.Equal("floor_tiles0", PaintAt(m, -3)));
		Assert.Equal(1, ((Belt)At(-1, -3)).cNumber);

		// Money for three of the four: nothing is painted.
		backbone.currentGame.money = 3 * backbone.store.paintData.cost;
		TestGame.Keys(KeyCode.Alpha5);
		DragFloor(-4, -1, -1, -1);
		Assert.Equal(3 * backbone.store.paintData.cost, backbone.currentGame.money);
		Assert.NotEqual("floor_tiles0", PaintAt(-4, -1));
	}

	static string PaintAt(int m, int n)
	{
		TileInfo info = backbone.grid.tiles[m, n].plot.GetTileCoords().Find(t => t.m == m && t.n == n);
		return info.p + info.c;
	}

	[Fact]
	public void AClickOnAnOnScreenButtonIsNotHandedToTheToolInHand()
	{
		GameState game = NewFloor().currentGame;
		TestGame.Keys(KeyCode.Alpha5);
		TestGame.Hover(0, -3);
		int money = game.money;
		string paint = PaintAt(0, -3);

		InGameMenu menu = backbone.gameGUI.inGameMenu;
		TestGame.Click(menu.menuButton);
		TestGame.Click(menu.panel.transform.Find("Resume"));
		TestGame.Frames(2);
		Assert.Equal(InGameMenu.State.Hidden, menu.state);
		Assert.Equal(paint, PaintAt(0, -3));
		Assert.Equal(money, game.money);
	}

	[Fact]
	public void ASlotKeyPicksTheItemOfItsPlaceInTheOpenSidebar()
	{
		NewFloor();
		ToolPicker picker = backbone.toolPicker;
		TestGame.Click(picker.buildMenuButton);
		Transform list = picker.popoutSidebar.scroller.contentContainer.transform;
		string second = list.GetChild(1).gameObject.name;

		// Slot 2's default binding is key 2.
		TestGame.Keys(KeyCode.Alpha2);
		TestGame.ClickFloor(0, -2);
		Assert.Equal(second, Assert.Single(backbone.machines).equipmentSpec.id);
	}

	[Fact]
	public void APlotIsBoughtAtThePriceOnItsTagAndItsTilesCanBeBuiltOn()
	{
		NewFloor();
		PlotButton tag = backbone.grid.plotButtons[0];
		int price = int.Parse(tag.text.text.Replace("$", "").Replace(",", ""));
		int money = backbone.currentGame.money;
		Assert.False(backbone.grid.tiles[0, 2].isPurchased);

		TestGame.Click(tag);
		TestGame.Frames(2);
		Assert.Equal(money - price, backbone.currentGame.money);
		Assert.True(backbone.grid.tiles[0, 2].isPurchased);
		Assert.True(tag == null);
		// The next plot costs more.
		Assert.True(backbone.currentGame.gameSettings.nextPlotCost > price);
		BuildMachine("pill_maker", 0.5f, 2f);
		Assert.IsType<Machine>(At(0, 2));
	}

	// ---- the rules they rest on ----

	[Fact]
	public void ASocketSellsANewProductOnlyOnceThePlayerHasNamedIt()
	{
		NewFloor();
		backbone.store.globalSave.whenProductNeedsName = 0;
		BuildLine("pill_maker");
		ImportAt(SocketAt(-5, -2));
		Socket seller = SocketAt(5, -2);

		// The pill waits on the last belt under a bubble asking for a name.
		MessageBubble bubble = null;
		TestGame.FramesUntil(() => (bubble = NewProductBubble()) != null);
		TestGame.Frames(300);
		Assert.IsType<Drug>(((Belt)At(4, -2)).inputDrug);
		Assert.Equal(Drug.Type.NONE, seller.type);
		Assert.Equal(0, backbone.currentGame.playerData.totalRevenue);

		TestGame.Click(bubble);
		MessageDialog dialog = backbone.gameGUI.messageDialog;
		Assert.Equal(DialogType.NEW_PRODUCT, dialog.dialogType);
		TestGame.Click(dialog.buttons[0]);
		Assert.NotNull(bubble.product.name);
		TestGame.FramesUntil(() => seller.type == Drug.Type.PILL);
		Assert.True(bubble.product.nSales > 0);
	}

	static MessageBubble NewProductBubble()
	{
		foreach (ProductData p in backbone.currentGame.productDatas) {
			if (p.player == GameState.PLAYER) {
				return backbone.gameGUI.messageQueue.GetProductBubble(p);
			}
		}
		return null;
	}

	[Fact]
	public void ClickedWithNothingInHandAMachineOrSocketShowsItsPanelWhoseButtonsWork()
	{
		NewFloor();
		// A mixer turned a quarter anticlockwise takes its inputs from the south at (-1,-3) and
		// (-2,-3): the south-east socket's line runs west to the first, the south-west socket's
		// belt feeds the second. Its output, north, is left open, so it holds its product.
		ToolPicker picker = backbone.toolPicker;
		TestGame.Click(picker.buildMenuButton);
		TestGame.Click(FindDeep(picker.popoutSidebar.transform, "multimixer"));
		TestGame.Keys(KeyCode.F3);
		TestGame.ClickFloor(-1.5f, -2.5f);
		picker.DeselectTool();
		TestGame.Click(picker.beltToolButton);
		DragFloor(2, -4, -1, -4);
		TestGame.ClickFloor(-2, -4);
		TestGame.ClickFloor(0, -1, 1);
		Machine mixer = (Machine)At(-1, -3);

		TestGame.ClickFloor(-1, -3);
		Inspector inspector = backbone.inspector;
		Assert.True(inspector.iMachine.gameObject.activeSelf);
		TestGame.Click(inspector.iMachine.transform.Find("SwapInputs"));
		DrugSpec first = ImportAt(SocketAt(2, -5), 0);
		DrugSpec second = ImportAt(SocketAt(-2, -5), 1);
		TestGame.FramesUntil(() => mixer.state == Machine.State.FINISHED, 6000);
		// Swapped, the second input's effects win where both have one, and so does its concentration.
		DrugData product = Assert.Single(mixer.finalDrugData);
		Assert.Equal(second.effects[1], product.effects[1]);
		Assert.Equal(second.concentration, product.concentration);

		// Stopped from its panel, a socket takes another ingredient.
		Socket socket = SocketAt(2, -5);
		TestGame.ClickFloor(socket.m, socket.n);
		Assert.True(inspector.transform.Find("IPort").gameObject.activeSelf);
		TestGame.Click(inspector.transform.Find("IPort/StopButton"));
		Assert.Null(socket.drugSpec);
		Assert.Equal(second, ImportAt(socket, 1));
		Assert.Equal(second, socket.drugSpec);
	}

	[Fact]
	public void AMachineProcessesWhatComesInAndHoldsItsResultWhileNothingTakesIt()
	{
		NewFloor();
		// An evaporator's powder is no finished product, so the selling socket refuses it.
		BuildLine("evaporator");
		DrugSpec spec = ImportAt(SocketAt(-5, -2));
		Machine evaporator = (Machine)At(-3, -2);

		TestGame.FramesUntil(() => evaporator.state == Machine.State.FINISHED, 6000);
		Drug last = ((Belt)At(4, -2)).inputDrug;
		Assert.Equal(Drug.Type.POWDER, last.type);
		Assert.Equal(spec.concentration + 1, last.concentration);
		Assert.Equal(Socket.State.EXPORT, SocketAt(5, -2).state);
		Assert.Null(SocketAt(5, -2).inputDrug);

		// Blocked: it stays finished and the socket stops buying.
		int money = backbone.currentGame.money;
		TestGame.Frames(600);
		Assert.Equal(Machine.State.FINISHED, evaporator.state);
		Assert.Equal(money, backbone.currentGame.money);
		Assert.Equal(backbone.store.stringSafe.SS("&machineblocked>"), evaporator.GetStatus());
	}

	[Fact]
	public void BeltsRunFromWhatFeedsThemWhicheverIsBuiltFirst()
	{
		NewFloor();
		TestGame.Click(backbone.toolPicker.beltToolButton);
		DragFloor(-4, -2, -2, -2);
		TestGame.ClickFloor(0, -3, 1);
		Assert.Equal(0, ((Belt)At(-3, -2)).GetState());

		// A machine turned half round (two clockwise turns) puts out at its west end, into the
		// belts: they run west, and the socket at their end becomes a seller.
		ToolPicker picker = backbone.toolPicker;
		TestGame.Click(picker.buildMenuButton);
		TestGame.Click(FindDeep(picker.popoutSidebar.transform, "pill_maker"));
		TestGame.Keys(KeyCode.F4);
		TestGame.Keys(KeyCode.F4);
		TestGame.ClickFloor(-0.5f, -2f);
		Machine machine = (Machine)At(-1, -2);
		Assert.Equal(180, machine.angle);
		Assert.Same(machine, At(0, -2));
		foreach (int m in new int[] { -4, -3, -2 }) {
			List<IOTile> ios = ((Belt)At(m, -2)).equipmentSpec.GetIOTilesBuild(At(m, -2));
			Assert.Contains(ios, t => t.io == IOTile.IO.OUTPUT && t.direction == 2);
		}
		Assert.Equal(Socket.State.EXPORT, SocketAt(-5, -2).state);
	}

	[Fact]
	public void TheMachineToolBuildsOnlyUnlockedMachinesOnBoughtFreeTiles()
	{
		NewFloor();
		ToolPicker picker = backbone.toolPicker;
		int money = backbone.currentGame.money;
		// Free build has not researched the sequencer: the menu leaves it out and it can't be picked.
		TestGame.Click(picker.buildMenuButton);
		Assert.Null(FindDeep(picker.popoutSidebar.transform, "sequencer"));
		picker.PickMachine(backbone.store.equipmentSpecsById["sequencer"], picker.buildMenuButton);
		TestGame.ClickFloor(0.5f, -3f);
		Assert.Null(At(0, -3));

		// Turned a quarter anticlockwise it would take (0,0) and (0,1), half on the plot not
		// bought yet; over a belt it is blocked: neither is built or paid for.
		TestGame.Click(FindDeep(picker.popoutSidebar.transform, "pill_maker"));
		TestGame.Keys(KeyCode.F3);
		TestGame.ClickFloor(0f, 0.5f);
		Assert.Null(At(0, 0));
		picker.DeselectTool();
		TestGame.Click(picker.beltToolButton);
		TestGame.ClickFloor(1, -3);
		TestGame.ClickFloor(-3, -3, 1);
		int afterBelt = backbone.currentGame.money;
		BuildMachine("pill_maker", 0.5f, -3f);
		Assert.IsType<Belt>(At(1, -3));
		Assert.Null(At(0, -3));
		Assert.Equal(afterBelt, backbone.currentGame.money);
		Assert.Empty(backbone.machines);
	}

	static int SoldProducts()
	{
		int n = 0;
		foreach (ProductData p in backbone.currentGame.productDatas) {
			if (p.player == GameState.PLAYER && p.nSales > 0) {
				n++;
			}
		}
		return n;
	}
}
