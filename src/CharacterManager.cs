using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the character layers (the workers drawn at machines) of the factory floor. Equipment
/// unregisters its character layers when it is removed.
/// </summary>
public class CharacterManager : BigPharmaBase {

	private List<EquipmentLayer> characters = new List<EquipmentLayer>();

	public void RegisterCharacter(EquipmentLayer layer) {
		if (!characters.Contains(layer)) {
			characters.Add(layer);
		}
	}

	public void UnregisterCharacter(EquipmentLayer layer) {
		characters.Remove(layer);
	}
}
