using UnityEngine;

/// <summary>
/// Inspector control of a sequencer: picks the concentration the machine sets, from its spec's
/// chooseConc list. The choice is the machine's dropdownValue.
/// </summary>
public class SequencerDropdown : MachineDropdown {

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
		// Selecting through the list runs the item's callback, so a machine without a valid
		// choice yet takes the first one.
		Fill(options, "&sequencerconc>", Mathf.Max(System.Array.LastIndexOf(options, machine.dropdownValue), 0));
	}
}
