using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the Player does: the first scene (PlayerScene, linked from stubs/Player), frames
/// at 1/60 s, clicks on UI items. HOME is a temporary folder, so saves and the global save never
/// touch the user's files.
/// </summary>
public static class TestGame
{
	static TestGame()
	{
		string home = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
		Directory.CreateDirectory(home);
		Environment.SetEnvironmentVariable("HOME", home);
	}

	public static Backbone backbone {
		get { return SingletonPrefab<Backbone>.instance; }
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++) {
			Engine.Frame();
		}
	}

	/// <summary>Runs frames until the condition holds; fails after max frames.</summary>
	public static void FramesUntil(Func<bool> condition, int max = 3000)
	{
		for (int i = 0; i < max; i++) {
			if (condition()) {
				return;
			}
			Engine.Frame();
		}
		Assert.True(condition(), "condition not reached in " + max + " frames");
	}

	/// <summary>The first scene, run until the main menu has come in and the fade has ended.</summary>
	public static Backbone Start()
	{
		Engine.Reset();
		PlayerScene.Load();
		FramesUntil(() => backbone.mainMenu != null && !backbone.transitionScreen.gameObject.activeSelf
			&& backbone.mainMenu.mainPage.visible);
		return backbone;
	}

	/// <summary>
	/// A new game started as the player starts one: the first scene, New game, the scenario's
	/// challenge (or free build's Play when the scenario is "freebuild"), a company name, Start. Runs
	/// until the game screen is up and its fade has ended, clicks away the patent warning if it shows
	/// (that also unpauses), and returns the running game.
	/// </summary>
	public static GameState NewGame(string scenarioId = "scenario_first_steps", string challengeId = "challenge_first_revenue")
	{
		Start();
		Click("MainMenu(Clone)/Menus/Main/NewGame");
		string list = "MainMenu(Clone)/NewGameDialog(Clone)/List/Container/";
		string pick = scenarioId == "freebuild" || challengeId == null ? list + scenarioId + "/Play" : list + scenarioId + "/" + challengeId;
		FramesUntil(() => Shown(pick));
		Click(pick);
		string incorporation = "CompanyIncorporationDialog(Clone)/";
		FramesUntil(() => Shown(incorporation + "StartButton"));
		PlayerScene.Find(incorporation + "CompanyName").GetComponent<tk2dUITextInput>().Text = "Acme";
		Click(incorporation + "StartButton");
		FramesUntil(() => backbone.mode == Backbone.Mode.GAMEPLAY_RUNNING && backbone.gameGUI != null
			&& !backbone.transitionScreen.gameObject.activeSelf);
		Frames(30);
		MessageDialog warning = backbone.gameGUI.messageDialog;
		if (warning != null && warning.dialogType == DialogType.PATENT_WARNING) {
			Click(PlayerScene.PathOf(warning.buttons[0].gameObject));
			Frames(30);
		}
		return backbone.currentGame;
	}

	/// <summary>The cursor on the floor at (x, z), as the Player's floor command; a frame for the camera, one for the tools.</summary>
	public static void Hover(float x, float z)
	{
		Input.mousePosition = backbone.mainCamera.childCameras[0].camera.WorldToScreenPoint(new Vector3(x, 0, z));
		Frames(2);
	}

	public static void ClickFloor(float x, float z, int button = 0)
	{
		Hover(x, z);
		Input.SetMouseButton(button, true);
		Frames(1);
		Input.SetMouseButton(button, false);
		Frames(1);
	}

	/// <summary>The keys held together one frame, then up one frame, as the Player's key command.</summary>
	public static void Keys(params KeyCode[] keys)
	{
		foreach (KeyCode key in keys) {
			Input.SetKey(key, true);
		}
		Frames(1);
		foreach (KeyCode key in keys) {
			Input.SetKey(key, false);
		}
		Frames(1);
	}

	/// <summary>Clicks the tk2dUIItem at the path as the Player's click command does.</summary>
	public static void Click(string path)
	{
		string error = PlayerScene.Click(path, Engine.Frame);
		Assert.True(error == null, error);
	}

	/// <summary>Clicks the component's tk2dUIItem by its path.</summary>
	public static void Click(Component c)
	{
		Click(PlayerScene.PathOf(c.gameObject));
	}

	/// <summary>Whether the object at the path is there and active.</summary>
	public static bool Shown(string path)
	{
		GameObject go = PlayerScene.Find(path.TrimEnd('/'));
		return go != null && go.activeInHierarchy;
	}
}
