using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The player's staff, by type. Each production tick pays the staff, lets idle staff earn upgrade
/// points, and moves on the research projects and expeditions under way. A project ties up as many
/// staff as its project size until it is done. The rules match the computer companies' in AI.
/// </summary>
public class WorkforceManager : BigPharmaBase {

	private Dictionary<WorkforceType, int> workforce = new Dictionary<WorkforceType, int>();

	/// <summary>
	/// Reads the numbers saved with the game. Types not saved start with nobody.
	/// </summary>
	public void Init(TickManager tickManager) {
		workforce.Clear();
		if (backbone.currentGame.workforceData != null) {
			foreach (SaveGame.WorkforceData data in backbone.currentGame.workforceData) {
				workforce[(WorkforceType)Enum.Parse(typeof(WorkforceType), data.id)] = data.n;
			}
		}
		tickManager.AddActionOnProduction(DoWork);
		UpdateHirers();
	}

	public List<SaveGame.WorkforceData> GetWorkforceData() {
		List<SaveGame.WorkforceData> list = new List<SaveGame.WorkforceData>();
		foreach (KeyValuePair<WorkforceType, int> pair in workforce) {
			SaveGame.WorkforceData data = new SaveGame.WorkforceData();
			data.id = pair.Key.ToString();
			data.n = pair.Value;
			list.Add(data);
		}
		return list;
	}

	public static int GetBaseHireCostForType(WorkforceType type) {
		GameSettings settings = backbone.currentGame.gameSettings;
		switch (type) {
			case WorkforceType.RESEARCHER:
				return (int)Math.Round(settings.researchHireCost);
			case WorkforceType.EXPLORER:
				return (int)Math.Round(settings.explorerHireCost);
		}
		return 0;
	}

	public static int GetBaseSalaryForType(WorkforceType type) {
		GameSettings settings = backbone.currentGame.gameSettings;
		switch (type) {
			case WorkforceType.RESEARCHER:
				return (int)Math.Round(settings.researchSalaries);
			case WorkforceType.EXPLORER:
				return (int)Math.Round(settings.explorerSalaries);
		}
		return 0;
	}

	/// <summary>
	/// The base salary times the company's "salaries" research value, which starts at 1. For
	/// example, 30 with salaries at 0.8 gives 24.
	/// </summary>
	public static int GetSalaryForType(WorkforceType type, string player) {
		return Mathf.RoundToInt(GetBaseSalaryForType(type) * backbone.currentGame.companyByPlayer[player].research.GetFloatValuesById("salaries"));
	}

	public int GetTotal(WorkforceType type) {
		int n;
		workforce.TryGetValue(type, out n);
		return n;
	}

	/// <summary>
	/// Staff tied up in research under way (researchers) or expeditions under way (explorers).
	/// </summary>
	public int GetBusy(WorkforceType type) {
		ResearchData research = backbone.currentGame.playerData.research;
		int busy = 0;
		if (type == WorkforceType.RESEARCHER) {
			foreach (ResearchProgress progress in research.researchProgress) {
				if (ResearchBox.IsInProgress(progress)) {
					busy += progress.GetResearchSpec().projectSize;
				}
			}
		} else if (type == WorkforceType.EXPLORER) {
			foreach (IngredientProgress progress in research.ingredientProgress) {
				if (DrugListItem.IsInProgress(progress)) {
					busy += progress.GetDrugSpec().projectSize;
				}
			}
		}
		return busy;
	}

	public int GetIdle(WorkforceType type) {
		return GetTotal(type) - GetBusy(type);
	}

	/// <summary>
	/// The hire fee is paid at once and booked as capital, as the computer companies do.
	/// </summary>
	public void Hire(WorkforceType type) {
		int cost = GetBaseHireCostForType(type);
		if (!backbone.money.IsHaveEnoughMoney(cost)) {
			backbone.notificationBox.SetText(SS("&insufficientfunds>"));
			backbone.soundBox.PlaySound("cannot_afford");
			return;
		}
		backbone.money.SubtractMoneyGUI(cost);
		backbone.currentGame.AddCapitalCost(cost);
		workforce[type] = GetTotal(type) + 1;
		UpdateHirers();
	}

	/// <summary>
	/// Only idle staff can be let go.
	/// </summary>
	public void Fire(WorkforceType type) {
		if (GetIdle(type) <= 0) {
			return;
		}
		workforce[type] = GetTotal(type) - 1;
		UpdateHirers();
	}

	/// <summary>
	/// Idle staff are paid base salary and earn upgrade points; staff on projects are paid the
	/// player's own rate. Finished projects free their staff for the next tick.
	/// </summary>
	private void DoWork() {
		CompanyData player = backbone.currentGame.playerData;
		ResearchData research = player.research;

		int idleResearchers = GetIdle(WorkforceType.RESEARCHER);
		int idleExplorers = GetIdle(WorkforceType.EXPLORER);
		Pay(idleResearchers * GetBaseSalaryForType(WorkforceType.RESEARCHER), WorkforceType.RESEARCHER);
		Pay(idleExplorers * GetBaseSalaryForType(WorkforceType.EXPLORER), WorkforceType.EXPLORER);
		player.researchUpgrades.AddProgress(UpgradeAccumulator.GetUpgradeProgress(WorkforceType.RESEARCHER, idleResearchers));
		player.explorationUpgrades.AddProgress(UpgradeAccumulator.GetUpgradeProgress(WorkforceType.EXPLORER, idleExplorers));

		bool changed = false;
		foreach (ResearchProgress progress in research.researchProgress) {
			if (!ResearchBox.IsInProgress(progress)) {
				continue;
			}
			ResearchSpec spec = progress.GetResearchSpec();
			Pay(spec.projectSize * GetSalaryForType(WorkforceType.RESEARCHER, GameState.PLAYER), WorkforceType.RESEARCHER);
			progress.progress += ResearchBox.GetProgressPerTick(GameState.PLAYER);
			if (progress.IsResearched()) {
				backbone.gameGUI.researchGUI.researchMap.OnResearchComplete(spec);
				changed = true;
			}
		}

		foreach (IngredientProgress progress in research.ingredientProgress) {
			if (!DrugListItem.IsInProgress(progress)) {
				continue;
			}
			DrugSpec spec = progress.GetDrugSpec();
			Pay(spec.projectSize * GetSalaryForType(WorkforceType.EXPLORER, GameState.PLAYER), WorkforceType.EXPLORER);
			if (progress.Increment(DrugListItem.GetExplorationProgress(spec.location.type, GameState.PLAYER))) {
				backbone.gameGUI.ingredientsGUI.drugList.OnIngredientDiscovered(spec);
				changed = true;
			}
		}

		backbone.gameGUI.ingredientsGUI.drugList.UpdateValues();
		backbone.gameGUI.researchGUI.researchMap.UpdateValues();
		if (changed) {
			UpdateHirers();
		}
	}

	private void Pay(int amount, WorkforceType type) {
		if (amount == 0) {
			return;
		}
		backbone.money.AddMoney(-amount);
		backbone.currentGame.AddWorkforceCost(amount, type);
	}

	private void UpdateHirers() {
		backbone.gameGUI.researchGUI.workforceHirer.UpdateValues();
		backbone.gameGUI.ingredientsGUI.workforceHirer.UpdateValues();
	}
}
