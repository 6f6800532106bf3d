/*
 * Starts the game through TestGame as a player would and checks two paths. The first scene loads
 * the data store and labels the main menu. A new scenario challenge game carries its scenario id,
 * challenge id and the company name that NewGame types, and the money and date labels on the game
 * bar follow the ticks that run afterwards.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void TheFirstSceneShowsTheLogosThenLoadsTheDataAndOpensTheMainMenu()
	{
		Backbone backbone = TestGame.Start();
		Assert.True(backbone.store.allEffects.Count > 0);
		tk2dTextMesh newGame = PlayerScene.Find("MainMenu(Clone)/Menus/Main/NewGame/Text").GetComponent<tk2dTextMesh>();
		Assert.Equal("New game", newGame.text);
	}

	[Fact]
	public void ANewGameFromTheScenarioChallengeRunsUnderItsCompanyNameAndItsTicksMoveTheMoneyAndDateShown()
	{
		GameState game = TestGame.NewGame("scenario_first_steps", "challenge_first_revenue");
		Assert.Equal("scenario_first_steps", game.scenarioId);
		Assert.Equal("challenge_first_revenue", game.challengeId);
		Assert.Equal("Acme", game.playerData.displayName);
		Assert.Equal("Acme", TestGame.backbone.store.globalSave.lastCompanyName);
		tk2dTextMesh money = PlayerScene.Find("GameGui/GameBar/BottomLeft/Money/Text").GetComponent<tk2dTextMesh>();
		tk2dTextMesh date = PlayerScene.Find("GameGui/GameBar/BottomLeft/SpeedControls/Date").GetComponent<tk2dTextMesh>();
		Assert.Equal("$100,000", money.text);
		// The tick number is read before the hire, so the later check proves that days passed
		// during the 600 frames.
		int tick = TestGame.backbone.tickManager.tickNumber;

		// Hiring an explorer is paid at once, and his salary with each day.
		TestGame.Click("GameGui/IngredientsGUI/WorkforceHirer/HireButton");
		TestGame.Frames(600);

		Assert.True(TestGame.backbone.tickManager.tickNumber > tick + 5);
		// The date is formatted with the invariant culture, so the expected month name does not
		// depend on the machine's locale.
		Assert.Equal(TestGame.backbone.tickManager.GetCurrentDate().ToString("d MMM yyyy", System.Globalization.CultureInfo.InvariantCulture), date.text);
		Assert.NotEqual("1 Jan 2001", date.text);
		Assert.True(game.money < 100000 - 5000);
		// The expected label goes through the game's own money formatting, so it matches whatever
		// separator that formatting uses.
		Assert.Equal(TestGame.backbone.SS("&$>" + game.money), money.text);
	}
}
