/*
 * Init adds the three choices, each click storing its mode in newDisplay, then marks the current
 * mode as selected: fullscreen at index 0, otherwise windowed at index 1.
 */
using UnityEngine;

/// <summary>
/// Fullscreen, windowed or borderless. The choice is held in newDisplay until the options dialog
/// applies it; NOT_SET keeps the current mode.
/// </summary>
public class DisplayDropDown : BigPharmaBase {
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
	public enum Display {
		FULLSCREEN,
		WINDOWED,
		BORDERLESS,
		NOT_SET
	}
	[HideInInspector] public Display newDisplay = Display.NOT_SET;

	public void Init() {
		dropDownList.AddItem(SS("&fullscreen>"), delegate() {
			newDisplay = Display.FULLSCREEN;
		});
		dropDownList.AddItem(SS("&windowed>"), delegate() {
			newDisplay = Display.WINDOWED;
		});
		dropDownList.AddItem(SS("&borderless>"), delegate() {
			newDisplay = Display.BORDERLESS;
		});
		if(Screen.fullScreen) {
			dropDownList.selectedText.text = SS("&fullscreen>");
			dropDownList.toggleGroup.SelectedIndex = 0;
		} else {
			dropDownList.selectedText.text = SS("&windowed>");
			dropDownList.toggleGroup.SelectedIndex = 1;
		}
		dropDownList.SetVisibleItems(3);
		dropDownList.Dismiss();
		// Reset last so that newDisplay stays NOT_SET after setup, whatever the lines above
		// triggered; only a later click by the player sets a mode for the options dialog to apply.
		newDisplay = Display.NOT_SET;
	}
}
