/*
 * Runs the game's menus as a player would, by clicking scene objects found through path strings,
 * setting text inputs, pressing keys and running frames, then checks the game state, save files
 * and global settings that result. Paths are built from three prefixes: the main menu clone, the
 * in-game GUI and the incorporation dialog. The helpers at the bottom chain the steps: SaveAs
 * opens the in-game menu only when it is not already at the front, Incorporate waits for an active
 * start button and then until play runs with the fade gone, and DragSlider puts the mouse at a
 * fraction of a slider's bar before clicking it. Each click that opens or closes a screen is
 * followed by a fixed number of frames or a FramesUntil wait, so the next lookup finds the new
 * screen.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu jobs as a player runs them: a custom game, save and load, a challenge and its medal,
/// and the dialogs each menu opens (a new game from a scenario is in StartTests).
/// </summary>
public class MenuTests
{
	/// <summary>
	/// Path prefixes as PlayerScene resolves them; the trailing slash lets a child name be appended
	/// directly.
	/// </summary>
	const string MENU = "MainMenu(Clone)/";
	const string GUI = "GameGui/";
	const string INCORPORATION = "CompanyIncorporationDialog(Clone)/";

	static Backbone backbone {
		get { return TestGame.backbone; }
	}

	/// <summary>
	/// The sliders' values, eleven starting research rows left at "random" (eleven different
	/// projects), and three disabled research rows, the first removed and then the last changed (the
	/// game disables what the two rows left show).
	/// </summary>
	[Fact]
	public void ACustomGamesSlidersAndRowsReachTheGameSettings()
	{
		TestGame.Start();
		TestGame.Click(MENU + "Menus/Main/CustomGame");
		TestGame.Frames(30);
		// Full bar: 1 × 225000 + 25000; 0.4 of the way: 0.4 × 250000.
		DragSlider("startingMoney", 1f);
		DragSlider("startingLoan", 0.4f);
		// The "#3" and "#4" suffixes pick between the same-named DropDownSetList objects in the
		// dialog's list: the first takes starting research rows, the second disabled research
		// rows.
		string lists = MENU + "CustomGameDialog(Clone)/List/Container/DropDownSetList(Clone)";
		// Eleven plus clicks add eleven rows that are never picked, so each stays at its default,
		// and the researched count checked below is ALWAYS_START_WITH.Count plus eleven.
		for (int i = 0; i < 11; i++) {
			TestGame.Click(lists + "#3/PlusButton");
		}
		DropDownSetList rows = PlayerScene.Find(lists + "#4").GetComponent<DropDownSetList>();
		// Each new row is the last one in dropDownSets, so Last() is the row the click just added;
		// after the loop the rows read Cooling, Patents, Shaking.
		foreach (string research in new[] { "Cooling", "Patents", "Shaking" }) {
			TestGame.Click(lists + "#4/PlusButton");
			PickInRow(rows.dropDownSets.Last(), research);
		}
		// Removing row 0 (Cooling) leaves Patents then Shaking, so index 1 below is Shaking, which
		// is changed to Mixing; the disabled ids expected are therefore those of Patents and
		// Mixing.
		TestGame.Click(PlayerScene.PathOf(rows.dropDownSets[0].minusButton.gameObject));
		TestGame.Frames(2);
		PickInRow(rows.dropDownSets[1], "Mixing");

		TestGame.Click(MENU + "CustomGameDialog(Clone)/StartGameButton");
		GameState game = Incorporate("Custom Co");

		Assert.Equal("customgame", game.scenarioId);
		Assert.Equal(250000.0, game.gameSettings.startingMoney);
		Assert.Equal(100000.0, game.gameSettings.startingLoan);
		// The loan chosen is the one the company starts with.
		Assert.True(game.availableLoans[0].taken);
		Assert.Equal(100000, game.availableLoans[0].cash);
		// Distinct counts each researched id once, so a project that shows up in more than one
		// progress entry isn't counted twice.
		Assert.Equal(CustomGameDialog.ALWAYS_START_WITH.Count + 11, game.playerData.research.researchProgress.Where(p => p.IsResearched()).Select(p => p.id).Distinct().Count());
		// Ordering the ids makes the check independent of the order in which the game stores
		// disabledResearch.
		Assert.Equal(new[] { "research_multimixer", "research_patents" }, game.disabledResearch.OrderBy(id => id));
	}

	[Fact]
	public void AGameSavedFromTheInGameMenuLoadsBackTheSame()
	{
		GameState game = TestGame.NewGame("freebuild");
		// The cursor sits midway between the two tiles the evaporator covers.
		BuildMachine("evaporator", -2.5f, -2f);
		TestGame.Frames(200);
		Assert.Single(backbone.machines);
		int money = game.playerData.money;
		int tick = backbone.tickManager.tickNumber;
		int sockets = backbone.sockets.Count;
		// The names are copied into an array now, so the comparison after loading isn't made
		// against the live list.
		string[] companies = game.companyDatas.Select(c => c.displayName).ToArray();

		SaveAs("first");
		Assert.True(SaveGame.DoesSaveExist("first"));

		// Back to play, on past the save, then load it back.
		Assert.Equal(InGameMenu.State.FRONT, backbone.gameGUI.inGameMenu.state);
		TestGame.Click(GUI + "InGameMenu/Menu/Resume");
		// Extra money and 200 more frames change the state after the save, so finding the saved
		// money and tick after loading shows the load replaced them.
		backbone.money.AddMoney(50000);
		TestGame.Frames(200);
		Assert.NotEqual(tick, backbone.tickManager.tickNumber);
		OpenInGameMenu();
		TestGame.Click(GUI + "InGameMenu/Menu/Load");
		// The load list fills over several frames; the item named after the save is waited for,
		// and 20 more frames pass before it is clicked.
		TestGame.FramesUntil(() => PlayerScene.Find(GUI + "LoadDialog(Clone)/List/Container/first") != null);
		TestGame.Frames(20);
		TestGame.Click(GUI + "LoadDialog(Clone)/List/Container/first");
		// A different GameState object, the running mode and a hidden transition screen together
		// show the load has finished.
		TestGame.FramesUntil(() => backbone.currentGame != game && backbone.mode == Backbone.Mode.GAMEPLAY_RUNNING
			&& !backbone.transitionScreen.gameObject.activeSelf);

		GameState loaded = backbone.currentGame;
		Assert.Equal(money, loaded.playerData.money);
		// The clock goes on from the saved day once the fade has ended.
		Assert.InRange(backbone.tickManager.tickNumber, tick, tick + 1);
		Assert.Equal(sockets, backbone.sockets.Count);
		Assert.Equal("evaporator", backbone.machines.Single().equipmentSpec.id);
		Assert.Equal(companies, loaded.companyDatas.Select(c => c.displayName).ToArray());
		Assert.Equal("freebuild", loaded.scenarioId);
	}

	[Fact]
	public void AChallengeMetInTimeWinsGoldAndTheMenuShowsIt()
	{
		// The default new game is the one whose challenge id is challenge_first_revenue, as the
		// checks below show.
		GameState game = TestGame.NewGame();
		// Revenue of 200000 added on the first day meets the goal before the earliest deadline, so
		// the medal is 3, the gold.
		game.AddRevenue(200000);
		TestGame.FramesUntil(() => game.challengeComplete != 0);

		Assert.Equal(1, game.challengeComplete);
		Assert.Equal(3, backbone.store.globalSave.GetChallengeMedal("challenge_first_revenue"));
		// The medal is also written to the global save file on disk, not only held in memory.
		Assert.Contains("challenge_first_revenue", File.ReadAllText(GlobalSave.GetPath()));

		// Yes leaves for the new game menu, where the medal is shown.
		TestGame.Click("YesNoDialog(Clone)/Dialog/Yes");
		TestGame.FramesUntil(() => backbone.mode == Backbone.Mode.MAINMENU && !backbone.transitionScreen.gameObject.activeSelf);
		Assert.True(PlayerScene.Find(MENU + "NewGameDialog(Clone)/List/Container/scenario_first_steps/challenge_first_revenue").activeInHierarchy);
		// Once the new game menu has shown the medal, it is no longer reported as newly completed.
		Assert.Null(backbone.store.globalSave.GetNewlyCompletedMedal());
	}

	[Fact]
	public void EachMainMenuButtonOpensItsDialogAndItsExitBringsTheMenuBack()
	{
		TestGame.Start();
		// Each pair is the main menu button's name and the dialog clone it opens; every dialog has
		// an Exit child that closes it.
		string[][] pairs = {
			new string[] { "NewGame", "NewGameDialog(Clone)" },
			new string[] { "CustomGame", "CustomGameDialog(Clone)" },
			new string[] { "Load", "LoadDialog(Clone)" },
			new string[] { "Options", "OptionsDialog(Clone)" },
			new string[] { "Mods", "ModsDialog(Clone)" },
		};
		foreach (string[] pair in pairs) {
			TestGame.Click(MENU + "Menus/Main/" + pair[0]);
			// 30 frames let the dialog open; 60 after Exit let it close and the main page come
			// back.
			TestGame.Frames(30);
			Assert.True(TestGame.Shown(MENU + pair[1]), pair[1] + " opens");
			Assert.False(backbone.mainMenu.mainPage.visible);
			TestGame.Click(MENU + pair[1] + "/Exit");
			TestGame.Frames(60);
			Assert.False(TestGame.Shown(MENU + pair[1]), pair[1] + " closes");
			Assert.True(backbone.mainMenu.mainPage.visible);
		}
	}

	[Fact]
	public void AMapExportedFromTheCustomGameImportsBackItsSettings()
	{
		TestGame.Start();
		string custom = MENU + "CustomGameDialog(Clone)/";
		TestGame.Click(MENU + "Menus/Main/CustomGame");
		TestGame.Frames(30);
		DragSlider("startingMoney", 1f);

		// Exporting hides the custom game dialog while the export dialog is open; finishing brings
		// it back.
		TestGame.Click(custom + "ExportButton");
		TestGame.Frames(30);
		Assert.False(TestGame.Shown(custom));
		// Setting Text stands for typing the title, which becomes the map's name and its entry in
		// the import list.
		PlayerScene.Find(MENU + "ExportMapDialog(Clone)/MapTitle").GetComponent<tk2dUITextInput>().Text = "Rich start";
		TestGame.Click(MENU + "ExportMapDialog(Clone)/ExportButton");
		TestGame.Frames(60);
		Assert.True(MapGenerator.DoesMapExist("Rich start"));
		Assert.True(TestGame.Shown(custom), "export returns to the custom game");

		// At the left end the slider reads 25000, that is 0 × 225000 + 25000, so only the import
		// can bring it back to 250000.
		DragSlider("startingMoney", 0f);
		Assert.Equal(25000f, SliderAt("startingMoney").GetValue());
		TestGame.Click(custom + "ImportButton");
		string item = MENU + "ImportMapDialog(Clone)/List/Container/Rich start";
		TestGame.FramesUntil(() => PlayerScene.Find(item) != null);
		TestGame.Frames(30);
		// The first click shows the map's description, the second takes it.
		TestGame.Click(item);
		TestGame.Click(item);
		TestGame.Frames(60);
		Assert.True(TestGame.Shown(custom), "import returns to the custom game");
		Assert.Equal(250000f, SliderAt("startingMoney").GetValue());
	}

	[Fact]
	public void EscapeInPlayOpensTheInGameMenuWhoseOptionsAndReturnToMenuWork()
	{
		TestGame.NewGame();
		// Key holds Escape for one frame and then runs 30 more, so the menu has finished opening
		// before the checks.
		Key(KeyCode.Escape);
		Assert.Equal(InGameMenu.State.FRONT, backbone.gameGUI.inGameMenu.state);
		// Game speed 0 while the in-game menu is at the front; it is 1 again once the menu is
		// hidden.
		Assert.Equal(0f, backbone.tickManager.gameSpeed);

		TestGame.Click(GUI + "InGameMenu/Menu/Options");
		TestGame.Frames(30);
		Assert.True(TestGame.Shown(GUI + "OptionsDialog(Clone)"));
		TestGame.Click(GUI + "OptionsDialog(Clone)/Exit");
		TestGame.Frames(60);
		Assert.Equal(InGameMenu.State.FRONT, backbone.gameGUI.inGameMenu.state);

		// Escape answers no to leaving, and the menu stays; Escape again closes it and play goes
		// on. The menu's last button leaves the game after a yes.
		TestGame.Click(GUI + "InGameMenu/Menu/MainMenu");
		TestGame.Frames(30);
		Key(KeyCode.Escape);
		Assert.False(TestGame.Shown("YesNoDialog(Clone)"));
		Assert.Equal(InGameMenu.State.FRONT, backbone.gameGUI.inGameMenu.state);
		Key(KeyCode.Escape);
		Assert.Equal(InGameMenu.State.Hidden, backbone.gameGUI.inGameMenu.state);
		Assert.Equal(1f, backbone.tickManager.gameSpeed);
		OpenInGameMenu();
		TestGame.Click(GUI + "InGameMenu/Menu/MainMenu");
		TestGame.Frames(30);
		TestGame.Click("YesNoDialog(Clone)/Dialog/Yes");
		// Leaving the game destroys the in-game GUI, so gameGUI turns null once the main menu is
		// back.
		TestGame.FramesUntil(() => backbone.mode == Backbone.Mode.MAINMENU && backbone.gameGUI == null
			&& backbone.mainMenu.mainPage.visible);
	}

	[Fact]
	public void AChallengeMetAfterTheExpertDeadlineWinsBronzeAndOneUnmetAtTheDeadlineFails()
	{
		// beforeYears {5, 4, 3}: revenue met in year 5 is only a bronze.
		GameState game = TestGame.NewGame();
		// The jump is the difference from the current tick, so play lands ten ticks after the end
		// of year 4, inside year 5: later than the gold and silver deadlines but before the base
		// one.
		backbone.tickManager.JumpForward(TickManager.GetTickNumberFromYears(4) + 10 - backbone.tickManager.tickNumber);
		game.AddRevenue(200000);
		TestGame.FramesUntil(() => game.challengeComplete != 0);
		Assert.Equal(1, game.challengeComplete);
		// The dialog text names the medal won, medal1 here; play stays paused while it is open.
		Assert.Contains(backbone.SS("&medal1>"), DialogText());
		Assert.Equal(0f, backbone.tickManager.gameSpeed);
		// No to leaving: play goes on.
		TestGame.Click("YesNoDialog(Clone)/Dialog/No");
		TestGame.Frames(30);
		Assert.Equal(1f, backbone.tickManager.gameSpeed);

		// The goal still unmet when the base deadline comes: failed, and no medal changes.
		int medal = backbone.store.globalSave.GetChallengeMedal("challenge_first_revenue");
		game = TestGame.NewGame();
		// This jump lands exactly on the year-5 tick with no revenue added, which is enough for
		// the challenge to count as failed.
		backbone.tickManager.JumpForward(TickManager.GetTickNumberFromYears(5) - backbone.tickManager.tickNumber);
		TestGame.FramesUntil(() => game.challengeComplete != 0);
		Assert.Equal(-1, game.challengeComplete);
		Assert.Equal(backbone.SS("&challengefailed>"), DialogText());
		Assert.Equal(medal, backbone.store.globalSave.GetChallengeMedal("challenge_first_revenue"));
	}

	[Fact]
	public void SavingOverANameAsksFirstAndANameOfOnlyUnsafeCharactersSavesNothing()
	{
		TestGame.NewGame();
		SaveAs("slot");
		string path = SaveGame.GetSavePath() + "/slot.sav";
		string before = File.ReadAllText(path);
		TestGame.Click(GUI + "InGameMenu/Menu/Resume");
		// 777 more money makes a fresh save differ from the first one, so an unchanged file shows
		// that No kept the old save.
		backbone.money.AddMoney(777);
		TestGame.Frames(60);

		SaveAs("slot");
		Assert.True(TestGame.Shown("YesNoDialog(Clone)"), "asks before overwriting");
		TestGame.Click("YesNoDialog(Clone)/Dialog/No");
		TestGame.Frames(30);
		Assert.Equal(before, File.ReadAllText(path));

		// The save dialog is still open for another name.
		int saves = Directory.GetFiles(SaveGame.GetSavePath(), "*.sav").Length;
		// A name made only of these characters leaves the dialog open and adds no .sav file to the
		// folder.
		PlayerScene.Find(GUI + "SaveDialog(Clone)/NameInput").GetComponent<tk2dUITextInput>().Text = "?<>|";
		TestGame.Click(GUI + "SaveDialog(Clone)/SaveButton");
		TestGame.Frames(30);
		Assert.True(TestGame.Shown(GUI + "SaveDialog(Clone)"));
		Assert.Equal(saves, Directory.GetFiles(SaveGame.GetSavePath(), "*.sav").Length);
	}

	[Fact]
	public void ASaveThatWontLoadIsReportedAndThePlayerStaysInTheMenus()
	{
		TestGame.Start();
		// Two bad saves: one isn't JSON and stays out of the load list; the other parses, holding
		// only a filename, and is listed but fails once clicked.
		File.WriteAllText(SaveGame.GetSavePath() + "/unreadable.sav", "not a save");
		File.WriteAllText(SaveGame.GetSavePath() + "/broken.sav", "{\"filename\": \"broken\"}");
		TestGame.Click(MENU + "Menus/Main/Load");
		string list = MENU + "LoadDialog(Clone)/List/Container/";
		TestGame.FramesUntil(() => PlayerScene.Find(list + "broken") != null);
		TestGame.Frames(60);
		Assert.Null(PlayerScene.Find(list + "unreadable"));

		TestGame.Click(list + "broken");
		// A failed load ends in the main menu with the new game dialog shown, no in-game GUI, and
		// the error string written to the log.
		TestGame.FramesUntil(() => backbone.mode == Backbone.Mode.MAINMENU && backbone.mainMenu != null
			&& TestGame.Shown(MENU + "NewGameDialog(Clone)") && !backbone.transitionScreen.gameObject.activeSelf);
		Assert.Null(backbone.gameGUI);
		Assert.Contains(backbone.SS("&errorloadingsavegame>"), backbone.logger.log.text);
		SaveGame.DeleteSave("unreadable");
		SaveGame.DeleteSave("broken");
	}

	[Fact]
	public void AutosaveComesOnItsScheduleButWaitsWhileTheInGameMenuIsOpen()
	{
		TestGame.NewGame();
		// Any old autosave is deleted first, so a file found later was written during this test.
		string path = SaveGame.GetSavePath() + "/" + AutosaveManager.AUTOSAVE_NAME + ".sav";
		File.Delete(path);
		// As the options dialog applies an autosave choice of one minute.
		backbone.store.globalSave.SetGenericSetting("autosave", "1");
		OpenInGameMenu();
		// 61 × 60 frames run with the menu open; the file must still be missing, and two frames
		// after Resume it must exist.
		TestGame.Frames(61 * 60);
		Assert.False(File.Exists(path), "no autosave behind the menu");

		TestGame.Click(GUI + "InGameMenu/Menu/Resume");
		TestGame.Frames(2);
		Assert.True(File.Exists(path));
		// The setting is put back to off because it is kept in the global save, not in this game.
		backbone.store.globalSave.SetGenericSetting("autosave", "off");
	}

	[Fact]
	public void AModPickedInTheModsDialogIsLoadedAfterTheRestart()
	{
		TestGame.Start();
		// A mod folder with a modinfo.data whose modName is "My mod"; the mods list shows that
		// name as the item to click.
		string mod = ModsDialog.MODS_PATH + "mymod/";
		Directory.CreateDirectory(mod);
		File.WriteAllText(mod + "modinfo.data", "{\"modName\": \"My mod\"}");
		try {
			TestGame.Click(MENU + "Menus/Main/Mods");
			TestGame.Frames(30);
			string list = MENU + "ModsDialog(Clone)/DropDownList(Clone)/";
			TestGame.Click(list + "Selected");
			TestGame.Frames(2);
			TestGame.Click(list + "Scroller/Container/My mod");
			TestGame.Click(MENU + "ModsDialog(Clone)/ApplyChanges");

			// The game starts over from the splash screen, with the mod.
			TestGame.FramesUntil(() => Object.FindObjectOfType<SplashScreen>() != null);
			TestGame.FramesUntil(() => backbone.mainMenu != null && backbone.mainMenu.mainPage.visible);
			Assert.Equal("My mod", backbone.store.modInfo.modName);
			Assert.Equal(mod, backbone.store.globalSave.modPath);
		} finally {
			// Run in finally, so the mod choice is cleared and the folder removed even when a
			// check above fails.
			backbone.store.globalSave.SetMod(null);
			Directory.Delete(mod, true);
		}
	}

	// ---- player's steps ----

	/// <summary>The company incorporation dialog, filled in and started; runs until play.</summary>
	static GameState Incorporate(string company)
	{
		// Find is checked for null before activeInHierarchy is read, since the dialog may not
		// exist yet.
		TestGame.FramesUntil(() => PlayerScene.Find(INCORPORATION + "StartButton") != null
			&& PlayerScene.Find(INCORPORATION + "StartButton").activeInHierarchy);
		PlayerScene.Find(INCORPORATION + "CompanyName").GetComponent<tk2dUITextInput>().Text = company;
		TestGame.Click(INCORPORATION + "StartButton");
		TestGame.FramesUntil(() => backbone.mode == Backbone.Mode.GAMEPLAY_RUNNING && backbone.gameGUI != null
			&& !backbone.transitionScreen.gameObject.activeSelf);
		return backbone.currentGame;
	}

	/// <summary>Opens the row's first list and clicks the item.</summary>
	static void PickInRow(DropDownSet row, string item)
	{
		// Only the row's first drop-down list is used; the item is clicked under its
		// Scroller/Container by name.
		string list = PlayerScene.PathOf(row.dropDownLists[0].gameObject);
		TestGame.Click(list + "/Selected");
		TestGame.Frames(2);
		TestGame.Click(list + "/Scroller/Container/" + item);
	}

	/// <summary>Presses the slider's bar, moves to fraction p along it and lets go.</summary>
	static void DragSlider(string id, float p)
	{
		Slider slider = SliderAt(id);
		string bar = PlayerScene.PathOf(slider.bar.gameObject);
		// The point lies p times dimensions.x / 100 to the right of the bar's position; for
		// example p 0.4 with a dimensions.x of 300 gives 1.2 units to the right.
		Vector3 point = slider.bar.transform.position + new Vector3(p * slider.bar.dimensions.x / 100f, 0f, 0f);
		// The world point becomes a screen point through the GUI camera, and one frame passes so
		// the hover is registered before the click.
		Input.mousePosition = backbone.guiCamera.camera.WorldToScreenPoint(point);
		TestGame.Frames(1);
		TestGame.Click(bar);
		TestGame.Frames(1);
	}

	/// <summary>The build menu's machine, put down on the floor at (x, z).</summary>
	static void BuildMachine(string id, float x, float z)
	{
		ToolPicker picker = backbone.toolPicker;
		TestGame.Click(PlayerScene.PathOf(picker.buildMenuButton.gameObject));
		// GetComponentsInChildren includes the sidebar itself and, with no argument, skips
		// inactive objects; First throws when no transform carries the id.
		Transform button = picker.popoutSidebar.GetComponentsInChildren<Transform>().First(t => t.name == id);
		TestGame.Click(PlayerScene.PathOf(button.gameObject));
		TestGame.ClickFloor(x, z);
	}

	static Slider SliderAt(string id)
	{
		return PlayerScene.Find(MENU + "CustomGameDialog(Clone)/List/Container/" + id).GetComponent<Slider>();
	}

	/// <summary>A key down one frame and up the next, as the Player's key command.</summary>
	static void Key(KeyCode key)
	{
		Input.SetKey(key, true);
		TestGame.Frames(1);
		Input.SetKey(key, false);
		TestGame.Frames(30);
	}

	/// <summary>In-game menu, Save, the name typed, the dialog's Save button.</summary>
	static void SaveAs(string name)
	{
		// The menu is opened only when it isn't already at the front, since a test may call SaveAs
		// again while the menu is still showing.
		if (backbone.gameGUI.inGameMenu.state != InGameMenu.State.FRONT) {
			OpenInGameMenu();
		}
		TestGame.Click(GUI + "InGameMenu/Menu/Save");
		TestGame.Frames(30);
		PlayerScene.Find(GUI + "SaveDialog(Clone)/NameInput").GetComponent<tk2dUITextInput>().Text = name;
		TestGame.Click(GUI + "SaveDialog(Clone)/SaveButton");
		TestGame.Frames(30);
	}

	static string DialogText()
	{
		return PlayerScene.Find("YesNoDialog(Clone)/Dialog/Text").GetComponent<tk2dTextMesh>().text;
	}

	static void OpenInGameMenu()
	{
		TestGame.Click(GUI + "InGameMenu/MenuButton");
		TestGame.Frames(30);
		// The check makes the caller fail at once if the menu did not come to the front.
		Assert.Equal(InGameMenu.State.FRONT, backbone.gameGUI.inGameMenu.state);
	}
}
