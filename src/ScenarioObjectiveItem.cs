using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One challenge row of a scenario: its name, its conditions and the best medal won (0 none,
/// 1 bronze, 2 silver, 3 gold). Clicking it starts the challenge.
/// </summary>
public class ScenarioObjectiveItem : BigPharmaBase {
	const float HEIGHT = 0.7f;
	public static string[] MEDAL_SPRITES = { "medal_none", "medal_bronze", "medal_silver", "medal_gold" };

	private tk2dTextMesh _title = null;
	public tk2dTextMesh title {
		get {
			if (_title == null) {
				_title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			}
			return _title;
		}
	}

	private tk2dTextMesh _conditions = null;
	public tk2dTextMesh conditions {
		get {
			if (_conditions == null) {
				_conditions = transform.Find("Conditions").GetComponent<tk2dTextMesh>();
			}
			return _conditions;
		}
	}

	private tk2dSprite _medal = null;
	public tk2dSprite medal {
		get {
			if (_medal == null) {
				_medal = transform.Find("Medal").GetComponent<tk2dSprite>();
			}
			return _medal;
		}
	}

	private tk2dUIItem _uiItem = null;
	public tk2dUIItem uiItem {
		get {
			if (_uiItem == null) {
				_uiItem = GetComponent<tk2dUIItem>();
			}
			return _uiItem;
		}
	}

	[HideInInspector] public Challenge challenge;
	private ScenarioItem scenarioItem;

	public float height {
		get { return HEIGHT * backbone.heightScale; }
	}

	public void Setup(Challenge challenge, ScenarioItem scenarioItem, tk2dUIItem uiParent) {
		this.challenge = challenge;
		this.scenarioItem = scenarioItem;
		name = challenge.id;
		title.text = SS("&" + challenge.id + ">");

		// Deadlines are shown as lengths of time, since no game is running to date them.
		List<string> lines = new List<string>();
		foreach (ChallengeCondition condition in challenge.conditions) {
			lines.Add(condition.GetText(false));
		}
		conditions.text = string.Join("\n", lines.ToArray());

		uiItem.ManuallySetParent(uiParent);
		uiItem.OnClick += delegate {
			this.scenarioItem.StartChallenge(this.challenge);
		};
		UpdateMedal();
	}

	public void UpdateMedal() {
		SetMedal(backbone.store.globalSave.GetChallengeMedal(challenge.id));
	}

	private void SetMedal(int n) {
		medal.SetSprite(MEDAL_SPRITES[Mathf.Clamp(n, 0, MEDAL_SPRITES.Length - 1)]);
	}

	/// <summary>
	/// The old medal shows first, then the new one grows in over it.
	/// </summary>
	public void ShowNewMedal(int oldMedal) {
		int newMedal = backbone.store.globalSave.GetChallengeMedal(challenge.id);
		SetMedal(oldMedal);
		Go.killAllTweensWithTarget(medal.transform);
		medal.transform.localScale = Vector3.one;
		GoTween tween = Go.to(medal.transform, 0.3f, new GoTweenConfig().scale(Vector3.zero).setEaseType(GoEaseType.QuadIn).setDelay(0.5f));
		tween.setOnCompleteHandler(delegate(AbstractGoTween t) {
			SetMedal(newMedal);
			Go.to(medal.transform, 0.4f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.QuadOut));
		});
	}
}
