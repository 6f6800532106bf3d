using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Lists free build and every scenario of store.scenarios, each with its challenges and the medal
/// won in each. Picking one builds a SaveGame and starts it; a game generated from a map goes
/// through company incorporation first.
/// </summary>
public class NewGameDialog : BigPharmaBase {
	const float DEPTH = -0.01f;
	const float START_Y = -0.2f;
	const float SPACER = 0.15f;

	static Tweendle _MOVE_IN;
	static Tweendle _SCALE_IN;
	static Tweendle _MOVE_OUT;
	static Tweendle _SCALE_OUT;

	static Tweendle MOVE_IN {
		get {
			if (_MOVE_IN == null) {
				_MOVE_IN = new Tweendle(new GoTweenConfig().localPosition(Vector3.zero).setEaseType(GoEaseType.QuadInOut).setIsFrom());
			}
			return _MOVE_IN;
		}
	}

	static Tweendle SCALE_IN {
		get {
			if (_SCALE_IN == null) {
				_SCALE_IN = new Tweendle(new GoTweenConfig().scale(Vector3.zero).setEaseType(GoEaseType.QuadInOut).setIsFrom());
			}
			return _SCALE_IN;
		}
	}

	static Tweendle MOVE_OUT {
		get {
			if (_MOVE_OUT == null) {
				_MOVE_OUT = new Tweendle(new GoTweenConfig().localPosition(Vector3.zero).setEaseType(GoEaseType.QuadInOut));
			}
			return _MOVE_OUT;
		}
	}

	static Tweendle SCALE_OUT {
		get {
			if (_SCALE_OUT == null) {
				_SCALE_OUT = new Tweendle(new GoTweenConfig().scale(Vector3.zero).setEaseType(GoEaseType.QuadInOut));
			}
			return _SCALE_OUT;
		}
	}

	private tk2dSlicedSprite _background = null;
	public tk2dSlicedSprite background {
		get {
			if (_background == null) {
				_background = transform.Find("Background").GetComponent<tk2dSlicedSprite>();
			}
			return _background;
		}
	}

	private tk2dUIItem _dismissButton = null;
	public tk2dUIItem dismissButton {
		get {
			if (_dismissButton == null) {
				_dismissButton = transform.Find("Exit").GetComponent<tk2dUIItem>();
			}
			return _dismissButton;
		}
	}

	private tk2dTextMesh _title = null;
	public tk2dTextMesh title {
		get {
			if (_title == null) {
				_title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			}
			return _title;
		}
	}

	private tk2dUIScrollableArea _scroller = null;
	public tk2dUIScrollableArea scroller {
		get {
			if (_scroller == null) {
				_scroller = transform.Find("List").GetComponent<tk2dUIScrollableArea>();
			}
			return _scroller;
		}
	}

	private Transform _container = null;
	public Transform container {
		get {
			if (_container == null) {
				_container = scroller.transform.Find("Container");
			}
			return _container;
		}
	}

	private Fader _fader = null;
	public Fader fader {
		get {
			if (_fader == null) {
				_fader = GetComponent<Fader>();
			}
			return _fader;
		}
	}

	public Action OnDismiss;

	private List<ScenarioItem> scenarioItems;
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

	/// <summary>
	/// Built once per dialog. Free build comes first, then the scenarios in file order.
	/// </summary>
	private void BuildList() {
		if (scenarioItems != null) {
			return;
		}
		title.text = SS("&newgame>");
		scenarioItems = new List<ScenarioItem>();

		Scenario freeBuild = new Scenario();
		freeBuild.scenario = MapGenerator.NewFreeBuild();
		AddScenario(freeBuild);

		foreach (Scenario scenario in backbone.store.scenarios) {
			AddScenario(scenario);
		}

		float y = START_Y * backbone.heightScale;
		foreach (ScenarioItem item in scenarioItems) {
			item.transform.localPosition = new Vector3(0f, y, DEPTH);
			y -= item.height + SPACER * backbone.heightScale;
		}
		scroller.ContentLength = -y;
	}

	private void AddScenario(Scenario scenario) {
		ScenarioItem item;
		if (scenario.challenges == null || scenario.challenges.Length == 0) {
			item = backbone.CreateScenarioItemNoObjectives();
		} else {
			item = backbone.CreateScenarioItem();
		}
		item.transform.parent = container;
		item.Setup(scenario, this, scroller.backgroundUIItem);
		scenarioItems.Add(item);
	}

	/// <summary>
	/// instant puts the dialog in place at once, for when the screen is still covered.
	/// </summary>
	public void AnimateIn(bool instant) {
		BuildList();
		UpdateMedals();

		transform.localScale = Vector3.one;
		visible = true;
		transform.localPosition = new Vector3(-background.dimensions.x / 200f, background.dimensions.y / 200f, 0f);
		if (instant) {
			animating = false;
			fader.FadeIn(0f);
			return;
		}
		animating = true;
		fader.FadeIn(.2f, delegate {
			animating = false;
		});
		MOVE_IN.PlayTween(transform, .2f);
		SCALE_IN.PlayTween(transform, .2f);

		backbone.soundBox.PlaySound("menu_dialog_appear");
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

	private void UpdateMedals() {
		foreach (ScenarioItem item in scenarioItems) {
			item.UpdateMedals();
		}
	}

	/// <summary>
	/// After a challenge, the medal it improved is shown growing in, once; the global save then
	/// forgets it.
	/// </summary>
	public void CheckForMedals() {
		BuildList();
		UpdateMedals();
		GlobalSave.ChallengeMedal medal = backbone.store.globalSave.GetNewlyCompletedMedal();
		if (medal == null) {
			return;
		}
		foreach (ScenarioItem item in scenarioItems) {
			ScenarioObjectiveItem objective = item.GetObjectiveItem(medal.id);
			if (objective != null) {
				objective.ShowNewMedal(backbone.store.globalSave.GetOldMedal());
				backbone.soundBox.PlaySound("medal_awarded");
			}
		}
		backbone.store.globalSave.SetNewlyCompletedNull();
	}

	/// <summary>
	/// A challenge with a save starts from that scenario save; anything else is generated from the
	/// scenario's map generator. challenge is null for a scenario played without objectives.
	/// </summary>
	public void StartScenario(Scenario scenario, Challenge challenge) {
		// Once dismissed, a second click on the way out starts nothing; a click while the dialog
		// is still growing in counts.
		if (!visible) {
			return;
		}
		SaveGame save;
		if (challenge != null && challenge.save != null) {
			save = SaveGame.Load(challenge.save, true);
			if (save == null) {
				backbone.logger.Log(SS("&errorloadingsavegame>"));
				return;
			}
		} else {
			save = new SaveGame();
			save.generator = scenario.scenario;
		}
		save.scenarioId = scenario.scenario != null ? scenario.scenario.id : null;
		save.challengeId = challenge != null ? challenge.id : null;

		backbone.soundBox.PlaySound("menu_start_game");
		Dismiss(false);
		backbone.StartNewGame(save, save.generator != null);
	}
}
