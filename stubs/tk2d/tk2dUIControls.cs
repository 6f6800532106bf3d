// Stand-in for 2D Toolkit (tk2d): the UI controls built on a tk2dUIItem: tk2dUIBaseItemControl,
// tk2dUIToggleButton, tk2dUIToggleButtonGroup and tk2dUIUpDownHoverButton.
using System;
using UnityEngine;

public class tk2dUIBaseItemControl : MonoBehaviour {
	tk2dUIItem _uiItem;

	// The item on this object whose events drive the control.
	public tk2dUIItem uiItem {
		get {
			if (_uiItem == null) {
				_uiItem = GetComponent<tk2dUIItem>();
				if (_uiItem == null) {
					_uiItem = gameObject.AddComponent<tk2dUIItem>();
				}
			}
			return _uiItem;
		}
	}
}

// Flips on each click of its item; in a group, a click only turns it on.
public class tk2dUIToggleButton : tk2dUIBaseItemControl {
	bool isOn = true;
	bool isInToggleGroup;

	public event Action<tk2dUIToggleButton> OnToggle;

	public bool IsOn {
		get { return isOn; }
		set {
			if (isOn != value) {
				isOn = value;
				if (OnToggle != null) {
					OnToggle(this);
				}
			}
		}
	}

	public bool IsInToggleGroup {
		get { return isInToggleGroup; }
		set { isInToggleGroup = value; }
	}

	void OnEnable() {
		uiItem.OnClick -= ButtonClick;
		uiItem.OnClick += ButtonClick;
	}

	void OnDisable() {
		uiItem.OnClick -= ButtonClick;
	}

	void ButtonClick() {
		if (!isOn || !isInToggleGroup) {
			IsOn = !IsOn;
		}
	}
}

// Keeps exactly one of its toggle buttons on (or none, index -1) and reports changes.
public class tk2dUIToggleButtonGroup : MonoBehaviour {
	tk2dUIToggleButton[] toggleBtns = new tk2dUIToggleButton[0];
	int selectedIndex;
	tk2dUIToggleButton selectedToggleButton;

	public event Action<tk2dUIToggleButtonGroup> OnChange;

	public tk2dUIToggleButton[] ToggleBtns {
		get { return toggleBtns; }
	}

	public int SelectedIndex {
		get { return selectedIndex; }
		set {
			if (selectedIndex != value) {
				selectedIndex = value;
				SetToggleButtonUsingSelectedIndex();
			}
		}
	}

	public tk2dUIToggleButton SelectedToggleButton {
		get { return selectedToggleButton; }
		set { ButtonToggle(value); }
	}

	void Awake() {
		Setup();
	}

	void Setup() {
		foreach (tk2dUIToggleButton btn in toggleBtns) {
			btn.IsInToggleGroup = true;
			btn.IsOn = false;
			btn.OnToggle += ButtonToggle;
		}
		SetToggleButtonUsingSelectedIndex();
	}

	// Replaces the group's buttons; the selected index is applied to the new set.
	public void AddNewToggleButtons(tk2dUIToggleButton[] newToggleBtns) {
		foreach (tk2dUIToggleButton btn in toggleBtns) {
			btn.IsInToggleGroup = false;
			btn.OnToggle -= ButtonToggle;
		}
		toggleBtns = newToggleBtns;
		Setup();
	}

	void SetToggleButtonUsingSelectedIndex() {
		if (selectedIndex >= 0 && selectedIndex < toggleBtns.Length) {
			toggleBtns[selectedIndex].IsOn = true;
		} else {
			selectedIndex = -1;
			ButtonToggle(null);
		}
	}

	void ButtonToggle(tk2dUIToggleButton toggleButton) {
		if (toggleButton == null || toggleButton.IsOn) {
			foreach (tk2dUIToggleButton btn in toggleBtns) {
				if (btn != toggleButton) {
					btn.IsOn = false;
				}
			}
			if (toggleButton != selectedToggleButton) {
				selectedToggleButton = toggleButton;
				selectedIndex = Array.IndexOf(toggleBtns, toggleButton);
				if (OnChange != null) {
					OnChange(this);
				}
			}
		}
	}
}

// A button that shows up, down and hover states from its item's events.
public class tk2dUIUpDownHoverButton : tk2dUIBaseItemControl {
	bool isDown;
	bool isHover;

	void OnEnable() {
		uiItem.OnDown -= ButtonDown;
		uiItem.OnDown += ButtonDown;
		uiItem.OnUp -= ButtonUp;
		uiItem.OnUp += ButtonUp;
		uiItem.OnHoverOver -= ButtonHoverOver;
		uiItem.OnHoverOver += ButtonHoverOver;
		uiItem.OnHoverOut -= ButtonHoverOut;
		uiItem.OnHoverOut += ButtonHoverOut;
	}

	void OnDisable() {
		uiItem.OnDown -= ButtonDown;
		uiItem.OnUp -= ButtonUp;
		uiItem.OnHoverOver -= ButtonHoverOver;
		uiItem.OnHoverOut -= ButtonHoverOut;
	}

	void ButtonDown() {
		isDown = true;
	}

	void ButtonUp() {
		isDown = false;
	}

	void ButtonHoverOver() {
		isHover = true;
	}

	public void ButtonHoverOut() {
		isHover = false;
	}

	// Back to the plain up look, neither pressed nor hovered.
	public void RevertToUpState() {
		isDown = false;
		isHover = false;
	}
}
