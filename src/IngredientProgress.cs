using UnityEngine;

/// <summary>
/// One company's exploration of one ingredient, saved by its number n. progress is -1 while no
/// expedition has been sent, counts up while exploring, and the ingredient is discovered once it
/// passes GetPrecision(). upgradeLevel counts the discounts bought since.
/// </summary>
public class IngredientProgress
{
	private const int PRECISION = 1000;

	public int n;
	public int progress;
	public int upgradeLevel;

	public IngredientProgress() {
	}

	public IngredientProgress(DrugSpec spec) {
		n = spec.ingredientNumber;
		progress = 0;
	}

	/// <summary>
	/// Progress a whole expedition needs.
	/// </summary>
	public static int GetPrecision() {
		return PRECISION;
	}

	public DrugSpec GetDrugSpec() {
		return SingletonPrefab<Backbone>.instance.currentGame.ingredientsByNumber[n];
	}

	public bool IsDiscovered() {
		return progress > PRECISION;
	}

	/// <summary>
	/// Share of the expedition done, from 0 to 1.
	/// </summary>
	public float GetProgressFloat() {
		return Mathf.Min(1f, Mathf.Max(0f, progress / (float)PRECISION));
	}

	/// <summary>
	/// Adds a tick's exploration and returns true once the ingredient is discovered.
	/// </summary>
	public bool Increment(int amount) {
		progress += amount;
		return IsDiscovered();
	}
}
