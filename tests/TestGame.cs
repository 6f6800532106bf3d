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

	/// <summary>The first scene, run until the main menu is up.</summary>
	public static Backbone Start()
	{
		Engine.Reset();
		PlayerScene.Load();
		FramesUntil(() => UnityEngine.Object.FindObjectOfType<MainMenu>() != null);
		return backbone;
	}

	public static void Click(string path)
	{
		GameObject go = PlayerScene.Find(path);
		Assert.True(go != null, "no object at " + path);
		Assert.True(go.GetComponent<tk2dUIItem>().SimulatePress(), "can't press " + path);
		Engine.Frame();
		Assert.True(go.GetComponent<tk2dUIItem>().SimulateRelease(), "can't release " + path);
	}
}
