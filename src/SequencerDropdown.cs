using UnityEngine;

/// <summary>
/// Inspector control of a sequencer: picks the concentration the machine sets, from its spec's
/// chooseConc list. The choice is the machine's dropdownValue.
/// </summary>
public class SequencerDropdown : BigPharmaBase {

	private Machine machine;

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
	/// The inspector calls this every frame; the list is only rebuilt when the machine changes,
	/// so an open list stays open.
	/// </summary>
	public void Init(Machine machine) {
		if (this.machine == machine) {
			return;
		}
		this.machine = machine;

		int[] options = machine.equipmentSpec.processor.chooseConc;
		dropDownList.Clear();
		int selected = 0;
		for (int i = 0; i < options.Length; i++) {
			int value = options[i];
			dropDownList.AddItem(SS("&sequencerconc>", value.ToString()), () => {
				this.machine.dropdownValue = value;
			});
			if (value == machine.dropdownValue) {
				selected = i;
			}
		}
		dropDownList.SetVisibleItems(options.Length);
		// Selecting through the list runs the item's callback, so a machine without a valid
		// choice yet takes the first one.
		dropDownList.ManuallySelectIndex(selected);
		dropDownList.toggleGroup.SelectedIndex = selected;
		dropDownList.Dismiss();
	}
}
