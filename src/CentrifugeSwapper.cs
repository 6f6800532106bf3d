using UnityEngine;

/// <summary>
/// Inspector control of a centrifuge: one switch per effect slot. A slot that is switched on swaps
/// its effect between the two drugs (the machine's swapPositions).
/// </summary>
public class CentrifugeSwapper : BigPharmaBase {

	private const int N_SLOTS = 4;

	private Machine machine;
	private tk2dSlicedSprite[] backgrounds;

	private static Color ON_COLOR = new Color(0.6f, 1f, 0.6f, 1f);

	private void Awake() {
		backgrounds = new tk2dSlicedSprite[N_SLOTS];
		for (int i = 0; i < N_SLOTS; i++) {
			int slot = i;
			Transform slotSwitch = transform.Find("Slot" + i);
			slotSwitch.GetComponent<tk2dUIItem>().OnClick += () => Flip(slot);
			backgrounds[i] = slotSwitch.Find("Background").GetComponent<tk2dSlicedSprite>();
		}
	}

	/// <summary>
	/// Called every frame by the inspector: keeps the switches showing the machine's slots.
	/// </summary>
	public void Init(Machine machine) {
		this.machine = machine;
		if (machine.swapPositions == null) {
			machine.swapPositions = new bool[N_SLOTS];
		}
		for (int i = 0; i < N_SLOTS; i++) {
			backgrounds[i].color = machine.swapPositions[i] ? ON_COLOR : Color.white;
		}
	}

	private void Flip(int slot) {
		machine.swapPositions[slot] = !machine.swapPositions[slot];
		backbone.soundBox.PlaySound("dropdown_select");
	}
}
