/*
 * Shows how many staff of one type the player has and what they cost, and sends this panel's hire
 * and fire buttons to the workforce manager. Init must run first with the type: it sets the title,
 * hooks both buttons and fills the salary, hire cost and count texts. After that, the manager's
 * hire, fire and finished-project paths call UpdateValues to refresh the count.
 */
using UnityEngine;

/// <summary>
/// Staff panel of the research and ingredients tabs: how many of one type work for the player and
/// how many are idle, what they cost, and buttons to hire and let go.
/// </summary>
public class WorkforceHirer : BigPharmaBase {

	/// <summary>
	/// Each child lookup here runs transform.Find once, on first use, and keeps the component it
	/// finds.
	/// </summary>
	private tk2dTextMesh _title;
	public tk2dTextMesh title {
		get {
			if (_title == null) {
				_title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			}
			return _title;
		}
	}

	private tk2dTextMesh _count;
	public tk2dTextMesh count {
		get {
			if (_count == null) {
				_count = transform.Find("Count").GetComponent<tk2dTextMesh>();
			}
			return _count;
		}
	}

	private tk2dTextMesh _salary;
	public tk2dTextMesh salary {
		get {
			if (_salary == null) {
				_salary = transform.Find("Salary").GetComponent<tk2dTextMesh>();
			}
			return _salary;
		}
	}

	private tk2dTextMesh _hireCost;
	public tk2dTextMesh hireCost {
		get {
			if (_hireCost == null) {
				_hireCost = transform.Find("HireCost").GetComponent<tk2dTextMesh>();
			}
			return _hireCost;
		}
	}

	private tk2dUIItem _hireButton;
	public tk2dUIItem hireButton {
		get {
			if (_hireButton == null) {
				_hireButton = transform.Find("HireButton").GetComponent<tk2dUIItem>();
			}
			return _hireButton;
		}
	}

	private tk2dUIItem _fireButton;
	public tk2dUIItem fireButton {
		get {
			if (_fireButton == null) {
				_fireButton = transform.Find("FireButton").GetComponent<tk2dUIItem>();
			}
			return _fireButton;
		}
	}

	public WorkforceType type;

	public void Init(WorkforceType type) {
		this.type = type;
		title.text = SS("&workforce." + type.ToString() + ">");
		// The handlers capture Init's type argument, so each button always acts on the type given
		// here.
		hireButton.OnClick += () => {
			backbone.gameGUI.workforceManager.Hire(type);
		};
		fireButton.OnClick += () => {
			backbone.gameGUI.workforceManager.Fire(type);
		};
		UpdateSalaries();
		UpdateValues();
	}

	public void UpdateValues() {
		WorkforceManager manager = backbone.gameGUI.workforceManager;
		// The first value is everyone hired and the second is those not tied up in projects under
		// way; 5 hired with one size-3 project running shows 5 and 2.
		count.text = SS("&workforcecount>", manager.GetTotal(type).ToString(), manager.GetIdle(type).ToString());
	}

	public void UpdateSalaries() {
		// Salary is the player's rate, which is the base salary times the salaries research value.
		// Hire cost is the base fee, which is what Hire charges.
		salary.text = SS("&salary>", SS("&$>" + WorkforceManager.GetSalaryForType(type, GameState.PLAYER)));
		hireCost.text = SS("&hirecost>", SS("&$>" + WorkforceManager.GetBaseHireCostForType(type)));
	}
}
