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
}
