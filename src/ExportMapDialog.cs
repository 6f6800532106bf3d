using UnityEngine;
using System;

/// <summary>
/// Saves the custom game settings as a map others can import: the player gives it a title and a
/// description. A title already used asks before replacing that map.
/// </summary>
public class ExportMapDialog : BigPharmaBase {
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
	private Fader _fader = null;
	public Fader fader {
		get {
			if (_fader == null) _fader = GetComponent<Fader>();
			return _fader;
		}
	}

	public Action OnDismiss;

	private GameSettings gameSettings;
	private bool visible;
	private bool animating;

	void Start() {
		dismissButton.OnClick += delegate {
			Dismiss();
		};
		exportButton.OnClick += Export;
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape) && visible && !animating && FindObjectOfType<YesNoDialog>() == null) {
			Dismiss();
		}
	}

	public void AnimateIn(GameSettings gameSettings) {
		this.gameSettings = gameSettings;
		transform.localScale = Vector3.one;
		visible = true;
		animating = true;
		title.text = SS("&exportmap>");
		mapTitle.Text = gameSettings.title != null ? gameSettings.title : string.Empty;
		mapDescription.Text = gameSettings.desc != null ? gameSettings.desc : string.Empty;

		transform.localPosition = new Vector3(-background.dimensions.x / 200f, background.dimensions.y / 200f, 0f);
		fader.FadeIn(.2f, delegate {
			animating = false;
		});
		MOVE_IN.PlayTween(transform, .2f);
		SCALE_IN.PlayTween(transform, .2f);
		backbone.soundBox.PlaySound("menu_dialog_appear");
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

	public void Dismiss() {
		visible = false;
		animating = true;
		MOVE_OUT.PlayTween(transform, .2f);
		SCALE_OUT.PlayTween(transform, .2f);
		fader.FadeOut(.2f, delegate {
			animating = false;
			OnDismiss();
		});
		backbone.soundBox.PlaySound("menu_dialog_dismiss");
	}
}
