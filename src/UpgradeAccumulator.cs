using UnityEngine;

/// <summary>
/// Upgrade points a company earns from idle staff. Progress builds up tick by tick and turns into
/// a point every PROGRESS_PER_POINT; the points are spent on research or ingredient upgrades.
/// </summary>
public class UpgradeAccumulator
{
	/// <summary>
	/// Progress one idle worker adds in a day at accrual speed 1, and progress per point: one idle
	/// worker earns a point in 100 days.
	/// </summary>
	private const int PROGRESS_PER_WORKER = 10;
	private const int PROGRESS_PER_POINT = 1000;

	public int availableUpgradePoints;
	public int progress;

	public UpgradeAccumulator() {
	}

	/// <summary>
	/// A day's progress from n idle workers of the type, scaled by the game's accrual speed for
	/// that type.
	/// </summary>
	public static int GetUpgradeProgress(WorkforceType type, int n) {
		GameSettings settings = SingletonPrefab<Backbone>.instance.currentGame.gameSettings;
		double speed = type == WorkforceType.EXPLORER ? settings.explorationAccrualSpeed : settings.researchAccrualSpeed;
		return Mathf.RoundToInt((float)(n * PROGRESS_PER_WORKER * speed));
	}

	public void AddProgress(int p) {
		progress += p;
		while (progress >= PROGRESS_PER_POINT) {
			progress -= PROGRESS_PER_POINT;
			availableUpgradePoints++;
		}
	}
}
