/*
 * Plays the tutorial challenge's three steps by clicking the tutorial window's question button,
 * checking each step's text and completion flag. It also checks that the challenge window appears
 * only after the last step.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	const string WINDOW = "GameGui/TutorialWindow(Clone)/";
	/// <summary>
	/// This button advances the tutorial, and its label tells whether a further step follows.
	/// </summary>
	const string NEXT = WINDOW + "Body/ObjectiveQuestion(Clone)/Button";

	static string ShownText(string path)
	{
		return PlayerScene.Find(path).GetComponent<tk2dTextMesh>().text;
	}

	[Fact]
	public void TheTutorialChallengeLoadsItsScenarioSaveAndItsStepsLeadIntoTheChallenge()
	{
		GameState game = TestGame.NewGame("scenario_first_steps", "challenge_tutorial");
		Backbone backbone = TestGame.backbone;
		Assert.Equal(new[] { "tutorial_ingredients", "tutorial_build_line", "tutorial_sell" }, game.tutorial.Select(t => t.id).ToArray());
		Assert.Equal("Acme", game.playerData.displayName);
		// The tutorial comes first: its challenge is not shown yet.
		Assert.Null(PlayerScene.Find("GameGui/ChallengeWindow(Clone)"));
		Assert.Equal(backbone.SS("&tutorial_ingredients.text>"), ShownText(WINDOW + "Body/TutorialText(Clone)"));

		TestGame.Click(NEXT);
		Assert.True(game.tutorial[0].complete);
		Assert.False(game.tutorial[1].complete);
		Assert.Equal(backbone.SS("&tutorial_build_line.text>"), ShownText(WINDOW + "Body/TutorialText(Clone)"));
		Assert.Equal(backbone.SS("&tutorialnext>"), ShownText(NEXT + "/Text"));

		// The second click moves to the third and last step, so the button switches to the finish
		// text.
		TestGame.Click(NEXT);
		Assert.Equal(backbone.SS("&tutorialfinish>"), ShownText(NEXT + "/Text"));
		TestGame.Click(NEXT);
		Assert.True(game.tutorial.All(t => t.complete));
		// The finished tutorial window is deactivated rather than removed, because Find still
		// returns it for activeSelf to be read.
		Assert.False(PlayerScene.Find("GameGui/TutorialWindow(Clone)").activeSelf);
		Assert.True(PlayerScene.Find("GameGui/ChallengeWindow(Clone)").activeSelf);
		Assert.Equal(backbone.SS("&challenge_tutorial>"), ShownText("GameGui/ChallengeWindow(Clone)/Title"));
	}
}
