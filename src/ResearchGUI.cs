using UnityEngine;
using System;

/// <summary>
/// The research tab: the research chart and the researchers' staff panel. It sits at
/// GameGUI.BEHIND_CAMERA until slid in; the chart then drops in from above.
/// </summary>
public class ResearchGUI : BigPharmaBase, Slideable {
	private const float SLIDE_TIME = 0.35f;
	private static Vector3 SLIDE_OFFSET = new Vector3(0, 2f, 0);

	private ResearchMap _researchMap;
	public ResearchMap researchMap {
		get {
			if (_researchMap == null) {
				_researchMap = transform.Find("ResearchMap").GetComponent<ResearchMap>();
			}
			return _researchMap;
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
		gameObject.name = "ResearchGUI";
	}

	public void Init() {
		researchMap.Init();
		workforceHirer.Init(WorkforceType.RESEARCHER);
	}

	public void SlideIn(Action callback) {
		transform.position = GameGUI.IN_VIEW;
		researchMap.UpdateValues();
		if (backbone.store.globalSave.IsInstantTransition()) {
			return;
		}
		GoTweenConfig config = new GoTweenConfig().position(SLIDE_OFFSET, true).setEaseType(GoEaseType.CubicOut);
		config.onComplete((t) => {
			callback();
		});
		Go.from(researchMap.transform, SLIDE_TIME, config);
	}

	public void SlideOut(Action callback) {
		backbone.upgradePanel.HoverOut();
		if (backbone.store.globalSave.IsInstantTransition()) {
			transform.position = GameGUI.BEHIND_CAMERA;
			return;
		}
		Vector3 start = researchMap.transform.localPosition;
		GoTweenConfig config = new GoTweenConfig().position(SLIDE_OFFSET, true).setEaseType(GoEaseType.CubicIn);
		config.onComplete((t) => {
			transform.position = GameGUI.BEHIND_CAMERA;
			researchMap.transform.localPosition = start;
			callback();
		});
		Go.to(researchMap.transform, SLIDE_TIME, config);
	}

	public void OnRemove() {
		Go.killAllTweensWithTarget(researchMap.transform);
	}
}
