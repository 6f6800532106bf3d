using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps at most one drug button per floor cell. Equipment asks for a button on every movement
/// tick while a drug is held up, so a live button at the cell is reused rather than stacked.
/// </summary>
public class DrugButtonManager : BigPharmaBase {

	private Dictionary<Coord, DrugButton> buttonByCoord = new Dictionary<Coord, DrugButton>();

	/// <summary>
	/// owner is what the button belongs to (the message bubble or the drug itself): when it is
	/// destroyed the button goes too. iconScale shrinks icons drawn larger than a button, such as a
	/// machine picture.
	/// </summary>
	public DrugButton CreateDrugButton(Drug drug, MonoBehaviour owner, Coord coord, string iconSprite, Color color, Action onClick, float iconScale = 1f) {
		DrugButton button;
		if (!buttonByCoord.TryGetValue(coord, out button) || button == null) {
			button = backbone.CreateDrugButton();
			buttonByCoord[coord] = button;
		}
		button.SetDrugBubble(drug, owner, coord, iconSprite, color, onClick, iconScale);
		return button;
	}
}
