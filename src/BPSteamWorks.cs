using System.Collections.Generic;
using Steamworks;
using UnityEngine;

/// <summary>
/// The game's achievement hooks. The game decides when a condition is met; unlocking goes to the
/// Steam client, and nothing is sent while Steam is not running (SteamManager.Initialized false).
/// </summary>
public static class BPSteamWorks
{
	private const string STAT_UNIQUE_PRODUCTS = "unique_products";

	/// <summary>
	/// Achievement per count of different products sold, in ascending order.
	/// </summary>
	private static int[] UNIQUE_PRODUCT_COUNTS = new int[] { 1, 10, 50 };
	private static string[] UNIQUE_PRODUCT_ACHIEVEMENTS = new string[] { "PRODUCTS_1", "PRODUCTS_10", "PRODUCTS_50" };

	private static Dictionary<Drug.Type, string> FORM_ACHIEVEMENTS = new Dictionary<Drug.Type, string>() {
		{ Drug.Type.PILL, "FIRST_PILL" },
		{ Drug.Type.CREAM, "FIRST_CREAM" },
		{ Drug.Type.SACHET, "FIRST_SACHET" },
		{ Drug.Type.SYRINGE, "FIRST_SYRINGE" }
	};

	/// <summary>
	/// Cures in one product for MULTI_CURE, and the level of a top cure (levels count from 0).
	/// </summary>
	private const int MULTI_CURE_COUNT = 3;
	private const int TOP_CURE_LEVEL = 4;

	private static int uniqueProducts = 0;

	/// <summary>
	/// Runs once at launch, after the SteamManager object is made. Fetches the stats kept by Steam.
	/// </summary>
	public static void Start() {
		if (SteamManager.Initialized) {
			SteamUserStats.RequestCurrentStats();
		}
	}

	/// <summary>
	/// Runs when a game has been set up. A loaded game may already meet a map condition.
	/// </summary>
	public static void OnGameStart() {
		if (SteamManager.Initialized) {
			SteamUserStats.GetStat(STAT_UNIQUE_PRODUCTS, out uniqueProducts);
		}
		CheckBoughtEveryPlot3x3OrBigger();
	}

	/// <summary>
	/// Runs at the first sale of each of the player's products: counts the product, then looks at
	/// what it cures, its side effects and its form.
	/// </summary>
	public static void CheckProductBasedAchievements(List<Effect> activeEffects, Drug.Type type) {
		uniqueProducts++;
		if (SteamManager.Initialized) {
			SteamUserStats.SetStat(STAT_UNIQUE_PRODUCTS, uniqueProducts);
		}
		for (int i = 0; i < UNIQUE_PRODUCT_COUNTS.Length; i++) {
			if (uniqueProducts >= UNIQUE_PRODUCT_COUNTS[i]) {
				Unlock(UNIQUE_PRODUCT_ACHIEVEMENTS[i]);
			}
		}

		int cures = 0;
		int sideEffects = 0;
		foreach (Effect e in activeEffects) {
			if (e.level >= 0) {
				cures++;
				if (e.level >= TOP_CURE_LEVEL) {
					Unlock("TOP_CURE");
				}
			} else {
				sideEffects++;
			}
		}
		if (cures >= MULTI_CURE_COUNT) {
			Unlock("MULTI_CURE");
		}
		if (cures > 0 && sideEffects == 0) {
			Unlock("NO_SIDE_EFFECTS");
		}

		if (FORM_ACHIEVEMENTS.ContainsKey(type)) {
			Unlock(FORM_ACHIEVEMENTS[type]);
		}
		Store();
	}

	/// <summary>
	/// A custom game started with both random starting research and random disabled research.
	/// </summary>
	public static void RollingTheDice() {
		Unlock("ROLLING_THE_DICE");
		Store();
	}

	/// <summary>
	/// Every plot of a map at least 3 by 3 buildings has been bought.
	/// </summary>
	public static void CheckBoughtEveryPlot3x3OrBigger() {
		GameState game = SingletonPrefab<Backbone>.instance.currentGame;
		if (game.map.sizeX >= 3 && game.map.sizeZ >= 3 && game.map.IsAllPlotsPurchased()) {
			Unlock("BOUGHT_EVERY_PLOT");
			Store();
		}
	}

	private static void Unlock(string achievement) {
		if (SteamManager.Initialized) {
			SteamUserStats.SetAchievement(achievement);
		}
	}

	private static void Store() {
		if (SteamManager.Initialized) {
			SteamUserStats.StoreStats();
		}
	}
}
