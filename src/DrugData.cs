using System;
using UnityEngine;

/// <summary>
/// What a drug is: four effect slots, its form and concentration, what it has cost so far and
/// how many units are packed together (0 when it is not packed).
/// </summary>
public class DrugData : ICloneable
{
	public Effect[] effects;
	public Drug.Type type;
	public int concentration;
	public int rawCost;
	public int processCost;
	public int nPacked;

	public DrugData() {
		effects = new Effect[4];
	}

	public DrugData(Effect[] effects, Drug.Type type, int concentration) {
		this.effects = effects;
		this.type = type;
		this.concentration = concentration;
	}

	public DrugData(Effect[] effects, Drug.Type type, int concentration, int rawCost, int processCost, int nPacked) {
		this.effects = effects;
		this.type = type;
		this.concentration = concentration;
		this.rawCost = rawCost;
		this.processCost = processCost;
		this.nPacked = nPacked;
	}

	/// <summary>
	/// The copy has its own effects array, so a machine can change one without the other.
	/// </summary>
	public object Clone() {
		DrugData copy = (DrugData)MemberwiseClone();
		copy.effects = (Effect[])effects.Clone();
		return copy;
	}

	/// <summary>
	/// Sale value for the given company: one unit's value times the units packed, at least one.
	/// </summary>
	public int GetCombinedValue(string player) {
		return Drug.CalculateCombinedValue(type, effects, concentration, player) * Mathf.Max(1, nPacked);
	}
}
