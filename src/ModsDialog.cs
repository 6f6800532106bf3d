using UnityEngine;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Picks the mod to play with from the folders in the user's Mods folder, or none. A different
/// choice is written to the global save and the game restarts to load it.
/// </summary>
public class ModsDialog : MenuDialog {
	private tk2dTextMesh _info = null;
	public tk2dTextMesh info {
		get {
			if (_info == null) _info = transform.Find("Info").GetComponent<tk2dTextMesh>();
			return _info;
		}
	}
	private tk2dUIItem _applyButton = null;
	public tk2dUIItem applyButton {
		get {
			if (_applyButton == null) _applyButton = transform.Find("ApplyChanges").GetComponent<tk2dUIItem>();
			return _applyButton;
		}
	}
	DropDownList _dropDownList;
	public DropDownList dropDownList {
		get {
			if (_dropDownList == null) {
				_dropDownList = backbone.CreateDropDownList();
				_dropDownList.gameObject.SwapForPlaceholder(transform.Find("DropDownPlaceholder").gameObject);
			}
			return _dropDownList;
		}
	}

	private string chosenPath;

	public static string MODS_PATH {
		get {
			return Backbone.USER_DATA_PATH + "Mods/";
		}
	}

	protected override void Start() {
		base.Start();
		applyButton.OnClick += Apply;
	}

	public void AnimateIn() {
		title.text = SS("&mods>");
		info.text = SS("&modsinfo>", new string[] { MODS_PATH });
		FillList();
		Appear();
	}

	/// <summary>
	/// Only folders that load as a mod are offered. Paths end with a slash, as the store joins file
	/// names straight onto them.
	/// </summary>
	private void FillList() {
		dropDownList.Clear();
		chosenPath = backbone.store.globalSave.modPath;

		dropDownList.AddItem(SS("&nomod>"), delegate() {
			chosenPath = null;
		});
		dropDownList.selectedText.text = SS("&nomod>");
		dropDownList.toggleGroup.SelectedIndex = 0;

		Directory.CreateDirectory(MODS_PATH);
		int index = 1;
		foreach (DirectoryInfo dir in new DirectoryInfo(MODS_PATH).GetDirectories()) {
			string path = dir.FullName.Replace('\\', '/') + "/";
			ModInfo mod = ModInfo.LoadModAtPath(path);
			if (mod == null) {
				continue;
			}
			string shown = mod.modName != null ? mod.modName : dir.Name;
			dropDownList.AddItem(shown, delegate() {
				chosenPath = path;
			});
			if (path == backbone.store.globalSave.modPath) {
				dropDownList.selectedText.text = shown;
				dropDownList.toggleGroup.SelectedIndex = index;
			}
			index++;
		}
		dropDownList.SetVisibleItems(Mathf.Min(index, 8));
		dropDownList.Dismiss();
	}

	private void Apply() {
		if (chosenPath == backbone.store.globalSave.modPath) {
			Dismiss();
			return;
		}
		backbone.store.globalSave.SetMod(chosenPath);
		Dismiss(false);
		backbone.RestartGame();
	}

	public override void Dismiss(bool doOnDismiss = true) {
		dropDownList.Dismiss();
		base.Dismiss(doOnDismiss);
	}
}
