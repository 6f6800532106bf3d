using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Saves the running game under a typed name. The existing saves are listed below the name; picking
/// one copies its name, and saving over an existing name asks first. A screenshot of the game is
/// taken to a temporary file as the dialog opens, so the save's thumbnail does not show the dialog.
/// </summary>
public class SaveDialog : MenuDialog {
	const float DEPTH = -0.01f;
	const float START_Y = -0.1f;

	private tk2dUITextInput _nameInput = null;
	public tk2dUITextInput nameInput {
		get {
			if (_nameInput == null) _nameInput = transform.Find("NameInput").GetComponent<tk2dUITextInput>();
			return _nameInput;
		}
	}
	private tk2dUIItem _saveButton = null;
	public tk2dUIItem saveButton {
		get {
			if (_saveButton == null) _saveButton = transform.Find("SaveButton").GetComponent<tk2dUIItem>();
			return _saveButton;
		}
	}
	private tk2dUIScrollableArea _scroller = null;
	public tk2dUIScrollableArea scroller {
		get {
			if (_scroller == null) _scroller = transform.Find("List").GetComponent<tk2dUIScrollableArea>();
			return _scroller;
		}
	}
	private Transform _container = null;
	public Transform container {
		get {
			if (_container == null) _container = scroller.transform.Find("Container");
			return _container;
		}
	}

	private List<SaveItem> items = new List<SaveItem>();
	private float y;

	/// <summary>
	/// Next to the saves, but never listed, since only .sav files are.
	/// </summary>
	public static string GetTempTexturePath() {
		return SaveGame.GetSavePath() + "/temp_thumbnail.png";
	}

	protected override void Start() {
		base.Start();
		saveButton.OnClick += Save;
	}

	protected override void Update() {
		if (!visible || animating || FindObjectOfType<YesNoDialog>() != null) {
			return;
		}
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Dismiss();
		} else if (Input.GetKeyDown(KeyCode.Return)) {
			Save();
		}
	}

	public void AnimateIn() {
		TakeTempScreenshot();

		title.text = SS("&savegame>");
		nameInput.Text = backbone.currentGame.playerData.displayName;
		Appear();

		// After the fade has made the dialog active, since the list is read in a coroutine.
		ListSaves();
	}

	/// <summary>
	/// The camera that draws the current tab writes the file on its next render.
	/// </summary>
	private void TakeTempScreenshot() {
		string path = GetTempTexturePath();
		if (System.IO.File.Exists(path)) {
			System.IO.File.Delete(path);
		}
		if (backbone.gameGUI.currentTab == GameGUI.Tab.PRODUCTION_TAB) {
			backbone.mainCamera.drawInOrderCamera.captureSaveScreen = path;
		} else {
			backbone.guiCamera.GetComponent<TakeScreenshotCamera>().captureSaveScreen = path;
		}
	}

	private void ListSaves() {
		StopAllCoroutines();
		foreach (SaveItem item in items) {
			Destroy(item.gameObject);
		}
		items.Clear();
		y = START_Y * backbone.heightScale;
		StartCoroutine(SaveGame.GetSaveList(AddSave));
	}

	private void AddSave(SaveGame save) {
		if (save == null || save.filename == null) {
			return;
		}
		SaveItem item = backbone.CreateSaveItem();
		item.transform.parent = container;
		item.transform.localPosition = new Vector3(0f, y, DEPTH);
		item.Setup(save.filename, save.filename, save.date, scroller.backgroundUIItem);
		item.OnPick = delegate(SaveItem picked) {
			nameInput.Text = picked.itemName;
		};
		items.Add(item);
		y -= item.height;
		scroller.ContentLength = -y;
	}

	/// <summary>
	/// The name is made safe for a file name first. An existing save of that name is only
	/// replaced after a yes.
	/// </summary>
	private void Save() {
		if (animating) {
			return;
		}
		string name = MapGenerator.MakeStringFileNameSafe(nameInput.Text.Trim());
		if (name.Length == 0) {
			backbone.soundBox.PlaySound("invalid_position");
			return;
		}
		if (SaveGame.DoesSaveExist(name)) {
			YesNoDialog confirm = backbone.CreateYesNoDialog();
			confirm.OnYes = delegate {
				DoSave(name);
			};
			confirm.AnimateIn(SS("&overwritesavetitle>"), SS("&overwritesave>", new string[] { name }), true, true, true, 0f);
		} else {
			DoSave(name);
		}
	}

	private void DoSave(string name) {
		try {
			backbone.currentGame.SaveToJson(name);
			backbone.logger.Log(SS("&gamesaved>", new string[] { name }));
		} catch (SaveGameException e) {
			backbone.logger.Log(e.Message);
		}
		Dismiss();
	}
}
