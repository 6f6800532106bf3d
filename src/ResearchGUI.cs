using UnityEngine;

/// <summary>
/// The research tab: the research chart and the researchers' staff panel. It sits at
/// GameGUI.BEHIND_CAMERA until slid in; the chart then drops in from above.
/// </summary>
public class ResearchGUI : SlidingTab {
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

	protected override Transform slider {
		get {
			return researchMap.transform;
		}
	}

	protected override void UpdateValues() {
		researchMap.UpdateValues();
	}

	protected override void HidePanels() {
		backbone.upgradePanel.HoverOut();
	}
}
