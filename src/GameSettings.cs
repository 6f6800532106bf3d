using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Settings for one game. Most doubles are multipliers where 1 is the normal value.
/// </summary>
public class GameSettings {
	
	// title of the game
	public string title;
	// description for custom games - empty for campaign
	public string desc;

	// how much it costs to buy next plot
	public int nextPlotCost;

	// this is the increase in cost when you buy a plot
	public int plotCostIncrease;
	
	// which tabs are disabled
	public string[] disabledTabs;
	
	// whether or not paint is disabled
	public bool paintDisabled;
	
	public bool upgradeHoverDisabled;
	
	public bool upgradesDisabled;

	/// <summary>
	/// A value of 0 turns events off, as checked by IsEventsDisabled.
	/// </summary>
	public double eventFrequency = 1f;
	// how fast your researchers research cures
	public double researchSpeed = 1;
	// how fast your explorers find ingredients
	public double exploreSpeed = 1;
	// how fast your testers test
	public double testingSpeed = 1;
	
	public bool loansDisabled;
	
	// interest multiplier on loan interest
	public double loanInterestFactor;
	
	// increased by each cure, cummulative
	public double cureMarginBonus;
	public double cureMarketSize = 1;
	
	public double startingMoney;
	public double startingLoan;
	
	public double plotCost = 1;
	
	// efficiency with which you can patent brands
	public double patentSpeed = 1;
	public double patentCost = 1;
	public List<List<string>> competitorTable;
	public List<List<string>> victoryConditionTable;
	public double researchAccrualSpeed = 1;
	
	// salary of researchers each tick
	public double researchSalaries = 30;
	// cost of hiring a new researcher
	public double researchHireCost = 3000;
	
	// Exploration
	public double explorationAccrualSpeed = 1;
	// salary of explorers each tick
	public double explorerSalaries = 50;
	// cost of hiring a new explorer
	public double explorerHireCost = 5000;
	
	public double ingredientPrices = 1;
	public double processCosts = 1;
	public double buildCosts = 1;
	
	public bool freeBuild;
	
	// multiplier for cure rate will be multiplied by this eg 0.9 so its 10% lower
	public double cureRate = 1;
	
	// this is the same, but for % infection rates
	public double infectionRate = 1;
	
	// this is the maximum allowed cure level
	public int maxCureLevel;
	public double locationsIncluded = 3;
	public double numberOfIngredients = 11;
	public double maxCatalystLevel = 5;
	public double numberOfCatalysts = 1;
	public double numberOfSideEffects = 1;
	
	public double mapSize = 4;
	public double numberOfStartingIngredients = 2;
	public double numberOfSockets = 1;
	
	public List<string> disabledResearch;
	public List<string> startingResearch;
	
	public GameSettings(){
		
	}
	
	public float GetEventFrequency(){
		return (float)eventFrequency;
	}
	
	public bool IsEventsDisabled(){
		return eventFrequency == 0;
	}
	
	/// <summary>
	/// Copies only the fields listed here. title, desc, the research lists, competitorTable and the
	/// map and ingredient counts other than numberOfSockets and maxCatalystLevel stay at their
	/// defaults.
	/// </summary>
	public GameSettings Clone(){
		GameSettings gc = new GameSettings();
		gc.nextPlotCost = this.nextPlotCost;
		gc.plotCostIncrease = this.plotCostIncrease;
		// The array reference is shared, so changing its elements in one copy changes the other.
		gc.disabledTabs = this.disabledTabs;
		gc.loansDisabled = this.loansDisabled;
		gc.paintDisabled = this.paintDisabled;
		gc.upgradeHoverDisabled = this.upgradeHoverDisabled;
		gc.upgradesDisabled = this.upgradesDisabled;
		gc.freeBuild = this.freeBuild;
		gc.eventFrequency = this.eventFrequency;
		gc.researchSpeed = this.researchSpeed;
		gc.exploreSpeed = this.exploreSpeed;
		gc.testingSpeed = this.testingSpeed;
		gc.loanInterestFactor = this.loanInterestFactor;
		gc.cureMarginBonus = this.cureMarginBonus;
		gc.cureMarketSize = this.cureMarketSize;
		gc.startingMoney = this.startingMoney;
		gc.startingLoan = this.startingLoan;
		gc.patentSpeed = this.patentSpeed;
		gc.patentCost = this.patentCost;
		gc.plotCost = this.plotCost;
		gc.researchSalaries = this.researchSalaries;
		gc.explorerSalaries = this.explorerSalaries;
		gc.researchHireCost = this.researchHireCost;
		gc.explorerHireCost = this.explorerHireCost;
		gc.ingredientPrices = this.ingredientPrices;
		gc.processCosts = this.processCosts;
		gc.buildCosts = this.buildCosts;
		gc.researchAccrualSpeed = this.researchAccrualSpeed;
		gc.explorationAccrualSpeed = this.explorationAccrualSpeed;
		
		gc.infectionRate = this.infectionRate;
		gc.cureRate = this.cureRate;
		gc.maxCureLevel = this.maxCureLevel;
		
		gc.maxCatalystLevel = this.maxCatalystLevel;
		// The victory table is deep-copied, so editing the clone's table leaves this one
		// untouched.
		gc.victoryConditionTable = BrimeTec.DeepCopyListOfLists(victoryConditionTable);
		gc.numberOfSockets = numberOfSockets;
		return gc;
	}
	
	public int GetStartingMoney(){
		// Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
		return (int)System.Math.Round(startingMoney);
	}
	
	public int GetStartingLoan(){
		return (int)System.Math.Round(startingLoan);
	}
}
