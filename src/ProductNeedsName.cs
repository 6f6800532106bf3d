/*
 * A drop-down for what happens when a product needs a name: wait for the user, auto-pause and
 * focus, or auto-name. Init adds three items in that order and preselects the entry for
 * control.whenProductNeedsName. ApplyChanges saves the pending choice as 0, 1 or 2.
 */
using UnityEngine;

public class ProductNeedsName : BigPharmaBase {
	DropDownList _dropDownList;
	public DropDownList dropDownList {
		get {
			if(_dropDownList == null) {
                _dropDownList = backbone.CreateDropDownList();
                // Built on first access and swapped into the placeholder's place. This list sits
                // on the gameplay page, so unlike the controls-page lists it gets no UI parent.
                _dropDownList.gameObject.SwapForPlaceholder(transform.Find("DropDownPlaceholder").gameObject);
			}
			return _dropDownList;
		}
	}
	public enum Value {
        WAIT_FOR_USER,
        AUTO_PAUSE,
        AUTO_NAME,
        NOT_SET
	}
    [HideInInspector] public Value newValue;

	public void Init() {
		dropDownList.AddItem(SS("&waitforuser>"), delegate() {
            newValue = Value.WAIT_FOR_USER;
		});
        dropDownList.AddItem(SS("&autopauseandfocus>"), delegate() {
            newValue = Value.AUTO_PAUSE;
        });
        dropDownList.AddItem(SS("&autoname>"), delegate() {
            newValue = Value.AUTO_NAME;
        });
        // 0 selects index 0 and 1 selects index 1. Any other stored value, not only 2, shows "auto
        // name".
        int pn = backbone.control.whenProductNeedsName;
        if(pn == 0) {
            dropDownList.selectedText.text = SS("&waitforuser>");
            dropDownList.toggleGroup.SelectedIndex = 0;
        } else if(pn == 1) {
            dropDownList.selectedText.text = SS("&autopauseandfocus>");
            dropDownList.toggleGroup.SelectedIndex = 1;
        } else {
            dropDownList.selectedText.text = SS("&autoname>");
            dropDownList.toggleGroup.SelectedIndex = 2;
        }
        dropDownList.SetVisibleItems(3);
        dropDownList.Dismiss();
        // Cleared after the preselection, so showing the current value never counts as a user
        // choice.
        newValue = Value.NOT_SET;
	}
    public void ApplyChanges() {
        // The saved numbers are the same 0, 1 and 2 that Init reads back. NOT_SET leaves the
        // setting untouched.
        if(newValue == Value.WAIT_FOR_USER) {
            backbone.control.SetProductNeedsName(0);
        } else if(newValue == Value.AUTO_PAUSE) {
            backbone.control.SetProductNeedsName(1);
        } else if(newValue == Value.AUTO_NAME) {
            backbone.control.SetProductNeedsName(2);
        }
    }
}
