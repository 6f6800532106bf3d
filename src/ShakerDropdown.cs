using UnityEngine;

/// <summary>
/// Inspector control of a shaker: how many slots it turns the effects by, from 1 up to what the
/// player's research allows ("shakerRotations"). The choice is the machine's dropdownValue.
/// </summary>
public class ShakerDropdown : BigPharmaBase {

	private Machine machine;
	private int nOptions;

	private DropDownList _dropDownList;
	public DropDownList dropDownList {
		get {
			if (_dropDownList == null) {
				_dropDownList = backbone.CreateDropDownList();
				_dropDownList.gameObject.SwapForPlaceholder(transform.Find("DropDownPlaceholder").gameObject);
			}
			return _dropDownList;
		}
	}

	/// <summary>
	/// The inspector calls this every frame; the list is only rebuilt when the machine or the
	/// number of rotations researched changes.
	/// </summary>
	public void Init(Machine machine) {
		int rotations = backbone.currentGame.playerResearch.GetIntValuesById("shakerRotations");
		if (this.machine == machine && nOptions == rotations) {
			return;
		}
		this.machine = machine;
		nOptions = rotations;

		dropDownList.Clear();
		for (int i = 1; i <= rotations; i++) {
			int value = i;
			dropDownList.AddItem(SS("&shakerrotations>", value.ToString()), () => {
				this.machine.dropdownValue = value;
			});
		}
		dropDownList.SetVisibleItems(rotations);
		// Out of range (a new machine holds 0) selects one rotation.
		int selected = Mathf.Clamp(machine.dropdownValue, 1, rotations) - 1;
		dropDownList.ManuallySelectIndex(selected);
		dropDownList.toggleGroup.SelectedIndex = selected;
		dropDownList.Dismiss();
	}
}
