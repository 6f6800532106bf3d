using UnityEngine;

/// <summary>
/// The ingredients tab: the ingredient list and the explorers' staff panel. It sits at
/// GameGUI.BEHIND_CAMERA until slid in; the list then drops in from above.
/// </summary>
public class IngredientsGUI : SlidingTab {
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

	protected override Transform slider {
		get {
			return drugList.transform;
		}
	}

	protected override void UpdateValues() {
		drugList.UpdateValues();
	}

	protected override void HidePanels() {
		backbone.upgradePanel.HoverOut();
	}
}
