/*
 * A drop-down listing every resolution in the store's availableResolutions and preselecting the
 * one matching the current screen size. Picking an entry stores it in newResolution, which the
 * options dialog reads when applying changes. Null means no change.
 */
using UnityEngine;

public class ResolutionDropDown : BigPharmaBase {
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
    [HideInInspector] public AvailableResolution newResolution;

	public void Init() {
	    for(int i = 0; i < backbone.store.availableResolutions.Count; i++) {
            AvailableResolution resolution = backbone.store.availableResolutions[i];
			// The lambda captures resolution, which is declared inside the loop, so each item
			// keeps its own entry. Capturing i would give every item the final value.
			dropDownList.AddItem(resolution.w + " x " + resolution.h, delegate() {
				ChooseResolution(resolution);
			});
            // If no listed resolution matches the screen size, the toggle group's selected index
            // is not set here. The header text still shows the current size.
            if(resolution.w == backbone.screenWidth && resolution.h == backbone.screenHeight) dropDownList.toggleGroup.SelectedIndex = i;
		}
		dropDownList.SetVisibleItems(10);
        dropDownList.selectedText.text = "" + backbone.screenWidth + " x " + backbone.screenHeight;
        dropDownList.Dismiss();
        // Reset after the list is built, so the initial selection does not count as a choice.
        newResolution = null;
	}

	private void ChooseResolution(AvailableResolution r) {
        newResolution = r;
	}
}
