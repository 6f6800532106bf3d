// Stand-in for 2D Toolkit (tk2d): the UI controls built on a tk2dUIItem: tk2dUIBaseItemControl,
// tk2dUIToggleButton, tk2dUIToggleButtonGroup (with tk2dUIToggleButtonList, its ToggleBtns) and
// tk2dUIUpDownHoverButton.
//
// Placeholder rule (a placeholder answers what is asked of it with a blank): a toggle group
// on a placeholder whose buttons the code has never given it (AddNewToggleButtons) stands for one whose
// buttons were set in the editor. Asked for a button it lacks (ToggleBtns[i], or SelectedIndex = i with
// i >= 0), it makes blank toggle-button children ("ToggleButton0", "ToggleButton1", ...) up to that
// index, as members of the group. Groups the code fills (AddNewToggleButtons) never grow by themselves.
using System;
using System.Collections;
using System.Collections.Generic;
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

	public bool IsInToggleGroup { get; set; }

	void OnEnable() {
		uiItem.OnClick -= ButtonClick;
		uiItem.OnClick += ButtonClick;
	}

	void OnDisable() {
		uiItem.OnClick -= ButtonClick;
	}

	void ButtonClick() {
		if (!isOn || !IsInToggleGroup) {
			IsOn = !IsOn;
		}
	}
}

// The group's buttons as the code reads them: by index and in a foreach (the engine's is an
// array; here reading an index goes through the group, so a placeholder group can answer it).
public struct tk2dUIToggleButtonList : IEnumerable<tk2dUIToggleButton> {
	readonly tk2dUIToggleButtonGroup group;

	internal tk2dUIToggleButtonList(tk2dUIToggleButtonGroup group) {
		this.group = group;
	}

	public tk2dUIToggleButton this[int index] {
		get { return group.ButtonAt(index); }
	}

	public IEnumerator<tk2dUIToggleButton> GetEnumerator() {
		return ((IEnumerable<tk2dUIToggleButton>)group.buttons).GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}
}

// Keeps exactly one of its toggle buttons on (or none, index -1) and reports changes. See the
// placeholder rule at the top of this file. A null field of this type on a placeholder's component is
// filled with a blank group (EditorLinked, see GameObject).
[EditorLinked]
public class tk2dUIToggleButtonGroup : MonoBehaviour {
	tk2dUIToggleButton[] toggleBtns = new tk2dUIToggleButton[0];
	int selectedIndex;
	tk2dUIToggleButton selectedToggleButton;
	// True once the code has given the group its buttons.
	bool buttonsFromCode;

	public event Action<tk2dUIToggleButtonGroup> OnChange;

	public tk2dUIToggleButtonList ToggleBtns {
		get { return new tk2dUIToggleButtonList(this); }
	}

	internal tk2dUIToggleButton[] buttons {
		get { return toggleBtns; }
	}

	public int SelectedIndex {
		get { return selectedIndex; }
		set {
			if (selectedIndex != value) {
				if (value >= 0) {
					MakeBlankButtonsUpTo(value);
				}
				selectedIndex = value;
				SetToggleButtonUsingSelectedIndex();
			}
		}
	}

	public tk2dUIToggleButton SelectedToggleButton {
		get { return selectedToggleButton; }
		set { ButtonToggle(value); }
	}

	internal tk2dUIToggleButton ButtonAt(int index) {
		MakeBlankButtonsUpTo(index);
		return toggleBtns[index];
	}

	// The placeholder rule: blank member buttons up to index, on a placeholder group the code hasn't filled.
	void MakeBlankButtonsUpTo(int index) {
		if (!gameObject.isPlaceholder || buttonsFromCode || index < toggleBtns.Length) {
			return;
		}
		tk2dUIToggleButton[] grown = new tk2dUIToggleButton[index + 1];
		Array.Copy(toggleBtns, grown, toggleBtns.Length);
		for (int i = toggleBtns.Length; i <= index; i++) {
			grown[i] = transform.Find("ToggleButton" + i).GetComponent<tk2dUIToggleButton>();
			Join(grown[i]);
		}
		toggleBtns = grown;
	}

	void Awake() {
		Setup();
	}

	void Setup() {
		foreach (tk2dUIToggleButton btn in toggleBtns) {
			Join(btn);
		}
		SetToggleButtonUsingSelectedIndex();
	}

	// Makes the button a member, off until the group turns it on.
	void Join(tk2dUIToggleButton btn) {
		btn.IsInToggleGroup = true;
		btn.IsOn = false;
		btn.OnToggle += ButtonToggle;
	}

	// Replaces the group's buttons; the selected index is applied to the new set.
	public void AddNewToggleButtons(tk2dUIToggleButton[] newToggleBtns) {
		foreach (tk2dUIToggleButton btn in toggleBtns) {
			btn.IsInToggleGroup = false;
			btn.OnToggle -= ButtonToggle;
		}
		buttonsFromCode = true;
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

// A button that shows up, down and hover states from its item's events. Nothing is drawn here, so
// there is no look to change.
public class tk2dUIUpDownHoverButton : tk2dUIBaseItemControl {
	public void ButtonHoverOut() {
	}

	// Back to the plain up look, neither pressed nor hovered.
	public void RevertToUpState() {
	}
}
