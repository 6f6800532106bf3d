/*
 * A drop-down that chooses which mouse button pans the view: right, middle or none. Init fills the
 * list, shows the current setting and resets the pending choice. ApplyChanges writes only a choice
 * the user actually made, storing right as 1, middle as 2 and none as -1.
 */
using UnityEngine;

public class PanMouseButton : BigPharmaBase {
	DropDownList _dropDownList;
	public DropDownList dropDownList {
		get {
			// Created on first access, which happens in Init, and put in place of the
			// "DropDownPlaceholder" child.
			if(_dropDownList == null) {
                _dropDownList = backbone.CreateDropDownList();
                _dropDownList.gameObject.SwapForPlaceholder(transform.Find("DropDownPlaceholder").gameObject);
			}
			return _dropDownList;
		}
	}
	public enum Value {
        RIGHT,
        MIDDLE,
        NONE,
		NOT_SET
	}
    /// <summary>
    /// Set by the item callbacks when the user picks an entry. Init resets it to NOT_SET.
    /// </summary>
    [HideInInspector] public Value newValue;

	public void Init(tk2dUIItem parent) {
		dropDownList.AddItem(SS("&right>"), delegate() {
            newValue = Value.RIGHT;
		});
        dropDownList.AddItem(SS("&middle>"), delegate() {
            newValue = Value.MIDDLE;
		});
        dropDownList.AddItem(SS("&none>"), delegate() {
            newValue = Value.NONE;
		});
        // The stored button number is mapped onto item order: 1 selects index 0 (right), 2 selects
        // index 1 (middle), and any other value, including -1, selects index 2 (none).
        int panButton = backbone.control.panButton;
        if(panButton == 1) {
            dropDownList.selectedText.text = SS("&right>");
            dropDownList.toggleGroup.SelectedIndex = 0;
        } else if(panButton == 2) {
            dropDownList.selectedText.text = SS("&middle>");
            dropDownList.toggleGroup.SelectedIndex = 1;
        } else {
            dropDownList.selectedText.text = SS("&none>");
            dropDownList.toggleGroup.SelectedIndex = 2;
        }
        dropDownList.SetVisibleItems(3);
        // Parented to the UI item passed in, which the options dialog supplies as its controls
        // scroller.
        dropDownList.SetUIParent(parent);
        dropDownList.Dismiss();
        // Reset last, so nothing is applied unless the user picks an item after Init.
        newValue = Value.NOT_SET;
	}
    public void ApplyChanges() {
        // NOT_SET matches no branch, so the stored pan button is left unchanged.
        if(newValue == Value.RIGHT) {
            backbone.control.SetPanButton(1);
        } else if(newValue == Value.MIDDLE) {
            backbone.control.SetPanButton(2);
        } else if(newValue == Value.NONE) {
            backbone.control.SetPanButton(-1);
        }
    }
}
