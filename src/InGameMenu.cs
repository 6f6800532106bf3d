using UnityEngine;

/// <summary>
/// The pause menu of a running game: resume, save, load, options and back to the title menu. The
/// game is paused while it is open and the speed chosen before comes back when it is dismissed.
/// While the menu or one of its dialogs is open, the game's keys are ignored.
/// </summary>
public class InGameMenu : BigPharmaBase {
	public enum State {
		Hidden,
		FRONT,
		/// <summary>
		/// One of the menu's dialogs is open in front of it.
		/// </summary>
		DIALOG,
		/// <summary>
		/// At rest behind its button during play: the same state as Hidden.
		/// </summary>
		IN = Hidden
	}

	[HideInInspector] public State state = State.Hidden;

	private Fader _panel = null;
	public Fader panel {
		get {
			if (_panel == null) {
				_panel = transform.Find("Menu").GetComponent<Fader>();
			}
			return _panel;
		}
	}

	private tk2dUIItem _menuButton = null;
	public tk2dUIItem menuButton {
		get {
			if (_menuButton == null) {
				_menuButton = transform.Find("MenuButton").GetComponent<tk2dUIItem>();
			}
			return _menuButton;
		}
	}

	private tk2dUIItem Button(string name) {
		return panel.transform.Find(name).GetComponent<tk2dUIItem>();
	}

	private bool pausedByMenu;
	private int speedBeforeMenu;

	private static string[] BUTTONS = { "Resume", "Save", "Load", "Options", "MainMenu" };

	void Start() {
		// Each button's label is the string code of its name, e.g. &ingamemenu.resume>.
		foreach (string button in BUTTONS) {
			Button(button).transform.Find("Text").GetComponent<tk2dTextMesh>().text = SS("&ingamemenu." + button.ToLower() + ">");
		}
		panel.gameObject.SetActive(false);
		menuButton.OnClick += delegate {
			if (state == State.IN) {
				MenuStart();
			}
		};
		Button("Resume").OnClick += delegate {
			Dismiss(false);
		};
		Button("Save").OnClick += OpenSaveDialog;
		Button("Load").OnClick += OpenLoadDialog;
		Button("Options").OnClick += OpenOptionsDialog;
		Button("MainMenu").OnClick += AskReturnToMainMenu;
	}

	/// <summary>
	/// Brings the menu to the front and pauses the game.
	/// </summary>
	public void MenuStart() {
		if (!pausedByMenu) {
			pausedByMenu = true;
			speedBeforeMenu = backbone.gameGUI.speedControls.toggleGroup.SelectedIndex;
			backbone.gameGUI.speedControls.toggleGroup.SelectedIndex = 0;
		}
		backbone.HoverOutTooltips();
		state = State.FRONT;
		panel.FadeIn(0.2f);
		backbone.soundBox.PlaySound("menu_dialog_appear");
	}

	/// <summary>
	/// keepPaused leaves the game paused, for when a dialog of the menu takes over.
	/// </summary>
	public void Dismiss(bool keepPaused) {
		panel.FadeOut(0.2f);
		backbone.soundBox.PlaySound("menu_dialog_dismiss");
		if (keepPaused) {
			state = State.DIALOG;
			return;
		}
		state = State.Hidden;
		if (pausedByMenu) {
			pausedByMenu = false;
			// No speed button picked yet means the game ran at normal speed.
			backbone.gameGUI.speedControls.toggleGroup.SelectedIndex = speedBeforeMenu >= 0 ? speedBeforeMenu : 1;
		}
	}

	private void OpenSaveDialog() {
		Dismiss(true);
		SaveDialog dialog = backbone.CreateSaveDialog();
		dialog.transform.parent = backbone.gameGUI.transform;
		dialog.OnDismiss = delegate {
			Destroy(dialog.gameObject);
			MenuStart();
		};
		dialog.AnimateIn();
	}

	private void OpenLoadDialog() {
		Dismiss(true);
		LoadDialog dialog = backbone.CreateLoadDialog();
		dialog.transform.parent = backbone.gameGUI.transform;
		dialog.OnDismiss = delegate {
			Destroy(dialog.gameObject);
			MenuStart();
		};
		dialog.AnimateIn();
	}

	private void OpenOptionsDialog() {
		Dismiss(true);
		OptionsDialog dialog = backbone.CreateOptionsDialog();
		dialog.transform.parent = backbone.gameGUI.transform;
		dialog.inGame = true;
		dialog.OnDismiss = delegate {
			Destroy(dialog.gameObject);
			MenuStart();
		};
		dialog.AnimateIn();
	}

	/// <summary>
	/// Unsaved progress is lost, so this asks first. After a no the menu comes back once the
	/// question has faded, as it does after its other dialogs, so the Escape that answered no does
	/// not also close the menu when the key comes up.
	/// </summary>
	private void AskReturnToMainMenu() {
		Dismiss(true);
		YesNoDialog confirm = backbone.CreateYesNoDialog();
		confirm.OnYes = delegate {
			backbone.ReturnToMainMenu();
		};
		confirm.OnNo = delegate {
			StartCoroutine(TWMath.DoWithDelay(0.2f, MenuStart));
		};
		confirm.AnimateIn(SS("&quittomenutitle>"), SS("&quittomenu>"), true, true, true, 0f);
	}
}
