/*
 * An on/off drop-down for rotating with the mouse wheel. Init preselects the current
 * control.rotateWithMouseWheel value and clears the pending choice. ApplyChanges writes true or
 * false only when the user picked an entry.
 */
using UnityEngine;

public class RotateMouseWheel : BigPharmaBase {
	DropDownList _dropDownList;
	public DropDownList dropDownList {
		get {
			if(_dropDownList == null) {
                _dropDownList = backbone.CreateDropDownList();
                _dropDownList.gameObject.SwapForPlaceholder(transform.Find("DropDownPlaceholder").gameObject);
			}
			return _dropDownList;
		}
	}
	public enum Value {
        ON,
        OFF,
		NOT_SET
	}
    [HideInInspector] public Value newValue;

	public void Init(tk2dUIItem parent) {
		dropDownList.AddItem(SS("&on>"), delegate() {
            newValue = Value.ON;
		});
        dropDownList.AddItem(SS("&off>"), delegate() {
            newValue = Value.OFF;
		});
        // true maps to index 0 (on) and false to index 1 (off), matching the order the items were
        // added above.
        bool rotate = backbone.control.rotateWithMouseWheel;
        if(rotate) {
            dropDownList.selectedText.text = SS("&on>");
            dropDownList.toggleGroup.SelectedIndex = 0;
        } else {
            dropDownList.selectedText.text = SS("&off>");
            dropDownList.toggleGroup.SelectedIndex = 1;
        }
        dropDownList.SetVisibleItems(2);
        // Given the scroller item as its UI parent, like the other controls-page widgets.
        dropDownList.SetUIParent(parent);
        dropDownList.Dismiss();
        newValue = Value.NOT_SET;
	}
    public void ApplyChanges() {
        // NOT_SET matches neither branch, so the stored setting stays as it was.
        if(newValue == Value.ON) {
            backbone.control.SetRotateWithMouseWheel(true);
        } else if(newValue == Value.OFF) {
            backbone.control.SetRotateWithMouseWheel(false);
        }
    }
}
