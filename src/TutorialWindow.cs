using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Takes the player through the save's tutorial steps in order. Every step is listed with a tick
/// when done; the current one is explained in the body (its text, and its picture when the
/// tutorial sprites have one) and completed with the question's button. The steps are the game
/// state's own list, so progress is saved with the game. When the last step is done, the
/// challenge that follows the tutorial, if any, starts.
/// </summary>
public class TutorialWindow : BigPharmaBase {
	const float DEPTH = -0.01f;
	const float LIST_START_Y = -0.5f;
	const float BODY_SPACER = 0.2f;

	private tk2dTextMesh _title = null;
	public tk2dTextMesh title {
		get {
			if (_title == null) {
				_title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			}
			return _title;
		}
	}

	private Transform _list = null;
	public Transform list {
		get {
			if (_list == null) {
				_list = transform.Find("List");
			}
			return _list;
		}
	}

	private Transform _body = null;
	public Transform body {
		get {
			if (_body == null) {
				_body = transform.Find("Body");
			}
			return _body;
		}
	}

	private List<Tutorial> steps;
	private string challengeId;
	private List<ObjectiveItem> items = new List<ObjectiveItem>();
	private ObjectiveQuestion question;
	private tk2dTextMesh bodyText;
	private tk2dSprite bodySprite;

	public void Init(List<Tutorial> steps, string challengeId) {
		this.steps = steps;
		this.challengeId = challengeId;
		gameObject.SetActive(true);
		title.text = SS("&tutorial>");

		float y = LIST_START_Y * backbone.heightScale;
		foreach (Tutorial step in steps) {
			ObjectiveItem item = backbone.CreateObjectiveItem();
			item.transform.parent = list;
			item.transform.localPosition = new Vector3(0f, y, DEPTH);
			item.Setup(SS("&" + step.id + ">"), step.complete);
			items.Add(item);
			y -= item.height;
		}

		bodyText = backbone.CreateTutorialText();
		bodyText.transform.parent = body;
		bodyText.transform.localPosition = new Vector3(0f, 0f, DEPTH);
		bodySprite = backbone.CreateTutorialSprite();
		bodySprite.transform.parent = body;
		question = backbone.CreateObjectiveQuestion();
		question.transform.parent = body;

		ShowCurrentStep();
	}

	private int GetCurrentStep() {
		for (int i = 0; i < steps.Count; i++) {
			if (!steps[i].complete) {
				return i;
			}
		}
		return -1;
	}

	private void ShowCurrentStep() {
		int current = GetCurrentStep();
		if (current < 0) {
			Finish();
			return;
		}
		Tutorial step = steps[current];
		bodyText.text = SS("&" + step.id + ".text>");

		// The picture sits under the text, and the question under both.
		float y = -BODY_SPACER * backbone.heightScale - bodyText.GetEstimatedMeshBoundsForString(bodyText.text).size.y;
		bodySprite.transform.localPosition = new Vector3(0f, y, DEPTH);
		bodySprite.SetSprite(step.id);
		y -= BODY_SPACER * backbone.heightScale + 1f;
		question.transform.localPosition = new Vector3(0f, y, DEPTH);
		question.Setup(SS("&" + step.id + ">"), SS(current == steps.Count - 1 ? "&tutorialfinish>" : "&tutorialnext>"), delegate {
			CompleteStep(step);
		});
	}

	private void CompleteStep(Tutorial step) {
		step.complete = true;
		items[steps.IndexOf(step)].SetComplete(true);
		backbone.soundBox.PlaySound("tutorial_step");
		ShowCurrentStep();
	}

	/// <summary>
	/// The window closes, and the challenge the tutorial leads into takes over.
	/// </summary>
	private void Finish() {
		gameObject.SetActive(false);
		if (challengeId != null) {
			backbone.gameGUI.challengeWindow.Init(backbone.store.challengeById[challengeId]);
		}
	}
}
