using UnityEngine;
using System;

/// <summary>
/// The ingredients tab: the ingredient list and the explorers' staff panel. It sits at
/// GameGUI.BEHIND_CAMERA until slid in; the list then drops in from above.
/// </summary>
public class IngredientsGUI : BigPharmaBase, Slideable {
	private const float SLIDE_TIME = 0.35f;
	private static Vector3 SLIDE_OFFSET = new Vector3(0, 2f, 0);

	private DrugList _drugList;
	public DrugList drugList {
		get {
			if (_drugList == null) {
				_drugList = transform.Find("DrugList").GetComponent<DrugList>();
			}
			return _drugList;
		}
	}

	private WorkforceHirer _workforceHirer;
	public WorkforceHirer workforceHirer {
		get {
			if (_workforceHirer == null) {
				_workforceHirer = transform.Find("WorkforceHirer").GetComponent<WorkforceHirer>();
			}
			return _workforceHirer;
		}
	}

	private void Start() {
		gameObject.name = "IngredientsGUI";
	}

	public void Init() {
		drugList.Init();
		workforceHirer.Init(WorkforceType.EXPLORER);
	}

	public void SlideIn(Action callback) {
		transform.position = GameGUI.IN_VIEW;
		drugList.UpdateValues();
		if (backbone.store.globalSave.IsInstantTransition()) {
			return;
		}
		GoTweenConfig config = new GoTweenConfig().position(SLIDE_OFFSET, true).setEaseType(GoEaseType.CubicOut);
		config.onComplete((t) => {
			if (callback != null) {
				callback();
			}
		});
		Go.from(drugList.transform, SLIDE_TIME, config);
	}

	public void SlideOut(Action callback) {
		backbone.upgradePanel.HoverOut();
		if (backbone.store.globalSave.IsInstantTransition()) {
			transform.position = GameGUI.BEHIND_CAMERA;
			return;
		}
		Vector3 start = drugList.transform.localPosition;
		GoTweenConfig config = new GoTweenConfig().position(SLIDE_OFFSET, true).setEaseType(GoEaseType.CubicIn);
		config.onComplete((t) => {
			transform.position = GameGUI.BEHIND_CAMERA;
			drugList.transform.localPosition = start;
			if (callback != null) {
				callback();
			}
		});
		Go.to(drugList.transform, SLIDE_TIME, config);
	}

	public void OnRemove() {
		Go.killAllTweensWithTarget(drugList.transform);
	}
}
