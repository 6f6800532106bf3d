using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lists the saves in the user's Saves folder, newest first, and loads the one picked. A save made
/// with a different mod asks before loading. Saves can be deleted from the list after a yes.
/// </summary>
public class LoadDialog : MenuDialog {
	const float DEPTH = -0.01f;
	const float START_Y = -0.1f;

	private tk2dTextMesh _emptyText = null;
	public tk2dTextMesh emptyText {
		get {
			if (_emptyText == null) _emptyText = transform.Find("EmptyText").GetComponent<tk2dTextMesh>();
			return _emptyText;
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
	private Dictionary<SaveItem, SaveGame> saveByItem = new Dictionary<SaveItem, SaveGame>();
	private bool loading;

	protected override void Update() {
		if (Input.GetKeyDown(KeyCode.Escape) && visible && !animating && FindObjectOfType<YesNoDialog>() == null) {
			Dismiss();
		}
	}

	public void AnimateIn() {
		loading = false;
		title.text = SS("&loadgame>");
		Appear();

		// After the fade has made the dialog active, since the list is read in a coroutine.
		ListSaves();
	}

	private void ListSaves() {
		StopAllCoroutines();
		foreach (SaveItem item in items) {
			Destroy(item.gameObject);
		}
		items.Clear();
		saveByItem.Clear();
		emptyText.text = SS("&nosaves>");
		UpdatePositions();
		StartCoroutine(SaveGame.GetSaveList(AddSave));
	}

	private void AddSave(SaveGame save) {
		if (save == null || save.filename == null) {
			return;
		}
		SaveItem item = backbone.CreateSaveItem();
		item.transform.parent = container;
		string shown = save.mod != null ? save.filename + " (" + save.mod + ")" : save.filename;
		item.OnPick = Pick;
		item.OnDelete = Delete;
		item.Setup(save.filename, shown, save.date, scroller.backgroundUIItem);
		items.Add(item);
		saveByItem[item] = save;
		UpdatePositions();
	}

	private void UpdatePositions() {
		float y = START_Y * backbone.heightScale;
		foreach (SaveItem item in items) {
			item.transform.localPosition = new Vector3(0f, y, DEPTH);
			y -= item.height;
		}
		scroller.ContentLength = -y;
		emptyText.gameObject.SetActive(items.Count == 0);
	}

	private void Pick(SaveItem item) {
		if (animating || loading) {
			return;
		}
		SaveGame save = saveByItem[item];
		string currentMod = backbone.store.modInfo != null ? backbone.store.modInfo.modName : null;
		if (save.mod != currentMod) {
			YesNoDialog confirm = backbone.CreateYesNoDialog();
			confirm.OnYes = delegate {
				Load(save);
			};
			confirm.AnimateIn(SS("&modmismatchtitle>"), SS("&modmismatch>"), true, true, true, 0f);
		} else {
			Load(save);
		}
	}

	/// <summary>
	/// Backbone tears down the menu or the running game behind the transition screen and builds
	/// the loaded one.
	/// </summary>
	private void Load(SaveGame save) {
		loading = true;
		Dismiss(false);
		backbone.StartNewGame(save, false);
	}

	private void Delete(SaveItem item) {
		YesNoDialog confirm = backbone.CreateYesNoDialog();
		confirm.OnYes = delegate {
			SaveGame.DeleteSave(item.itemName);
			items.Remove(item);
			saveByItem.Remove(item);
			Destroy(item.gameObject);
			UpdatePositions();
		};
		confirm.AnimateIn(SS("&deletesavetitle>"), SS("&deletesave>", new string[] { item.itemName }), true, true, true, 0f);
	}
}
