using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lists free build and every scenario of store.scenarios, each with its challenges and the medal
/// won in each. Picking one builds a SaveGame and starts it; a game generated from a map goes
/// through company incorporation first.
/// </summary>
public class NewGameDialog : MenuDialog {
	const float DEPTH = -0.01f;
	const float START_Y = -0.2f;
	const float SPACER = 0.15f;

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

	private List<ScenarioItem> scenarioItems;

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
		Appear(instant);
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
