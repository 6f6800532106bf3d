using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The options dialog's rows and what they act on, the mouse's pan button and wheel on the floor,
/// and the screenshot key, as a player uses them.
/// </summary>
public class OptionsTests
{
	const string OPTIONS = "MainMenu(Clone)/OptionsDialog(Clone)/";

	static Backbone backbone {
		get { return TestGame.backbone; }
	}

	[Fact]
	public void OptionsRowsChosenAreKeptAfterARestartAndTakeEffect()
	{
		OpenOptions();
		Assert.Equal(new[] { "English" }, Items(OPTIONS + "Gameplay/Language"));
		Pick(OPTIONS + "Gameplay/CurrencySeparator", "Full stop (1.000)");
		Pick(OPTIONS + "Gameplay/Autosave", "Every 5 minutes");
		TestGame.Click(OPTIONS + "Tabs/Controls");
		TestGame.Frames(30);
		Slider slider = PlayerScene.Find(OPTIONS + "Controls/Container/EdgeScrollSensitivity").GetComponent<Slider>();
		Input.mousePosition = backbone.guiCamera.camera.WorldToScreenPoint(slider.bar.transform.position + new Vector3(slider.bar.dimensions.x / 100f, 0f, 0f));
		TestGame.Click(PlayerScene.PathOf(slider.bar.gameObject));
		// Apply also writes the volumes to the data folder's settings file, kept as it was.
		string ini = Backbone.GAME_DATA_PATH + "Settings/config.ini";
		string settings = File.ReadAllText(ini);
		try {
			TestGame.Click(OPTIONS + "ApplyChanges");
			TestGame.Frames(60);
			OpenOptions();
			Assert.Equal("Full stop (1.000)", Selected(OPTIONS + "Gameplay/CurrencySeparator"));
			Assert.Equal("Every 5 minutes", Selected(OPTIONS + "Gameplay/Autosave"));
			Assert.Equal(1.0, backbone.store.globalSave.edgeScrollSensitivity, 3);
			Assert.Equal("$100.000", backbone.SS("&$>100000"));
			Assert.Equal("$1.500 or $25.000", backbone.SS("&$>1500 or &$>25000"));
		} finally {
			backbone.store.globalSave.SetGenericSetting("currencySeparator", (string)null);
			backbone.store.globalSave.SetGenericSetting("autosave", (string)null);
			backbone.store.globalSave.SetGenericSetting("edgeScrollSensitivity", 0.3);
			File.WriteAllText(ini, settings);
		}
	}

	/// <summary>
	/// Two keys down in the same frame: the listening row takes the first, and nothing fails.
	/// </summary>
	[Fact]
	public void TwoKeysPressedTogetherBindTheFirstToTheListeningRow()
	{
		OpenOptions();
		TestGame.Click(OPTIONS + "Tabs/Controls");
		TestGame.Frames(30);
		string row = OPTIONS + "Controls/Container/KeyBindings/RebindableButton(Clone)#4/";
		TestGame.Click(row + "Key1");
		StringWriter output = new StringWriter();
		TextWriter stdout = System.Console.Out;
		System.Console.SetOut(output);
		try {
			TestGame.Keys(KeyCode.J, KeyCode.K);
		} finally {
			System.Console.SetOut(stdout);
		}
		Assert.DoesNotContain("Exception", output.ToString());
		Assert.Equal("J", PlayerScene.Find(row + "Key1/Text").GetComponent<tk2dTextMesh>().text);
	}

	[Fact]
	public void ADragWithThePanButtonHeldPansTheCamera()
	{
		TestGame.NewGame("freebuild");
		// Over the floor's middle, away from the edges the camera is pinned to.
		backbone.mainCamera.SetPosition(new Vector3(0f, 0f, -2f));
		Transform camera = backbone.mainCamera.transform;
		Vector3 start = camera.position;
		Drag(0);
		Assert.Equal(start, camera.position);

		// Dragged 200 px left, the camera goes right: 2 units at zoom 1 over the pan sensitivity 1.5.
		Drag(backbone.control.panButton);
		Vector3 moved = Quaternion.Inverse(camera.rotation) * (camera.position - start);
		Assert.Equal(2f / 1.5f / backbone.mainCamera.zoomFactor, moved.x, 3);
		Assert.Equal(0f, moved.y, 3);
	}

	[Fact]
	public void TheWheelTurnsTheMachineInHandWithTheOptionOnAndElseZooms()
	{
		TestGame.NewGame("freebuild");
		MainCamera mainCamera = backbone.mainCamera;
		float zoom = mainCamera.zoomFactor;
		Wheel(1);
		Assert.Equal(zoom + 0.08f, mainCamera.zoomFactor, 3);

		// A notch turns the evaporator in hand a quarter clockwise, and the zoom stays.
		TestGame.Click(PlayerScene.PathOf(backbone.toolPicker.buildMenuButton.gameObject));
		TestGame.Click("GameGui/ProductionGUI/ToolPicker/PopoutSidebar/Scroller/Container/evaporator");
		Wheel(1);
		Assert.Equal(zoom + 0.08f, mainCamera.zoomFactor, 3);
		TestGame.ClickFloor(-3f, -2.5f);
		Assert.Equal(270, backbone.machines.Single().angle);

		backbone.control.SetRotateWithMouseWheel(false);
		try {
			Wheel(-1);
			Assert.Equal(zoom, mainCamera.zoomFactor, 3);
		} finally {
			backbone.control.SetRotateWithMouseWheel(true);
		}
	}

	[Fact]
	public void F12InPlayWritesTheScreenAsAPngUnderScreenshotsAndLogsIt()
	{
		TestGame.NewGame("freebuild");
		string folder = Backbone.USER_DATA_PATH + "Screenshots";
		Input.SetKey(KeyCode.F12, true);
		TestGame.Frames(1);
		Input.SetKey(KeyCode.F12, false);
		TestGame.Frames(2);

		string shot = Directory.GetFiles(folder, "*.png").Single();
		byte[] png = File.ReadAllBytes(shot);
		try {
			Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4).ToArray());
			// The header's width and height, big-endian from byte 16.
			Assert.Equal(Screen.width, (png[18] << 8) | png[19]);
			Assert.Equal(Screen.height, (png[22] << 8) | png[23]);
			Assert.Contains("Took screenshot to: " + shot, backbone.logger.log.text);
		} finally {
			File.Delete(shot);
		}
	}

	static void OpenOptions()
	{
		TestGame.Start();
		TestGame.Click("MainMenu(Clone)/Menus/Main/Options");
		TestGame.Frames(30);
	}

	static string[] Items(string row)
	{
		return PlayerScene.Find(row + "/DropDownList(Clone)").GetComponent<DropDownList>().items.Select(i => i.name).ToArray();
	}

	static string Selected(string row)
	{
		return PlayerScene.Find(row + "/DropDownList(Clone)/Selected/Text").GetComponent<tk2dTextMesh>().text;
	}

	/// <summary>Opens the row's list and clicks the item.</summary>
	static void Pick(string row, string item)
	{
		TestGame.Click(row + "/DropDownList(Clone)/Selected");
		TestGame.Frames(2);
		TestGame.Click(row + "/DropDownList(Clone)/Scroller/Container/" + item);
	}

	/// <summary>From the screen's centre 200 px left with the mouse button held.</summary>
	static void Drag(int button)
	{
		Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0f);
		TestGame.Frames(1);
		Input.SetMouseButton(button, true);
		TestGame.Frames(1);
		Input.mousePosition -= new Vector3(200f, 0f, 0f);
		TestGame.Frames(2);
		Input.SetMouseButton(button, false);
		TestGame.Frames(1);
	}

	static void Wheel(int notches)
	{
		Input.SetScrollWheel(0.1f * notches);
		TestGame.Frames(1);
	}
}
