using UnityEngine;
using System;

/// <summary>
/// The cures tab. It sits at GameGUI.BEHIND_CAMERA until slid in; the chart then drops in from
/// above.
/// </summary>
public class CuresGUI : BigPharmaBase, Slideable {
	private const float SLIDE_TIME = 0.35f;
	private static Vector3 SLIDE_OFFSET = new Vector3(0, 2f, 0);

	private CureMap _cureMap;
	public CureMap cureMap {
		get {
			if (_cureMap == null) {
				_cureMap = transform.Find("CureMap").GetComponent<CureMap>();
			}
			return _cureMap;
		}
	}

	private void Start() {
		gameObject.name = "CuresGUI";
	}

	public void Init() {
		cureMap.Init();
	}

	public void SlideIn(Action callback) {
		transform.position = GameGUI.IN_VIEW;
		cureMap.UpdateValues();
		if (backbone.store.globalSave.IsInstantTransition()) {
			return;
		}
		GoTweenConfig config = new GoTweenConfig().position(SLIDE_OFFSET, true).setEaseType(GoEaseType.CubicOut);
		config.onComplete((t) => {
			if (callback != null) {
				callback();
			}
		});
		Go.from(cureMap.transform, SLIDE_TIME, config);
	}

	public void SlideOut(Action callback) {
		backbone.cureInfoPanel.visible = false;
		if (backbone.store.globalSave.IsInstantTransition()) {
			transform.position = GameGUI.BEHIND_CAMERA;
			return;
		}
		Vector3 start = cureMap.transform.localPosition;
		GoTweenConfig config = new GoTweenConfig().position(SLIDE_OFFSET, true).setEaseType(GoEaseType.CubicIn);
		config.onComplete((t) => {
			transform.position = GameGUI.BEHIND_CAMERA;
			cureMap.transform.localPosition = start;
			if (callback != null) {
				callback();
			}
		});
		Go.to(cureMap.transform, SLIDE_TIME, config);
	}

	public void OnRemove() {
		Go.killAllTweensWithTarget(cureMap.transform);
	}
}
