using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the running challenge's conditions and checks them after every production tick. The
/// challenge is won once every goal has reached its base tier; the medal is the lowest tier
/// reached across all conditions, deadlines included. It is lost when a condition ends the game
/// first. Progress is kept in the game state (in hundredths, per condition) so it is saved, and
/// medals go into the global save.
/// </summary>
public class ChallengeWindow : BigPharmaBase {
	const float START_Y = -0.5f;
	const float DEPTH = -0.01f;

	private tk2dTextMesh _title = null;
	public tk2dTextMesh title {
		get {
			if (_title == null) {
				_title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			}
			return _title;
		}
	}

	private tk2dTextMesh _status = null;
	public tk2dTextMesh status {
		get {
			if (_status == null) {
				_status = transform.Find("Status").GetComponent<tk2dTextMesh>();
			}
			return _status;
		}
	}

	private Transform _container = null;
	public Transform container {
		get {
			if (_container == null) {
				_container = transform.Find("Container");
			}
			return _container;
		}
	}

	private ChallengeConditionHover _hover = null;
	public ChallengeConditionHover hover {
		get {
			if (_hover == null) {
				_hover = backbone.CreateChallengeConditionHover();
				_hover.transform.parent = transform;
				_hover.HoverOut();
			}
			return _hover;
		}
	}

	private Challenge challenge;
	private List<ChallengeConditionItem> items = new List<ChallengeConditionItem>();

	public void Init(Challenge challenge) {
		this.challenge = challenge;
		GameState game = backbone.currentGame;
		gameObject.SetActive(true);

		if (game.scenarioId == "customgame") {
			title.text = game.challengeId != null ? game.challengeId : SS("&customchallenge>");
		} else {
			title.text = SS("&" + challenge.id + ">");
		}

		foreach (ChallengeConditionItem item in items) {
			Destroy(item.gameObject);
		}
		items.Clear();
		float y = START_Y * backbone.heightScale;
		foreach (ChallengeCondition condition in challenge.conditions) {
			ChallengeConditionItem item = backbone.CreateChallengeConditionItem();
			item.transform.parent = container;
			item.transform.localPosition = new Vector3(0f, y, DEPTH);
			item.Setup(condition, hover);
			items.Add(item);
			y -= item.height;
		}

		if (game.challengeProgress == null || game.challengeProgress.Count != challenge.conditions.Length) {
			game.challengeProgress = new List<int>(new int[challenge.conditions.Length]);
		}

		backbone.tickManager.AddActionOnProduction(CheckChallenge, TickManager.Order.LAST);
		UpdateProgress();
		ShowStatus();
	}

	private void UpdateProgress() {
		for (int i = 0; i < items.Count; i++) {
			ChallengeCondition condition = challenge.conditions[i];
			float progress = condition.GetProgress();
			items[i].UpdateProgress(progress, condition.GetRating());
			backbone.currentGame.challengeProgress[i] = Mathf.RoundToInt(progress * 100f);
		}
	}

	/// <summary>
	/// Runs once a day of game time. Once complete, play may go on: a higher medal is recorded as it
	/// is reached, with no second dialog.
	/// </summary>
	private void CheckChallenge() {
		UpdateProgress();
		GameState game = backbone.currentGame;
		if (game.challengeComplete > 0 && game.challengeId != null) {
			backbone.store.globalSave.SetChallengeComplete(game.challengeId, GetMedal(), challenge.GetWinningNumber(), game.playerData.displayName);
		}
		if (game.challengeComplete != 0) {
			return;
		}

		bool anyGoal = false;
		bool allGoalsMet = true;
		foreach (ChallengeCondition condition in challenge.conditions) {
			if (condition.IsFailureCondition()) {
				continue;
			}
			anyGoal = true;
			if (condition.GetRating() < 1) {
				allGoalsMet = false;
			}
		}

		if (anyGoal && allGoalsMet) {
			Complete(GetMedal());
			return;
		}
		foreach (ChallengeCondition condition in challenge.conditions) {
			if (condition.IsEndGame()) {
				Fail();
				return;
			}
		}
	}

	/// <summary>
	/// The lowest tier reached by any condition, from 1 to 3.
	/// </summary>
	private int GetMedal() {
		int medal = 3;
		foreach (ChallengeCondition condition in challenge.conditions) {
			medal = Mathf.Min(medal, condition.GetRating());
		}
		return Mathf.Clamp(medal, 1, 3);
	}

	public void ForceCompleteChallenge() {
		if (challenge == null) {
			return;
		}
		Complete(3);
	}

	public void ForceFailChallenge() {
		if (challenge == null) {
			return;
		}
		Fail();
	}

	private void Complete(int medal) {
		GameState game = backbone.currentGame;
		game.challengeComplete = 1;
		if (game.challengeId != null) {
			backbone.store.globalSave.SetChallengeComplete(game.challengeId, medal, challenge.GetWinningNumber(), game.playerData.displayName);
		}
		ShowStatus();
		backbone.soundBox.PlaySound("good_news");
		AskToLeave(SS("&challengecompletetitle>"), SS("&challengecomplete>", new string[] { SS("&medal" + medal + ">") }));
	}

	private void Fail() {
		backbone.currentGame.challengeComplete = -1;
		ShowStatus();
		backbone.soundBox.PlaySound("bad_news");
		AskToLeave(SS("&challengefailedtitle>"), SS("&challengefailed>"));
	}

	/// <summary>
	/// The game is paused under the question. Yes goes back to the menu the challenge came from;
	/// no keeps playing at the speed from before.
	/// </summary>
	private void AskToLeave(string titleText, string text) {
		tk2dUIToggleButtonGroup speed = backbone.gameGUI.speedControls.toggleGroup;
		int speedBefore = speed.SelectedIndex;
		speed.SelectedIndex = 0;
		YesNoDialog dialog = backbone.CreateYesNoDialog();
		dialog.OnNo = delegate {
			// No speed button picked yet means the game ran at normal speed.
			speed.SelectedIndex = speedBefore > 0 ? speedBefore : 1;
		};
		dialog.OnYes = delegate {
			if (backbone.currentGame.scenarioId == "customgame") {
				backbone.ReturnToMainMenu();
			} else {
				backbone.ReturnToNewGameMenu();
			}
		};
		dialog.AnimateIn(titleText, text, true, true, true, 0f);
	}

	private void ShowStatus() {
		int complete = backbone.currentGame.challengeComplete;
		if (complete > 0) {
			status.text = SS("&challengestatuscomplete>");
		} else if (complete < 0) {
			status.text = SS("&challengestatusfailed>");
		} else {
			status.text = string.Empty;
		}
	}
}
