using UnityEngine;

/// <summary>
/// On/off dropdown for running the game while its window is in the background. The choice is
/// held in newValue until the options dialog applies it.
/// </summary>
public class RunInBackground : BigPharmaBase {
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

	public void Init() {
		dropDownList.AddItem(SS("&on>"), delegate() {
			newValue = Value.ON;
		});
		dropDownList.AddItem(SS("&off>"), delegate() {
			newValue = Value.OFF;
		});
		if(Application.runInBackground) {
			dropDownList.selectedText.text = SS("&on>");
			dropDownList.toggleGroup.SelectedIndex = 0;
		} else {
			dropDownList.selectedText.text = SS("&off>");
			dropDownList.toggleGroup.SelectedIndex = 1;
		}
		dropDownList.SetVisibleItems(2);
		dropDownList.Dismiss();
		// Reset after building, so nothing is written unless an item was picked.
		newValue = Value.NOT_SET;
	}
}
