using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Lists the custom maps saved by the export dialog, newest first. Picking one hands its settings
/// to OnMapChosen; leaving without a pick calls OnDismiss.
/// </summary>
public class ImportMapDialog : MenuDialog {
	const float DEPTH = -0.01f;
	const float START_Y = -0.1f;

	private tk2dTextMesh _description = null;
	public tk2dTextMesh description {
		get {
			if (_description == null) _description = transform.Find("Description").GetComponent<tk2dTextMesh>();
			return _description;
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

	public Action<GameSettings> OnMapChosen;

	private List<SaveItem> items = new List<SaveItem>();
	private Dictionary<SaveItem, GameSettings> mapByItem = new Dictionary<SaveItem, GameSettings>();
	private float y;

	public void AnimateIn() {
		title.text = SS("&importmap>");
		description.text = string.Empty;
		Appear();

		// After the fade has made the dialog active, since the list is read in a coroutine.
		StopAllCoroutines();
		foreach (SaveItem item in items) {
			Destroy(item.gameObject);
		}
		items.Clear();
		mapByItem.Clear();
		y = START_Y * backbone.heightScale;
		StartCoroutine(MapGenerator.GetMapList(AddMap));
	}

	private void AddMap(GameSettings settings, string date) {
		if (settings == null || settings.title == null) {
			return;
		}
		SaveItem item = backbone.CreateSaveItem();
		item.transform.parent = container;
		item.transform.localPosition = new Vector3(0f, y, DEPTH);
		item.OnPick = Pick;
		item.Setup(settings.title, settings.title, date, scroller.backgroundUIItem);
		items.Add(item);
		mapByItem[item] = settings;
		y -= item.height;
		scroller.ContentLength = -y;
	}

	/// <summary>
	/// The first click shows the map's description; a second click on the same map takes it.
	/// </summary>
	private SaveItem shown;
	private void Pick(SaveItem item) {
		if (animating) {
			return;
		}
		GameSettings settings = mapByItem[item];
		if (shown != item) {
			shown = item;
			description.text = settings.desc != null ? settings.desc : string.Empty;
			return;
		}
		shown = null;
		Dismiss(false);
		OnMapChosen(settings);
	}
}
