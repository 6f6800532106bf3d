using UnityEngine;

/// <summary>
/// Inspector control of a shaker: how many slots it turns the effects by, from 1 up to what the
/// player's research allows ("shakerRotations"). The choice is the machine's dropdownValue.
/// </summary>
public class ShakerDropdown : MachineDropdown {

	private int nOptions;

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

		int[] values = new int[rotations];
		for (int i = 0; i < rotations; i++) {
			values[i] = i + 1;
		}
		// Out of range (a new machine holds 0) selects one rotation.
		Fill(values, "&shakerrotations>", Mathf.Clamp(machine.dropdownValue, 1, rotations) - 1);
	}
}
