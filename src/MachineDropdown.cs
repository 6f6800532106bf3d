using UnityEngine;

/// <summary>
/// Base of the inspector dropdowns that set a machine's dropdownValue (the shaker's rotations, the
/// sequencer's concentration).
/// </summary>
public abstract class MachineDropdown : BigPharmaBase {

	protected Machine machine;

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
	/// One item per value, shown through the string code; picking one makes it the machine's
	/// dropdownValue. Item selected is selected through the list, which runs its callback.
	/// </summary>
	protected void Fill(int[] values, string code, int selected) {
		dropDownList.Clear();
		foreach (int value in values) {
			int v = value;
			dropDownList.AddItem(SS(code, v.ToString()), () => {
				machine.dropdownValue = v;
			});
		}
		dropDownList.SetVisibleItems(values.Length);
		dropDownList.ManuallySelectIndex(selected);
		dropDownList.toggleGroup.SelectedIndex = selected;
		dropDownList.Dismiss();
	}
}
