using UnityEngine;

/// <summary>
/// Saves the custom game settings as a map others can import: the player gives it a title and a
/// description. A title already used asks before replacing that map.
/// </summary>
public class ExportMapDialog : MenuDialog {
	private tk2dUITextInput _mapTitle = null;
	public tk2dUITextInput mapTitle {
		get {
			if (_mapTitle == null) _mapTitle = transform.Find("MapTitle").GetComponent<tk2dUITextInput>();
			return _mapTitle;
		}
	}
	private tk2dUITextInput _mapDescription = null;
	public tk2dUITextInput mapDescription {
		get {
			if (_mapDescription == null) _mapDescription = transform.Find("MapDescription").GetComponent<tk2dUITextInput>();
			return _mapDescription;
		}
	}
	private tk2dUIItem _exportButton = null;
	public tk2dUIItem exportButton {
		get {
			if (_exportButton == null) _exportButton = transform.Find("ExportButton").GetComponent<tk2dUIItem>();
			return _exportButton;
		}
	}

	private GameSettings gameSettings;

	protected override void Start() {
		base.Start();
		exportButton.OnClick += Export;
	}

	protected override void Update() {
		if (Input.GetKeyDown(KeyCode.Escape) && visible && !animating && FindObjectOfType<YesNoDialog>() == null) {
			Dismiss();
		}
	}

	public void AnimateIn(GameSettings gameSettings) {
		this.gameSettings = gameSettings;
		title.text = SS("&exportmap>");
		mapTitle.Text = gameSettings.title != null ? gameSettings.title : string.Empty;
		mapDescription.Text = gameSettings.desc != null ? gameSettings.desc : string.Empty;
		Appear();
	}

	/// <summary>
	/// The title and description are written into the dialog's settings, so the custom game keeps
	/// them after exporting.
	/// </summary>
	private void Export() {
		if (animating) {
			return;
		}
		string mapName = mapTitle.Text.Trim();
		if (MapGenerator.MakeStringFileNameSafe(mapName).Length == 0) {
			backbone.soundBox.PlaySound("invalid_position");
			return;
		}
		gameSettings.title = mapName;
		gameSettings.desc = mapDescription.Text.Trim();
		if (MapGenerator.DoesMapExist(mapName)) {
			YesNoDialog confirm = backbone.CreateYesNoDialog();
			confirm.OnYes = DoExport;
			confirm.AnimateIn(SS("&overwritemaptitle>"), SS("&overwritemap>", new string[] { mapName }), true, true, true, 0f);
		} else {
			DoExport();
		}
	}

	private void DoExport() {
		MapGenerator.Save(gameSettings);
		Dismiss();
	}
}
