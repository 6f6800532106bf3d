/*
 * Holds the settings of one trial kind and turns them into the figures shown and the trial
 * started. The arrows and the gag button change nPatients or gaggingClause and call UpdateInfo,
 * which clamps the count and redraws the texts; the dialog also calls UpdateInfo when it opens.
 * StartTrial reads the dialog's product, so SetType must have run first. Cost, accuracy and the
 * lowest count are read from the player's research on every call, so they follow research as it
 * changes.
 */
using UnityEngine;

/// <summary>
/// One kind of trial in the trial dialog. The arrows set the number of patients, which sets the
/// cost and, at a day per patient, the length. A gagging clause can be added. Start charges the
/// cost as testing and starts the trial on the product.
/// </summary>
public class TrialItem : BigPharmaBase {
	public const int MIN_PATIENTS = 20;
	public const int MAX_PATIENTS = 100;
	public const int PATIENT_STEP = 10;
	public const int DEFAULT_PATIENTS = 40;

	private tk2dSlicedSprite _background;
	public tk2dSlicedSprite background {
		get {
			if (_background == null) {
				_background = transform.Find("Background").GetComponent<tk2dSlicedSprite>();
			}
			return _background;
		}
	}

	private tk2dTextMesh _title;
	public tk2dTextMesh title {
		get {
			if (_title == null) {
				_title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			}
			return _title;
		}
	}

	private tk2dTextMesh _patients;
	public tk2dTextMesh patients {
		get {
			if (_patients == null) {
				_patients = transform.Find("Patients").GetComponent<tk2dTextMesh>();
			}
			return _patients;
		}
	}

	private tk2dTextMesh _info;
	public tk2dTextMesh info {
		get {
			if (_info == null) {
				_info = transform.Find("Info").GetComponent<tk2dTextMesh>();
			}
			return _info;
		}
	}

	private tk2dTextMesh _gagText;
	public tk2dTextMesh gagText {
		get {
			if (_gagText == null) {
				_gagText = transform.Find("GagButton/Text").GetComponent<tk2dTextMesh>();
			}
			return _gagText;
		}
	}

	private tk2dUIItem _leftButton;
	public tk2dUIItem leftButton {
		get {
			if (_leftButton == null) {
				_leftButton = transform.Find("LeftArrow").GetComponent<tk2dUIItem>();
			}
			return _leftButton;
		}
	}

	private tk2dUIItem _rightButton;
	public tk2dUIItem rightButton {
		get {
			if (_rightButton == null) {
				_rightButton = transform.Find("RightArrow").GetComponent<tk2dUIItem>();
			}
			return _rightButton;
		}
	}

	private tk2dUIItem _gagButton;
	public tk2dUIItem gagButton {
		get {
			if (_gagButton == null) {
				_gagButton = transform.Find("GagButton").GetComponent<tk2dUIItem>();
			}
			return _gagButton;
		}
	}

	private tk2dUIItem _startButton;
	public tk2dUIItem startButton {
		get {
			if (_startButton == null) {
				_startButton = transform.Find("StartButton").GetComponent<tk2dUIItem>();
			}
			return _startButton;
		}
	}

	public string type;
	private TrialDialog trialDialog;
	private int nPatients = DEFAULT_PATIENTS;
	private bool gaggingClause;

	private ResearchData research {
		get {
			return backbone.currentGame.playerResearch;
		}
	}

	void Start() {
		leftButton.OnClick += () => {
			// Stepping down stops at the research-scaled minimum, not at MIN_PATIENTS.
			nPatients = Mathf.Max(GetMinPatients(), nPatients - PATIENT_STEP);
			UpdateInfo();
		};
		rightButton.OnClick += () => {
			nPatients = Mathf.Min(MAX_PATIENTS, nPatients + PATIENT_STEP);
			UpdateInfo();
		};
		gagButton.OnClick += () => {
			gaggingClause = !gaggingClause;
			UpdateInfo();
		};
		startButton.OnClick += () => {
			StartTrial();
		};
	}

	public void SetType(string type, TrialDialog trialDialog) {
		this.type = type;
		this.trialDialog = trialDialog;
		name = type;
		title.text = SS("&trial." + type + ">");
	}

	/// <summary>
	/// The fewest patients allowed, scaled by the "minTrialPatientsModifier" research value.
	/// </summary>
	public int GetMinPatients() {
		// With a modifier of 0.75 this gives 15; with 1.5 it gives 30.
		return Mathf.RoundToInt(MIN_PATIENTS * research.GetFloatValuesById("minTrialPatientsModifier"));
	}

	/// <summary>
	/// Base cost per patient for this kind, times the "trialCost" research value. For example, 40
	/// patients at 300 with trialCost 1 cost 12000.
	/// </summary>
	public int GetCost() {
		// The result is rounded once, after both factors are applied: 50 patients at 300 with
		// trialCost 0.9 give 13500.
		return Mathf.RoundToInt(nPatients * research.GetIntValuesById(type + "_trialsCost") * research.GetFloatValuesById("trialCost"));
	}

	public float GetAccuracy() {
		// Base accuracy times the research multiplier: 0.6 times 1.25 gives 0.75, which UpdateInfo
		// shows as 75%.
		return research.GetFloatValuesById(type + "_trialsBaseAccuracy") * research.GetFloatValuesById("trialAccuracy");
	}

	public void UpdateInfo() {
		// The count is clamped again because the minimum can rise with research after the count
		// was set: a count of 20 becomes 30 once the minimum is 30.
		nPatients = Mathf.Clamp(nPatients, GetMinPatients(), MAX_PATIENTS);
		patients.text = SS("&trialpatients>", nPatients.ToString());
		info.text = SS("&trialinfo>", SS("&$>" + GetCost()), TWMath.GetDurationValue(nPatients), Mathf.RoundToInt(GetAccuracy() * 100f) + "%");
		gagText.text = gaggingClause ? SS("&gaggingclauseon>") : SS("&gaggingclauseoff>");
	}

	private void StartTrial() {
		int cost = GetCost();
		// Without enough money nothing changes; the dialog stays open, and only a notice and a
		// sound follow.
		if (!backbone.money.IsHaveEnoughMoney(cost)) {
			backbone.notificationBox.SetText(SS("&insufficientfunds>"));
			backbone.soundBox.PlaySound("cannot_afford");
			return;
		}
		backbone.money.SubtractMoneyGUI(cost);
		// The charge is booked as a tester workforce cost. The accuracy handed to the product is
		// the one shown at this moment.
		backbone.currentGame.AddWorkforceCost(cost, WorkforceType.TESTER);
		trialDialog.product.StartTrial(type, GetAccuracy(), nPatients, gaggingClause);
		// The company product map is redrawn after the product has changed.
		backbone.gameGUI.companyGUI.productMap.UpdateValues();
		trialDialog.Dismiss();
	}
}
