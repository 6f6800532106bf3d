/*
 * Setup fills the row from string codes built on the scenario id, then lays out either the Play
 * button or one objective row per challenge, stepping y down from below the header. The space used
 * becomes height. Clicks reach the dialog's StartScenario directly from Play with no challenge, or
 * through StartChallenge from an objective row. UpdateMedals and GetObjectiveItem work on the
 * objective rows kept in the list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One scenario in the new game dialog: its name and description, and one objective row per
/// challenge. The no-objectives prefab has a Play button that starts the scenario itself.
/// </summary>
public class ScenarioItem : BigPharmaBase {
	const float HEADER_HEIGHT = 0.9f;
	const float OBJECTIVE_START_Y = -0.9f;

	private tk2dTextMesh _title = null;
	public tk2dTextMesh title {
		get {
			if (_title == null) {
				_title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			}
			return _title;
		}
	}

	private tk2dTextMesh _description = null;
	public tk2dTextMesh description {
		get {
			if (_description == null) {
				_description = transform.Find("Description").GetComponent<tk2dTextMesh>();
			}
			return _description;
		}
	}

	private tk2dUIItem _playButton = null;
	public tk2dUIItem playButton {
		get {
			if (_playButton == null) {
				_playButton = transform.Find("Play").GetComponent<tk2dUIItem>();
			}
			return _playButton;
		}
	}

	private Scenario scenario;
	private NewGameDialog dialog;
	private List<ScenarioObjectiveItem> objectives = new List<ScenarioObjectiveItem>();
	private float _height;

	public float height {
		get { return _height; }
	}

	public void Setup(Scenario scenario, NewGameDialog dialog, tk2dUIItem uiParent) {
		this.scenario = scenario;
		this.dialog = dialog;
		string id = scenario.scenario.id;
		// Named after the scenario so each can be told apart in the list.
		name = id;
		title.text = SS("&" + id + ">");
		description.text = SS("&" + id + ".desc>");

		// Local y grows more negative down the row; objectives start below the header.
		float y = OBJECTIVE_START_Y * backbone.heightScale;
		// A null and an empty challenge list both count as no objectives.
		if (scenario.challenges == null || scenario.challenges.Length == 0) {
			playButton.ManuallySetParent(uiParent);
			playButton.OnClick += delegate {
				this.dialog.StartScenario(this.scenario, null);
			};
		} else {
			foreach (Challenge challenge in scenario.challenges) {
				ScenarioObjectiveItem objective = backbone.CreateScenarioObjectiveItem();
				objective.transform.parent = transform;
				objective.transform.localPosition = new Vector3(0f, y, -0.01f);
				objective.Setup(challenge, this, uiParent);
				objectives.Add(objective);
				y -= objective.height;
			}
		}
		// With heightScale 1 and two objectives of 0.7, y ends at -0.9 - 1.4 = -2.3, so height is
		// 2.3; with no challenges y stays -0.9 and height is 0.9.
		_height = Mathf.Max(HEADER_HEIGHT * backbone.heightScale, -y);
	}

	public void StartChallenge(Challenge challenge) {
		dialog.StartScenario(scenario, challenge);
	}

	public void UpdateMedals() {
		foreach (ScenarioObjectiveItem objective in objectives) {
			objective.UpdateMedal();
		}
	}

	/// <summary>
	/// Returns the first row whose challenge id matches, or null when none does.
	/// </summary>
	public ScenarioObjectiveItem GetObjectiveItem(string challengeId) {
		foreach (ScenarioObjectiveItem objective in objectives) {
			if (objective.challenge.id == challengeId) {
				return objective;
			}
		}
		return null;
	}
}
