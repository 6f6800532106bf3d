using UnityEngine;
using System.Globalization;

/// <summary>
/// The pause, play and fast-forward buttons, and the game's date beside them. The toggle group's
/// index is the speed: 0 pause, 1 normal, 2 fast. Selecting a button, from a click, a key or code,
/// sets the tick manager's game speed.
/// </summary>
public class SpeedControls : BigPharmaBase {

	private static float[] SPEEDS = new float[] { 0f, 1f, 3f };

	/// <summary>
	/// The running speed Toggle returns to after a pause.
	/// </summary>
	private int lastRunningIndex = 1;

	private tk2dUIToggleButtonGroup _toggleGroup = null;
	public tk2dUIToggleButtonGroup toggleGroup {
		get {
			if (_toggleGroup == null) {
				_toggleGroup = GetComponent<tk2dUIToggleButtonGroup>();
			}
			return _toggleGroup;
		}
	}

	private tk2dTextMesh _date = null;
	public tk2dTextMesh date {
		get {
			if (_date == null) {
				_date = transform.Find("Date").GetComponent<tk2dTextMesh>();
			}
			return _date;
		}
	}

	private void Awake() {
		toggleGroup.OnChange += OnSpeedChange;
	}

	/// <summary>
	/// Run when the game is set up: the button of the speed the clock runs at is selected, and the
	/// date shown.
	/// </summary>
	public void Init() {
		int index = System.Array.IndexOf(SPEEDS, backbone.tickManager.gameSpeed);
		if (index >= 0) {
			toggleGroup.SelectedIndex = index;
		}
		ShowDate();
	}

	private void ShowDate() {
		date.text = SS("&date>", new string[] { backbone.tickManager.GetCurrentDate().ToString("d MMM yyyy", CultureInfo.InvariantCulture) });
	}

	private void Update() {
		if (backbone.currentGame != null) {
			ShowDate();
		}
		if (backbone.control.IsKeyDown(Control.Key.TOGGLE_PAUSE)) {
			Toggle();
		} else if (backbone.control.IsKeyDown(Control.Key.PAUSE)) {
			toggleGroup.SelectedIndex = 0;
		} else if (backbone.control.IsKeyDown(Control.Key.NORMAL)) {
			toggleGroup.SelectedIndex = 1;
		} else if (backbone.control.IsKeyDown(Control.Key.FAST_FORWARD)) {
			toggleGroup.SelectedIndex = 2;
		}
	}

	/// <summary>
	/// Pauses, or when paused goes back to the speed that ran before.
	/// </summary>
	public void Toggle() {
		if (toggleGroup.SelectedIndex == 0) {
			toggleGroup.SelectedIndex = lastRunningIndex;
		} else {
			toggleGroup.SelectedIndex = 0;
		}
	}

	private void OnSpeedChange(tk2dUIToggleButtonGroup group) {
		int index = group.SelectedIndex;
		if (index > 0) {
			lastRunningIndex = index;
		}
		backbone.tickManager.gameSpeed = SPEEDS[index];
	}
}
