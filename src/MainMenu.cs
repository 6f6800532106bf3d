using UnityEngine;

/// <summary>
/// The title menu. Its main page holds the buttons; each opens its dialog, created through
/// Backbone on first use and parented here, and the page comes back when the dialog is dismissed.
/// The import and export map dialogs are reached from the custom game dialog and return to it.
/// </summary>
public class MainMenu : BigPharmaBase {
	private MenuNavigator _navigator = null;
	public MenuNavigator navigator {
		get {
			if (_navigator == null) {
				_navigator = transform.Find("Menus").GetComponent<MenuNavigator>();
			}
			return _navigator;
		}
	}

	private MenuAppear _mainPage = null;
	public MenuAppear mainPage {
		get {
			if (_mainPage == null) {
				_mainPage = transform.Find("Menus/Main").GetComponent<MenuAppear>();
			}
			return _mainPage;
		}
	}

	private Transform _logo = null;
	public Transform logo {
		get {
			if (_logo == null) {
				_logo = transform.Find("Logo");
			}
			return _logo;
		}
	}

	private tk2dTextMesh _versionText = null;
	public tk2dTextMesh versionText {
		get {
			if (_versionText == null) {
				_versionText = transform.Find("Version").GetComponent<tk2dTextMesh>();
			}
			return _versionText;
		}
	}

	private NewGameDialog _newGameDialog = null;
	public NewGameDialog newGameDialog {
		get {
			// Destroyed from outside when the currency changes, and then built again here.
			if (_newGameDialog == null) {
				_newGameDialog = backbone.CreateNewGameDialog();
				AddDialog(_newGameDialog.transform);
				_newGameDialog.OnDismiss = ShowMainPage;
			}
			return _newGameDialog;
		}
	}

	private CustomGameDialog _customGameDialog = null;
	public CustomGameDialog customGameDialog {
		get {
			if (_customGameDialog == null) {
				_customGameDialog = backbone.CreateCustomGameDialog();
				AddDialog(_customGameDialog.transform);
				_customGameDialog.Init();
				_customGameDialog.NewGame();
				_customGameDialog.OnDismiss = ShowMainPage;
			}
			return _customGameDialog;
		}
	}

	private LoadDialog _loadDialog = null;
	public LoadDialog loadDialog {
		get {
			if (_loadDialog == null) {
				_loadDialog = backbone.CreateLoadDialog();
				AddDialog(_loadDialog.transform);
				_loadDialog.OnDismiss = ShowMainPage;
			}
			return _loadDialog;
		}
	}

	private OptionsDialog _optionsDialog = null;
	public OptionsDialog optionsDialog {
		get {
			if (_optionsDialog == null) {
				_optionsDialog = backbone.CreateOptionsDialog();
				AddDialog(_optionsDialog.transform);
				_optionsDialog.inGame = false;
				_optionsDialog.OnDismiss = ShowMainPage;
			}
			return _optionsDialog;
		}
	}

	private ModsDialog _modsDialog = null;
	public ModsDialog modsDialog {
		get {
			if (_modsDialog == null) {
				_modsDialog = backbone.CreateModsDialog();
				AddDialog(_modsDialog.transform);
				_modsDialog.OnDismiss = ShowMainPage;
			}
			return _modsDialog;
		}
	}

	private ImportMapDialog _importMapDialog = null;
	public ImportMapDialog importMapDialog {
		get {
			if (_importMapDialog == null) {
				_importMapDialog = backbone.CreateImportMapDialog();
				AddDialog(_importMapDialog.transform);
				_importMapDialog.OnDismiss = delegate {
					ShowCustomGameDialog(null);
				};
				_importMapDialog.OnMapChosen = ShowCustomGameDialog;
			}
			return _importMapDialog;
		}
	}

	private ExportMapDialog _exportMapDialog = null;
	public ExportMapDialog exportMapDialog {
		get {
			if (_exportMapDialog == null) {
				_exportMapDialog = backbone.CreateExportMapDialog();
				AddDialog(_exportMapDialog.transform);
				_exportMapDialog.OnDismiss = delegate {
					ShowCustomGameDialog(null);
				};
			}
			return _exportMapDialog;
		}
	}

	private tk2dUIItem Button(string name) {
		return mainPage.transform.Find(name).GetComponent<tk2dUIItem>();
	}

	private static string[] BUTTONS = { "NewGame", "CustomGame", "Load", "Options", "Mods", "Quit" };

	void Start() {
		// Each button's label is the string code of its name, e.g. &menu.newgame>.
		foreach (string button in BUTTONS) {
			Button(button).transform.Find("Text").GetComponent<tk2dTextMesh>().text = SS("&menu." + button.ToLower() + ">");
		}
		Button("NewGame").OnClick += delegate {
			GotoNewGameMenu(false);
		};
		Button("CustomGame").OnClick += delegate {
			navigator.HideAll();
			customGameDialog.NewGame();
			customGameDialog.AnimateIn();
		};
		Button("Load").OnClick += delegate {
			navigator.HideAll();
			loadDialog.AnimateIn();
		};
		Button("Options").OnClick += delegate {
			navigator.HideAll();
			optionsDialog.AnimateIn();
		};
		Button("Mods").OnClick += delegate {
			navigator.HideAll();
			modsDialog.AnimateIn();
		};
		Button("Quit").OnClick += delegate {
			backbone.soundBox.PlaySound("menu_button");
			Application.Quit();
		};
	}

	private void AddDialog(Transform dialog) {
		dialog.parent = transform;
		dialog.localPosition = Vector3.zero;
		dialog.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the main page. fromGame is true when the menu was rebuilt after a game, where the
	/// logo is already in place and does not grow in again.
	/// </summary>
	public void MenuIn(bool fromGame) {
		gameObject.SetActive(true);
		versionText.text = backbone.versionNumber != null ? backbone.versionNumber : string.Empty;
		if (!fromGame) {
			Go.from(logo, 0.5f, new GoTweenConfig().scale(Vector3.zero).setEaseType(GoEaseType.QuadOut));
		}
		ShowMainPage();
	}

	/// <summary>
	/// instant is true when the screen is still covered by the transition screen, so the dialog
	/// is put in place without its entrance.
	/// </summary>
	public void GotoNewGameMenu(bool instant) {
		navigator.HideAll();
		newGameDialog.AnimateIn(instant);
	}

	public void ShowMainPage() {
		navigator.SwitchToMenu(mainPage);
	}

	/// <summary>
	/// Back from importing or exporting. An imported map replaces the dialog's settings.
	/// </summary>
	public void ShowCustomGameDialog(GameSettings imported) {
		if (imported != null) {
			customGameDialog.SetMapSettings(imported);
		}
		customGameDialog.AnimateIn();
	}
}
