using UnityEngine;
using System;

/// <summary>
/// Saves the running game to "autosave" every few minutes of play, as the global save's autosave
/// setting says ("off", or a number of minutes). Owned by the GameGUI, which calls Update every
/// frame; Init restarts the wait, and runs again when the setting changes.
/// </summary>
public class AutosaveManager {
	public const string AUTOSAVE_NAME = "autosave";
	public const int DEFAULT_MINUTES = 10;

	private float interval;
	private float nextSaveTime;

	private Backbone backbone {
		get { return SingletonPrefab<Backbone>.instance; }
	}

	/// <summary>
	/// A missing setting gives the default; "off" or anything that is not a positive number of
	/// minutes turns autosaving off.
	/// </summary>
	public void Init() {
		string setting = backbone.store.globalSave.autosave;
		int minutes;
		if (setting == null) {
			minutes = DEFAULT_MINUTES;
		} else if (!int.TryParse(setting, out minutes)) {
			minutes = 0;
		}
		interval = minutes * 60f;
		nextSaveTime = Time.time + interval;
	}

	/// <summary>
	/// A save that falls due while a dialog or the menu is up waits until it has gone.
	/// </summary>
	public void Update() {
		if (interval <= 0f || Time.time < nextSaveTime) {
			return;
		}
		if (backbone.currentGame == null || backbone.currentGame.isMapEditor || backbone.gameGUI.IsMessageOrDialogFrontAndCenter()
			|| backbone.gameGUI.inGameMenu.state != InGameMenu.State.Hidden) {
			return;
		}
		nextSaveTime = Time.time + interval;
		try {
			backbone.currentGame.SaveToJson(AUTOSAVE_NAME);
			backbone.logger.Log(backbone.SS("&autosaved>"));
		} catch (SaveGameException e) {
			backbone.logger.Log(e.Message);
		}
	}
}
