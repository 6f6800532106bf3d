using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Lists the custom maps saved by the export dialog, newest first. Picking one hands its settings
/// to OnMapChosen; leaving without a pick calls OnDismiss.
/// </summary>
public class ImportMapDialog : BigPharmaBase {
	const float DEPTH = -0.01f;
	const float START_Y = -0.1f;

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
	private Fader _fader = null;
	public Fader fader {
		get {
			if (_fader == null) _fader = GetComponent<Fader>();
			return _fader;
		}
	}

	public Action OnDismiss;
	public Action<GameSettings> OnMapChosen;

	private List<SaveItem> items = new List<SaveItem>();
	private Dictionary<SaveItem, GameSettings> mapByItem = new Dictionary<SaveItem, GameSettings>();
	private float y;
	private bool visible;
	private bool animating;

	void Start() {
		dismissButton.OnClick += delegate {
			Dismiss();
		};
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
		title.text = SS("&importmap>");
		description.text = string.Empty;

		transform.localPosition = new Vector3(-background.dimensions.x / 200f, background.dimensions.y / 200f, 0f);
		fader.FadeIn(.2f, delegate {
			animating = false;
		});
		MOVE_IN.PlayTween(transform, .2f);
		SCALE_IN.PlayTween(transform, .2f);
		backbone.soundBox.PlaySound("menu_dialog_appear");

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

	public void Dismiss(bool doOnDismiss = true) {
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
