using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Picks the mod to play with from the folders in the user's Mods folder, or none. A different
/// choice is written to the global save and the game restarts to load it.
/// </summary>
public class ModsDialog : BigPharmaBase {
	static Tweendle _MOVE_IN;
	static Tweendle MOVE_IN {
		get {
			if (_MOVE_IN == null) _MOVE_IN = new Tweendle(new GoTweenConfig().localPosition(Vector3.zero).setEaseType(GoEaseType.QuadInOut).setIsFrom());
			return _MOVE_IN;
		}
	}
	static Tweendle _SCALE_IN;
	static Tweendle SCALE_IN {
		get {
			if (_SCALE_IN == null) _SCALE_IN = new Tweendle(new GoTweenConfig().scale(Vector3.zero).setEaseType(GoEaseType.QuadInOut).setIsFrom());
			return _SCALE_IN;
		}
	}
	static Tweendle _MOVE_OUT;
	static Tweendle MOVE_OUT {
		get {
			if (_MOVE_OUT == null) _MOVE_OUT = new Tweendle(new GoTweenConfig().localPosition(Vector3.zero).setEaseType(GoEaseType.QuadInOut));
			return _MOVE_OUT;
		}
	}
	static Tweendle _SCALE_OUT;
	static Tweendle SCALE_OUT {
		get {
			if (_SCALE_OUT == null) _SCALE_OUT = new Tweendle(new GoTweenConfig().scale(Vector3.zero).setEaseType(GoEaseType.QuadInOut));
			return _SCALE_OUT;
		}
	}

	private tk2dSlicedSprite _background = null;
	public tk2dSlicedSprite background {
		get {
			if (_background == null) _background = transform.Find("Background").GetComponent<tk2dSlicedSprite>();
			return _background;
		}
	}
	private tk2dUIItem _dismissButton = null;
	public tk2dUIItem dismissButton {
		get {
			if (_dismissButton == null) _dismissButton = transform.Find("Exit").GetComponent<tk2dUIItem>();
			return _dismissButton;
		}
	}
	private tk2dTextMesh _title = null;
	public tk2dTextMesh title {
		get {
			if (_title == null) _title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			return _title;
		}
	}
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
	private Fader _fader = null;
	public Fader fader {
		get {
			if (_fader == null) _fader = GetComponent<Fader>();
			return _fader;
		}
	}

	public Action OnDismiss;

	private bool visible;
	private bool animating;
	private string chosenPath;

	public static string MODS_PATH {
		get {
			return Backbone.USER_DATA_PATH + "Mods/";
		}
	}

	void Start() {
		dismissButton.OnClick += delegate {
			Dismiss();
		};
		applyButton.OnClick += Apply;
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape) && visible && !animating) {
			Dismiss();
		}
	}

	public void AnimateIn() {
		transform.localScale = Vector3.one;
		visible = true;
		animating = true;
		title.text = SS("&mods>");
		info.text = SS("&modsinfo>", new string[] { MODS_PATH });
		FillList();

		transform.localPosition = new Vector3(-background.dimensions.x / 200f, background.dimensions.y / 200f, 0f);
		fader.FadeIn(.2f, delegate {
			animating = false;
		});
		MOVE_IN.PlayTween(transform, .2f);
		SCALE_IN.PlayTween(transform, .2f);
		backbone.soundBox.PlaySound("menu_dialog_appear");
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

	public void Dismiss(bool doOnDismiss = true) {
		dropDownList.Dismiss();
		visible = false;
		animating = true;
		MOVE_OUT.PlayTween(transform, .2f);
		SCALE_OUT.PlayTween(transform, .2f);
		fader.FadeOut(.2f, delegate {
			animating = false;
			if (doOnDismiss) {
				OnDismiss();
			}
		});
		backbone.soundBox.PlaySound("menu_dialog_dismiss");
	}
}
