using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// What CHEATS under [DEBUG] opens: the cheat keys and the map editor. Each test sets it in the data
/// folder's Settings/config.ini and puts the file back, with whatever else it wrote there.
/// </summary>
public class CheatTests
{
	static Backbone backbone {
		get { return TestGame.backbone; }
	}

	static void WithCheats(string cheats, Action job)
	{
		string ini = Backbone.GAME_DATA_PATH + "Settings/config.ini";
		string settings = File.ReadAllText(ini);
		try {
			File.WriteAllText(ini, Regex.Replace(settings, "(?m)^CHEATS=.*$", "CHEATS=" + cheats));
			job();
		} finally {
			File.WriteAllText(ini, settings);
		}
	}

	[Fact]
	public void F4InPlayAddsMoneyOnlyWithCheatsOn()
	{
		foreach (string cheats in new[] { "0", "1" }) {
			WithCheats(cheats, () => {
				GameState game = TestGame.NewGame("freebuild");
				int money = game.money;
				TestGame.Keys(KeyCode.F4);
				Assert.Equal(cheats == "1" ? money + 5000 : money, game.money);
			});
		}
	}

	[Fact]
	public void TheMapEditorSavesJustThePlotTilesPaintedOnItsFloor()
	{
		string save = Backbone.USER_DATA_PATH + "Saves/editor.sav";
		WithCheats("1", () => {
			try {
				Directory.CreateDirectory(Path.GetDirectoryName(save));
				File.WriteAllText(save, "{\"editor\": true}");
				TestGame.Start();
				TestGame.Keys(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.E);
				TestGame.FramesUntil(() => backbone.mapEditor != null && !backbone.transitionScreen.gameObject.activeSelf);
				TestGame.Keys(KeyCode.Alpha3);
				TestGame.ClickFloor(0, 0);

				// The pointer rests on another tile while the name is typed and Save clicked.
				TestGame.Hover(3, 3);
				MapEditor editor = backbone.mapEditor;
				editor.nameInput.Text = "testbuilding";
				TestGame.Click(PlayerScene.PathOf(editor.saveButton.gameObject));
				Plot plot = Building.Load("testbuilding", false).plots[3];
				Assert.Equal(new[] { (0, 0) }, plot.tiles.Select(t => (t.m, t.n)));
			} finally {
				File.Delete(save);
				File.Delete(Backbone.GAME_DATA_PATH + "Buildings/testbuilding.data");
			}
		});
	}
}
