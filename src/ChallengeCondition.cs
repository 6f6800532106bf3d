/*
 * Describes one challenge goal and answers queries about it against the live game reached through
 * SingletonPrefab<Backbone>.instance: short text, hover text, a progress fraction, a rating,
 * deadlines and raw values. The goal kind is picked by which field is set. Each method walks the
 * fields in a fixed order and answers for the first one that is non-null, positive or true. Tiered
 * kinds hold an array of thresholds, one per rating step, while single-target kinds score only 0
 * or 3. Nothing is cached, so each call re-reads game state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// With more than one goal field set, methods can answer for different fields, because their check
/// order differs: operatingProfit comes after productLevel in GetText but before it in GetProgress,
/// and minCureRating and totalProducts swap places the same way.
/// </summary>
public class ChallengeCondition
{
	/// <summary>
	/// Names nine of the goal fields as strings; cureTreated, cureSupplied, researchUpgrades,
	/// cureDemand, noSideEffects and singleProductRevenue are not in it.
	/// </summary>
	public static List<string> CHALLENGE_CONDITION_TYPES = new List<string>() { "totalRevenue", "operatingProfit", "beforeYears", "productProfit", "productValue", "productLevel", "minCureRating", "totalProducts", "noLoan" };

	/// <summary>
	/// Revenue thresholds, one per rating step; GetText shows only element 0, while GetProgress
	/// divides by the last element.
	/// </summary>
	public int[] totalRevenue;
	public int[] operatingProfit;
	/// <summary>
	/// Deadlines in years, turned into ticks through TickManager.GetTickNumberFromYears; element 0
	/// is the deadline that ends the game, and the hover text labels index 1 as expert and index 2
	/// as master.
	/// </summary>
	public int[] beforeYears;
	public ConditionIdValue cureTreated;
	public ConditionIdValue cureSupplied;
	public ConditionHowManyValue productProfit;
	public ConditionHowManyValue productValue;
	public ConditionHowManyValue productLevel;
	/// <summary>
	/// Name of a Rating enum member, parsed with Enum.Parse on every use, so a name that matches no
	/// member throws.
	/// </summary>
	public string minCureRating;
	public int[] totalProducts;
	/// <summary>
	/// Debt ceiling, used only as the divisor in GetProgress; the goal is active when positive and
	/// rates 3 only at zero debt.
	/// </summary>
	public int noLoan;
	/// <summary>
	/// Active only when positive; the number of research upgrades to reach.
	/// </summary>
	public int researchUpgrades;
	public ConditionIdValue cureDemand;
	/// <summary>
	/// Active when true; met while the player has caused no side effects, and IsEndGame reports
	/// true once any are caused.
	/// </summary>
	public bool noSideEffects;
	public int[] singleProductRevenue;

	/// <summary>
	/// Builds the goal line from a text key and arguments through SS; tiered goals show only their
	/// first threshold. Returns the literal "Error" when no field is set.
	/// </summary>
	public string GetText(bool timeAsDate=true)
	{
		if (totalRevenue != null)
		{
			return SingletonPrefab<Backbone>.instance.SS("&totalRevenue>", new string[] { totalRevenue[0].ToString() });
		}
		if (beforeYears != null)
		{
			// A true timeAsDate shows the first deadline as a date formatted dd MMM yy; otherwise
			// the deadline is turned into a tick count and shown as a duration.
			if (timeAsDate)
			{
				return SingletonPrefab<Backbone>.instance.SS("&beforeTick>", new string[] { TickManager.GetDateFromYears(beforeYears[0]).ToString("dd MMM yy") });
			}
			else
			{
				return SingletonPrefab<Backbone>.instance.SS("&beforeTickRelative>", new string[] { TWMath.GetDurationValue(TickManager.GetTickNumberFromYears(beforeYears[0])) });
			}
		}
		if (cureTreated != null)
		{
			// The effect id is wrapped in the same &...> form as the keys and passed as an
			// argument, next to the target count.
			return SingletonPrefab<Backbone>.instance.SS("&cureTreated>", new string[] { ("&" + cureTreated.id + ">"), cureTreated.value.ToString() });
		}
		if (cureSupplied != null)
		{
			return SingletonPrefab<Backbone>.instance.SS("&cureSupplied>", new string[] { ("&" + cureSupplied.id + ">"), cureSupplied.value.ToString() });
		}
		if (productProfit != null)
		{
			// A first tier of exactly one product picks the singular key, which takes only the
			// profit bar; otherwise both count and bar are passed.
			if (productProfit.howMany[0] == 1)
			{
				return SingletonPrefab<Backbone>.instance.SS("&productProfitOne>", new string[] { productProfit.value.ToString() });
			}
			return SingletonPrefab<Backbone>.instance.SS("&productProfit>", new string[] { productProfit.howMany[0].ToString(), productProfit.value.ToString() });
		}
		if (productValue != null)
		{
            if (productValue.howMany[0] == 1)
            {
				return SingletonPrefab<Backbone>.instance.SS("&productValueOne>", new string[] { productValue.value.ToString() });
            }
			return SingletonPrefab<Backbone>.instance.SS("&productValue>", new string[] { productValue.howMany[0].ToString(), productValue.value.ToString() });
		}
		if (productLevel != null)
		{
			return SingletonPrefab<Backbone>.instance.SS("&productLevel>", new string[] { productLevel.howMany[0].ToString(), productLevel.value.ToString() });
		}
		if (operatingProfit != null)
		{
			return SingletonPrefab<Backbone>.instance.SS("&operatingProfit>", new string[] { operatingProfit[0].ToString() });
		}
		if (minCureRating != null)
		{
			// Enum.Parse throws on a string that names no Rating member;
			// ProductData.GetStringByRating turns the parsed rating into display text.
			string minRating = ProductData.GetStringByRating((Rating)Enum.Parse(typeof(Rating), minCureRating));
			return SingletonPrefab<Backbone>.instance.SS("&minCureRating>", new string[] { minRating });
		}
		if (totalProducts != null)
		{
			return SingletonPrefab<Backbone>.instance.SS("&totalProducts>", new string[] { totalProducts[0].ToString() });
		}
        // noLoan and researchUpgrades are ints, so they count as set only when above zero; zero
        // turns that goal kind off.
        if (noLoan > 0)
        {
			return SingletonPrefab<Backbone>.instance.SS("&noLoan>");
        }
		if (researchUpgrades > 0)
		{
			return SingletonPrefab<Backbone>.instance.SS("&researchUpgrades>", new string[] { researchUpgrades.ToString() });
		}
		if (cureDemand != null)
		{
			return SingletonPrefab<Backbone>.instance.SS("&cureDemand>", new string[] { ("&" + cureDemand.id + ">"), cureDemand.value.ToString() });
		}
        if (noSideEffects)
        {
			return SingletonPrefab<Backbone>.instance.SS("&cannotCauseSideEffects>", new string[] { researchUpgrades.ToString() });
		}
		if (singleProductRevenue != null)
		{
			return SingletonPrefab<Backbone>.instance.SS("&singleProductRevenue>", new string[] { singleProductRevenue[0].ToString() });
		}
		return "Error";
	}

	/// <summary>
	/// Reports the player's current standing rather than the target. Tiered goals then append one
	/// line per threshold, using keys suffixed with the index, such as &amp;howManyHover0&gt; and
	/// &amp;howManyHover1&gt;.
	/// </summary>
	public string GetHoverText()
	{
		if (totalRevenue != null)
		{
			// This local hides the field, so the field is reached as this.totalRevenue below.
			int totalRevenue = SingletonPrefab<Backbone>.instance.currentGame.playerData.totalRevenue;
			string hoverTextStatement = SingletonPrefab<Backbone>.instance.SS("&totalRevenueHover>", new string[] { totalRevenue.ToString() });
			// A single threshold appends nothing; three thresholds append keys
			// &totalRevenueHover0> through &totalRevenueHover2>, each given its own threshold.
			if (this.totalRevenue.Length > 1)
			{
                for (int i = 0; i < this.totalRevenue.Length; i++)
                {
					hoverTextStatement += SingletonPrefab<Backbone>.instance.SS("&totalRevenueHover" + i + ">", new string[] { this.totalRevenue[i].ToString()});
                }
			}
			return hoverTextStatement;
		}
		if (beforeYears != null)
		{
			// One deadline shows only the remaining time, computed as deadline tick minus current
			// tick and formatted as a duration.
			if (beforeYears.Length == 1)
			{
				return SingletonPrefab<Backbone>.instance.SS("&remainingTimeHover>", new string[] { TWMath.GetDurationValue(TickManager.GetTickNumberFromYears(beforeYears[0]) - SingletonPrefab<Backbone>.instance.tickManager.tickNumber) });
			}
			else
			{
				string hoverString = string.Empty;
				// The index 2 and index 1 lines appear only while those deadlines have not passed.
				// With a two-element array, IsFailedAtRating(2) is true because 2 is out of range,
				// so only the expert and base lines appear.
				if (!IsFailedAtRating(2))
				{
					hoverString += SingletonPrefab<Backbone>.instance.SS("&remainingTimeMaster>", new string[] { TWMath.GetDurationValue(TickManager.GetTickNumberFromYears(beforeYears[2]) - SingletonPrefab<Backbone>.instance.tickManager.tickNumber) });
				}
				if (!IsFailedAtRating(1))
				{
					hoverString += SingletonPrefab<Backbone>.instance.SS("&remainingTimeExpert>", new string[] { TWMath.GetDurationValue(TickManager.GetTickNumberFromYears(beforeYears[1]) - SingletonPrefab<Backbone>.instance.tickManager.tickNumber) });
				}
				// The base deadline line is always appended last.
				hoverString += SingletonPrefab<Backbone>.instance.SS("&remainingTime>", new string[] { TWMath.GetDurationValue(TickManager.GetTickNumberFromYears(beforeYears[0]) - SingletonPrefab<Backbone>.instance.tickManager.tickNumber) });
                return hoverString;
			}
		}
		if (cureTreated != null)
		{
			return SingletonPrefab<Backbone>.instance.SS("&cureTreatedHover>", new string[] { ("&" + cureTreated.id + ">"), SingletonPrefab<Backbone>.instance.currentGame.GetNumberTreatedByPlayer(cureTreated.id).ToString() });
		}
		if (cureSupplied != null)
		{
			return SingletonPrefab<Backbone>.instance.SS("&cureSuppliedHover>", new string[] { ("&" + cureSupplied.id + ">"), SingletonPrefab<Backbone>.instance.currentGame.GetNumberSuppliedByPlayer(cureSupplied.id).ToString() });
		}
		if (productProfit != null)
		{
			// Lists every player product that meets the profit bar; the summary ends with "." when
			// there are none, or ":" followed by one " - name" line per product.
			List<ProductData> list = SingletonPrefab<Backbone>.instance.currentGame.GetProductsByPlayerWithProfit(productProfit.value);
			string hoverTextStatement = SingletonPrefab<Backbone>.instance.SS("&productProfitHover>", new string[] { list.Count.ToString(), productProfit.value.ToString() });
			if (list.Count == 0)
			{
				hoverTextStatement += ".";
			}
			else
			{
				hoverTextStatement += ":";
				foreach (ProductData data in list)
				{
					hoverTextStatement += "\n - " + data.name;
				}
			}
			if (productProfit.howMany.Length > 1)
			{
				for (int i = 0; i < productProfit.howMany.Length; i++)
				{
					hoverTextStatement += SingletonPrefab<Backbone>.instance.SS("&howManyHover" + i + ">", new string[] { productProfit.howMany[i].ToString() });
				}
			}
			return hoverTextStatement;
		}
		if (productValue != null)
		{
			List<ProductData> list = SingletonPrefab<Backbone>.instance.currentGame.GetProductsByPlayerWithValue(productValue.value);
			string hoverTextStatement = SingletonPrefab<Backbone>.instance.SS("&productValueHover>", new string[] { list.Count.ToString(), productValue.value.ToString() });
			if (list.Count == 0)
			{
				hoverTextStatement += ".";
			}
			else
			{
				hoverTextStatement += ":";
				foreach (ProductData data in list)
				{
					hoverTextStatement += "\n - " + data.name;
				}
			}
			if (productValue.howMany.Length > 1)
			{
				for (int i = 0; i < productValue.howMany.Length; i++)
				{
					hoverTextStatement += SingletonPrefab<Backbone>.instance.SS("&howManyHover" + i + ">", new string[] { productValue.howMany[i].ToString() });
				}
			}
			return hoverTextStatement;
		}
		if (productLevel != null)
		{
			// Queries with value minus one, so a configured level 3 queries level 2. GetProgress,
			// GetRating and GetCurrentValue use the same offset, so their counts agree.
			List<ProductData> list = SingletonPrefab<Backbone>.instance.currentGame.GetProductsByPlayerWithLevel(productLevel.value - 1);
			string hoverTextStatement = SingletonPrefab<Backbone>.instance.SS("&productLevelHover>", new string[] { list.Count.ToString(), productLevel.value.ToString() });
			if (list.Count == 0)
			{
				hoverTextStatement += ".";
			}
			else
			{
				hoverTextStatement += ":";
				foreach (ProductData data in list)
				{
					hoverTextStatement += "\n - " + data.name;
				}
			}
			if (productLevel.howMany.Length > 1)
			{
				for (int i = 0; i < productLevel.howMany.Length; i++)
				{
					hoverTextStatement += SingletonPrefab<Backbone>.instance.SS("&howManyHover" + i + ">", new string[] { productLevel.howMany[i].ToString() });
				}
			}
			return hoverTextStatement;
		}
		if (operatingProfit != null)
		{
			int dailyOperatingProfit = SingletonPrefab<Backbone>.instance.currentGame.playerData.GetDailyOperatingProfit();
			string hoverTextStatement = SingletonPrefab<Backbone>.instance.SS("&operatingProfitHover>", new string[] { dailyOperatingProfit.ToString() });
			if (this.operatingProfit.Length > 1)
			{
				for (int i = 0; i < this.operatingProfit.Length; i++)
				{
					hoverTextStatement += SingletonPrefab<Backbone>.instance.SS("&operatingProfitHover" + i + ">", new string[] { this.operatingProfit[i].ToString()});
				}
			}
			return hoverTextStatement;
		}
		if (minCureRating != null)
		{
			Rating? minimumPlayerRating = SingletonPrefab<Backbone>.instance.currentGame.GetCurrentMinCureRatingForPlayer();
			// A null rating from the game picks a separate key that takes no arguments.
			if (minimumPlayerRating == null)
			{
				return SingletonPrefab<Backbone>.instance.SS("&minCureRatingHoverNone>");
			}
			return SingletonPrefab<Backbone>.instance.SS("&minCureRatingHover>", new string[] { ProductData.GetStringByRating(minimumPlayerRating.Value) });
		}
		if (totalProducts != null)
		{
			// Counts products above level 0, the same query that GetProgress, GetRating and
			// GetCurrentValue use for this goal.
			List<ProductData> list = SingletonPrefab<Backbone>.instance.currentGame.GetProductsByPlayerAboveLevel(0);
			string hoverTextStatement = SingletonPrefab<Backbone>.instance.SS("&totalProductsHover>", new string[] { list.Count.ToString()});
			if (list.Count == 0)
			{
				hoverTextStatement += ".";
			}
			else
			{
				hoverTextStatement += ":";
				foreach (ProductData data in list)
				{
					hoverTextStatement += "\n - " + data.name;
				}
			}
			if (totalProducts.Length > 1)
			{
				for (int i = 0; i < totalProducts.Length; i++)
				{
					hoverTextStatement += SingletonPrefab<Backbone>.instance.SS("&howManyHover" + i + ">", new string[] { totalProducts[i].ToString() });
				}
			}
			return hoverTextStatement;
		}
		if (noLoan > 0)
		{
			return SingletonPrefab<Backbone>.instance.SS("&noLoanHover>", new string[] { SingletonPrefab<Backbone>.instance.currentGame.GetTotalPlayerDebt().ToString() });
		}
		if (researchUpgrades > 0)
		{
			return SingletonPrefab<Backbone>.instance.SS("&researchUpgradesHover>", new string[] { SingletonPrefab<Backbone>.instance.currentGame.playerResearch.GetNumberOfUpgrades().ToString() });
		}
		if (cureDemand != null)
		{
			// Demand is shown as a whole percentage: the simulator's value for the effect found in
			// store.allEffects is multiplied by 100 and rounded, so 0.456 becomes 46.
			return SingletonPrefab<Backbone>.instance.SS("&cureDemandHover>", new string[] { ("&" + cureDemand.id + ">"), Mathf.RoundToInt(100f * SingletonPrefab<Backbone>.instance.marketSimulator.GetCurrentDemand(SingletonPrefab<Backbone>.instance.store.allEffects[cureDemand.id])).ToString() });
		}
		if (noSideEffects)
		{
			return SingletonPrefab<Backbone>.instance.SS("&cannotCauseSideEffectsHover>", new string[] { SingletonPrefab<Backbone>.instance.currentGame.GetSideEffectsCausedByPlayer().ToString() });
		}
		if (singleProductRevenue != null)
		{
			ProductData highestRevenueProduct = SingletonPrefab<Backbone>.instance.currentGame.GetHighestRevenueProductByPlayer();
			// When no product is returned, shows 0 revenue and the &none> key in place of a name.
			if (highestRevenueProduct == null)
			{
				return SingletonPrefab<Backbone>.instance.SS("&singleProductRevenueHover>", new string[] { "0", "&none>" });
			}
			return SingletonPrefab<Backbone>.instance.SS("&singleProductRevenueHover>", new string[] { highestRevenueProduct.revenue.ToString(), highestRevenueProduct.name });
		}
		return "Error";
	}

	/// <summary>
	/// Computes current value over target, with no clamping, so the result can exceed 1 or, for
	/// noLoan, drop below 0. Tiered goals divide by their last threshold, so revenue 150 against
	/// {100,200,300} gives 0.5.
	/// </summary>
	public float GetProgress()
	{
		if (totalRevenue != null)
		{
			return (float)SingletonPrefab<Backbone>.instance.currentGame.playerData.totalRevenue/(float)totalRevenue[totalRevenue.Length-1];
		}
		if (beforeYears != null)
		{
			// Deadline goals measure elapsed ticks against the tick of the first deadline, so
			// being halfway to it gives 0.5.
			return (float)SingletonPrefab<Backbone>.instance.tickManager.tickNumber / (float)TickManager.GetTickNumberFromYears(beforeYears[0]);
		}
		if (cureTreated != null)
		{
			return (float)SingletonPrefab<Backbone>.instance.currentGame.GetNumberTreatedByPlayer(cureTreated.id)/(float)cureTreated.value;
		}
		if (cureSupplied != null)
		{
			return (float)SingletonPrefab<Backbone>.instance.currentGame.GetNumberSuppliedByPlayer(cureSupplied.id)/(float)cureSupplied.value;
		}
		if (productProfit != null)
		{
			return (float)SingletonPrefab<Backbone>.instance.currentGame.GetProductsByPlayerWithProfit(productProfit.value).Count/(float)productProfit.howMany[productProfit.howMany.Length-1];
		}
		if (productValue != null)
		{
			return (float)SingletonPrefab<Backbone>.instance.currentGame.GetProductsByPlayerWithValue(productValue.value).Count/(float)productValue.howMany[productValue.howMany.Length-1];
		}
		if (operatingProfit != null)
		{
			return (float)SingletonPrefab<Backbone>.instance.currentGame.playerData.GetDailyOperatingProfit()/(float)operatingProfit[operatingProfit.Length-1];
		}
		if (productLevel != null)
		{
			return (float)SingletonPrefab<Backbone>.instance.currentGame.GetProductsByPlayerWithLevel(productLevel.value - 1).Count / (float)productLevel.howMany[productLevel.howMany.Length - 1];
		}
		if (totalProducts != null)
		{
			return (float)SingletonPrefab<Backbone>.instance.currentGame.GetProductsByPlayerAboveLevel(0).Count / (float)totalProducts[totalProducts.Length - 1];
		}
		if (minCureRating != null)
		{
			Rating? minimumPlayerRating = SingletonPrefab<Backbone>.instance.currentGame.GetCurrentMinCureRatingForPlayer();
			// No current rating from the game counts as no progress.
			if (minimumPlayerRating == null)
			{
				return 0;
			}
			//Enum order is reverse from ratings
			Rating minRating = (Rating)Enum.Parse(typeof(Rating), minCureRating);
			// Because the enum order is reversed, a player value at or below the target member
			// means the target is met.
			if (minimumPlayerRating != null && minimumPlayerRating <= minRating)
			{
				return 1;
			}
			// Progress falls in a straight line from 1 at the target to 0 when the player's enum
			// value reaches 12. With target value 4 and player value 7, maxDifference is 8 and
			// playerDifference is 3, giving 1 - 3/8 = 0.625.
			int maxDifference = 12 - (int)minRating;
			int playerDifference = (int)minimumPlayerRating.Value - (int)minRating;
			return 1f - (float)playerDifference / (float)maxDifference;
		}
		if (noLoan > 0)
		{
			// Measures headroom under the ceiling: noLoan 1000 with debt 250 gives 0.75, zero debt
			// gives 1, and debt above 1000 gives a negative value.
			return ((noLoan-SingletonPrefab<Backbone>.instance.currentGame.GetTotalPlayerDebt()) / ((float)noLoan));
		}
		if (researchUpgrades > 0)
		{
			return (float)SingletonPrefab<Backbone>.instance.currentGame.playerResearch.GetNumberOfUpgrades() / (float)researchUpgrades;
		}
		if (cureDemand != null)
		{
			int currentDemand = Mathf.RoundToInt(100f * SingletonPrefab<Backbone>.instance.marketSimulator.GetCurrentDemand(SingletonPrefab<Backbone>.instance.store.allEffects[cureDemand.id]));
			// Demand goals count down from 120: a target of 40 with current demand 80 gives
			// (120-80)/(120-40) = 0.5, and reaching the target gives 1.
			return ((120f-currentDemand) / (120f - cureDemand.value));
		}
		if (noSideEffects)
		{
			// All or nothing: 1 while no side effects have been caused, otherwise 0.
			return ((SingletonPrefab<Backbone>.instance.currentGame.GetSideEffectsCausedByPlayer() <= 0) ? 1 : 0);
		}
		if (singleProductRevenue != null)
		{
			ProductData highestRevenueProduct = SingletonPrefab<Backbone>.instance.currentGame.GetHighestRevenueProductByPlayer();
			if (highestRevenueProduct == null)
			{
				return 0;
			}
			return (float)highestRevenueProduct.revenue / (float)singleProductRevenue[singleProductRevenue.Length - 1];
		}
		return 0f;
	}

	//Returns the best possible rating based on the current value.
	public int GetRating()
	{
		// Tiered goals return the index of the first threshold the current value has not reached,
		// or 3 when all are reached. Revenue 250 against {100,200,300} stops at index 2 and rates
		// 2; revenue 50 rates 0.
		if (totalRevenue != null)
		{
			int totalRevenue = SingletonPrefab<Backbone>.instance.currentGame.playerData.totalRevenue;
			int rating = 3;
			for (int i = 0; i < this.totalRevenue.Length; i ++)
			{
				if (totalRevenue < this.totalRevenue[i])
				{
					rating = i;
					break;
				}
			}
			return rating;
		}
		if (beforeYears != null)
		{
			int currentTick = SingletonPrefab<Backbone>.instance.tickManager.tickNumber;
			int rating = 3;
			// Walks from the last deadline down to index 1. Later assignments overwrite earlier
			// ones, so the result is the lowest passed index in that range: with only index 2
			// passed it is 2, with both 1 and 2 passed it is 1, and with none passed it stays 3.
			// The loop stops before index 0, whose deadline is checked by IsEndGame.
			for (int i = beforeYears.Length-1; i > 0; i--)
			{
				if (currentTick >= TickManager.GetTickNumberFromYears(beforeYears[i]))
				{
					rating = i;
				}
			}
			return rating;
		}
		if (cureTreated != null)
		{
			// Single-target goals score only 0 or 3.
			return ((SingletonPrefab<Backbone>.instance.currentGame.GetNumberTreatedByPlayer(cureTreated.id) >= cureTreated.value) ? 3 : 0);
		}
		if (cureSupplied != null)
		{
			return ((SingletonPrefab<Backbone>.instance.currentGame.GetNumberSuppliedByPlayer(cureSupplied.id) >= cureSupplied.value) ? 3 : 0);
		}
		if (productProfit!= null)
		{
			int currentValue = SingletonPrefab<Backbone>.instance.currentGame.GetProductsByPlayerWithProfit(productProfit.value).Count;
			int rating = 3;
			for (int i = 0; i < productProfit.howMany.Length; i ++)
			{
				if (currentValue < productProfit.howMany[i])
				{
					rating = i;
					break;
				}
			}
			return rating;
		}
		if (productValue != null)
		{
			int currentValue = SingletonPrefab<Backbone>.instance.currentGame.GetProductsByPlayerWithValue(productValue.value).Count;
			int rating = 3;
			for (int i = 0; i < productValue.howMany.Length; i ++)
			{
				if (currentValue < productValue.howMany[i])
				{
					rating = i;
					break;
				}
			}
			return rating;
		}
		if (operatingProfit != null)
		{
			int dailyOperatingProfit = SingletonPrefab<Backbone>.instance.currentGame.playerData.GetDailyOperatingProfit();
			int rating = 3;
			for (int i = 0; i < operatingProfit.Length; i ++)
			{
				if (dailyOperatingProfit < operatingProfit[i])
				{
					rating = i;
					break;
				}
			}
			return rating;
		}
		if (productLevel != null)
		{
			int currentValue = SingletonPrefab<Backbone>.instance.currentGame.GetProductsByPlayerWithLevel(productLevel.value - 1).Count;
			int rating = 3;
			for (int i = 0; i < productLevel.howMany.Length; i++)
			{
				if (currentValue < productLevel.howMany[i])
				{
					rating = i;
					break;
				}
			}
			return rating;
		}
		if (totalProducts != null)
		{
			int currentValue = SingletonPrefab<Backbone>.instance.currentGame.GetProductsByPlayerAboveLevel(0).Count;
			int rating = 3;
			for (int i = 0; i < totalProducts.Length; i++)
			{
				if (currentValue < totalProducts[i])
				{
					rating = i;
					break;
				}
			}
			return rating;
		}
		if (minCureRating != null)
		{
			Rating? minimumPlayerRating = SingletonPrefab<Backbone>.instance.currentGame.GetCurrentMinCureRatingForPlayer();
			if (minimumPlayerRating == null)
			{
				return 0;
			}
			//Enum order is reverse from ratings
			Rating minRating = (Rating)Enum.Parse(typeof(Rating), minCureRating);
			// Uses the same test as GetProgress: at or below the target enum value rates 3,
			// anything else rates 0.
			return (minimumPlayerRating != null && minimumPlayerRating <= minRating) ? 3 : 0;
		}
		if (noLoan > 0)
		{
            // Besides rating, this branch dismisses the loan dialog when debt is zero, the GUI
            // exists and the dialog is visible and not animating. Calling GetRating for this goal
            // therefore has a visible side effect.
            if (SingletonPrefab<Backbone>.instance.currentGame.GetTotalPlayerDebt() == 0)
            {
                if (SingletonPrefab<Backbone>.instance.gameGUI != null && SingletonPrefab<Backbone>.instance.gameGUI.loanDialog.visible && !SingletonPrefab<Backbone>.instance.gameGUI.loanDialog.animating)
                {
					SingletonPrefab<Backbone>.instance.gameGUI.loanDialog.Dismiss(false);
                }
				return 3;
			}
			return 0;
		}
		if (researchUpgrades > 0)
		{
			return (SingletonPrefab<Backbone>.instance.currentGame.playerResearch.GetNumberOfUpgrades() >= researchUpgrades) ? 3 : 0;
		}
		if (cureDemand != null)
		{
			int currentDemand = Mathf.RoundToInt(100f * SingletonPrefab<Backbone>.instance.marketSimulator.GetCurrentDemand(SingletonPrefab<Backbone>.instance.store.allEffects[cureDemand.id]));
			// Rates 3 once the rounded demand percentage is at or below the target.
			return ((currentDemand <= cureDemand.value) ? 3 : 0);
		}
		if (noSideEffects)
		{
			return ((SingletonPrefab<Backbone>.instance.currentGame.GetSideEffectsCausedByPlayer() <= 0) ? 3 : 0);
		}
		if (singleProductRevenue != null)
		{
			ProductData highestRevenueProduct = SingletonPrefab<Backbone>.instance.currentGame.GetHighestRevenueProductByPlayer();
			if (highestRevenueProduct == null)
			{
				// When no product is returned, rates 0 before any threshold is checked.
				return 0;
			}
			int rating = 3;
			for (int i = 0; i < singleProductRevenue.Length; i ++)
			{
				if (highestRevenueProduct.revenue < singleProductRevenue[i])
				{
					rating = i;
					break;
				}
			}
			return rating;
		}
		return 0;
	}

	/// <summary>
	/// True when the deadline at index n has strictly passed. An index past the end of the array
	/// counts as failed, so rating 2 fails for a two-deadline goal. Goals without deadlines never
	/// fail here.
	/// </summary>
	public bool IsFailedAtRating(int n)
	{
		if (beforeYears != null)
		{
			if (n >= beforeYears.Length)
            {
				return true;
            }
			// Uses a strict comparison, unlike the >= in IsEndGame, so on the exact deadline tick
			// IsEndGame is already true while index 0 does not yet count as failed.
			return (SingletonPrefab<Backbone>.instance.tickManager.tickNumber > TickManager.GetTickNumberFromYears(beforeYears[n]));
		}
		return false;
	}

	/// <summary>
	/// True once the current tick reaches the first deadline, or, for a no-side-effects goal, as
	/// soon as any side effect is counted. Both checks run whatever field the other methods would
	/// answer for first.
	/// </summary>
	public bool IsEndGame()
	{
		if (beforeYears != null)
		{
			if (SingletonPrefab<Backbone>.instance.tickManager.tickNumber >= TickManager.GetTickNumberFromYears(beforeYears[0]))
            {
				return true;
            }
		}
		if (noSideEffects && SingletonPrefab<Backbone>.instance.currentGame.GetSideEffectsCausedByPlayer() > 0)
        {
			return true;
        }
		return false;
	}

	/// <summary>
	/// Only deadline goals count as failure conditions.
	/// </summary>
	public bool IsFailureCondition()
	{
		if (beforeYears != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tiered goals report their threshold count; every other kind has a single rating step, so it
	/// returns 1.
	/// </summary>
	public int GetNumberOfRatings()
	{
		if (totalRevenue != null)
		{
			return totalRevenue.Length;
		}
		if (beforeYears != null)
		{
			return beforeYears.Length;
		}
		if (productProfit != null)
		{
			return productProfit.howMany.Length;
		}
		if (productValue != null)
		{
			return productValue.howMany.Length;
		}
		if (productLevel != null)
		{
			return productLevel.howMany.Length;
		}
		if (operatingProfit != null)
		{
			return operatingProfit.Length;
		}
		if (totalProducts != null)
		{
			return totalProducts.Length;
		}
		if (singleProductRevenue != null)
		{
			return singleProductRevenue.Length;
		}
		return 1;
	}

	/// <summary>
	/// Returns threshold i of a tiered goal and throws on an out-of-range index. Deadlines come
	/// back in years, not ticks. Single-target goals return 0.
	/// </summary>
	public int GetRequirement(int i)
	{
		if (totalRevenue != null)
		{
			return totalRevenue[i];
		}
		if (beforeYears != null)
		{
			return beforeYears[i];
		}
		if (productProfit != null)
		{
			return productProfit.howMany[i];
		}
		if (productValue != null)
		{
			return productValue.howMany[i];
		}
		if (productLevel != null)
		{
			return productLevel.howMany[i];
		}
		if (operatingProfit != null)
		{
			return operatingProfit[i];
		}
		if (totalProducts != null)
		{
			return totalProducts[i];
		}
		if (singleProductRevenue != null)
		{
			return singleProductRevenue[i];
		}
		return 0;
	}

	/// <summary>
	/// Returns the raw measure behind each goal in the units it is tested in, except deadlines,
	/// which report the current tick number.
	/// </summary>
	public int GetCurrentValue()
	{
		if (totalRevenue != null)
		{
			return SingletonPrefab<Backbone>.instance.currentGame.playerData.totalRevenue;
		}
		if (beforeYears != null)
		{
			return SingletonPrefab<Backbone>.instance.tickManager.tickNumber;
		}
		if (cureTreated != null)
		{
			return SingletonPrefab<Backbone>.instance.currentGame.GetNumberTreatedByPlayer(cureTreated.id);
		}
		if (cureSupplied != null)
		{
			return SingletonPrefab<Backbone>.instance.currentGame.GetNumberSuppliedByPlayer(cureSupplied.id);
		}
		if (productProfit != null)
		{
			return SingletonPrefab<Backbone>.instance.currentGame.GetProductsByPlayerWithProfit(productProfit.value).Count;
		}
		if (productValue != null)
		{
			return SingletonPrefab<Backbone>.instance.currentGame.GetProductsByPlayerWithValue(productValue.value).Count;
		}
		if (operatingProfit != null)
		{
			return SingletonPrefab<Backbone>.instance.currentGame.playerData.GetDailyOperatingProfit();
		}
		if (productLevel != null)
		{
			return SingletonPrefab<Backbone>.instance.currentGame.GetProductsByPlayerWithLevel(productLevel.value-1).Count;
		}
		if (totalProducts != null)
		{
			return SingletonPrefab<Backbone>.instance.currentGame.GetProductsByPlayerAboveLevel(0).Count;
		}
		// minCureRating and noLoan report 0 here whatever the game state is.
		if (minCureRating != null)
		{
			return 0;
		}
		if (noLoan > 0)
		{
			return 0;
		}
		if (researchUpgrades > 0)
		{
			return SingletonPrefab<Backbone>.instance.currentGame.playerResearch.GetNumberOfUpgrades();
		}
		if (cureDemand != null)
		{
			return Mathf.RoundToInt(100f * SingletonPrefab<Backbone>.instance.marketSimulator.GetCurrentDemand(SingletonPrefab<Backbone>.instance.store.allEffects[cureDemand.id]));
		}
		if (noSideEffects)
		{
			return SingletonPrefab<Backbone>.instance.currentGame.GetSideEffectsCausedByPlayer();
		}
		if (singleProductRevenue != null)
		{
			ProductData highestRevenueProduct = SingletonPrefab<Backbone>.instance.currentGame.GetHighestRevenueProductByPlayer();
			if (highestRevenueProduct == null)
			{
				return 0;
			}
			return highestRevenueProduct.revenue;
		}
		return 0;
	}

	/// <summary>
	/// True only for deadline goals, the same test as IsFailureCondition.
	/// </summary>
	public bool IsScaleBarsDown()
	{
		if (this.beforeYears != null)
		{
			return true;
		}
		return false;
	}
}

/// <summary>
/// Pairs a per-product bar (value) with per-tier product counts (howMany); GetRating and
/// GetProgress count the products that meet value and compare that count with howMany.
/// </summary>
public class ConditionHowManyValue
{
	public int[] howMany;
	public int value;

	/// <summary>
	/// Allows creation without arguments, leaving howMany null and value 0 until they are set.
	/// </summary>
	public ConditionHowManyValue()
	{

	}

	public ConditionHowManyValue(int[] howMany, int value)
	{
		this.howMany = howMany;
		this.value = value;
	}
}

/// <summary>
/// Names an effect by id with a target number. The id is wrapped as &amp;id&gt; for text and, for
/// demand goals, used as a key into store.allEffects.
/// </summary>
public class ConditionIdValue
{
	public string id;
	public int value;
}
