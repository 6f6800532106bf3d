/*
 * Holds one company's research state: progress lists for research projects and ingredients, plus
 * int, float, bool, int-list and string values keyed by id that research yields modify. NewGame
 * builds the progress lists, and Init must then run to build the lookup dictionaries, set default
 * values, seed per-machine process values, and reapply the yields of completed research and
 * upgrades. Yields change values through UnlockYields, which also clears the per-machine caches
 * touched by process_time and process_cost ids and, for the player, refreshes parts of the GUI.
 * Getters return 0, false or an empty list for unknown ids, and the machine cost, time and
 * animation speed helpers build on those values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResearchData {
	
	/// <summary>
	/// Missing ids read as 0 through GetIntValuesById, so yields can add to ids that were never
	/// given a default.
	/// </summary>
	Dictionary<string, int> intValuesById = new Dictionary<string, int>();
	Dictionary<string, List<int>> intArrayValuesById = new Dictionary<string, List<int>>();
	Dictionary<string, float> floatValuesById = new Dictionary<string, float>();
	Dictionary<string, bool> boolValuesById = new Dictionary<string, bool>();
	HashSet<string> stringValues = new HashSet<string>();
	
	public List<ResearchProgress> researchProgress;
	public List<IngredientProgress> ingredientProgress;
    
    /// <summary>
    /// Built only by Init, so lookups by spec or ingredient number need Init to have run.
    /// </summary>
    Dictionary<ResearchSpec, ResearchProgress> researchProgressBySpec;
    Dictionary<int, IngredientProgress> ingredientProgressByNumber;
	
	public bool isPlayer;
    
    /// <summary>
    /// Per-machine caches of derived values, cleared in UnlockYields when a matching process_time
    /// or process_cost id changes. The cost cache holds the raw research value before the game's
    /// cost multiplier is applied.
    /// </summary>
    Dictionary<EquipmentSpec, int> cachedProcessCost = new Dictionary<EquipmentSpec, int>();
    Dictionary<EquipmentSpec, int> cachedProcessTicks = new Dictionary<EquipmentSpec, int>();
    Dictionary<EquipmentSpec, float> cachedAnimationSpeeds = new Dictionary<EquipmentSpec, float>();
    
    public ResearchProgress GetProgressBySpec(ResearchSpec spec) {
        if(researchProgressBySpec.ContainsKey(spec)) return researchProgressBySpec[spec];
        return null;
    }

    public IngredientProgress GetIngredientProgressByNumber(int n) {
        // Uses the dictionary indexer, so an unknown number throws KeyNotFoundException, unlike
        // GetProgressBySpec which returns null.
        return ingredientProgressByNumber[n];
    }
    
    public int GetIntValuesById(string id) {
        if(intValuesById.ContainsKey(id)) return intValuesById[id];
        return 0;
    }
    
    public float GetFloatValuesById(string id) {
        if(floatValuesById.ContainsKey(id)) return floatValuesById[id];
        return 0f;
    }
    
    public bool IsStringValueUnlocked(string id) {
        return stringValues.Contains(id);
    }
    
    public List<int> GetIntArrayValuesById(string id) {
        if(intArrayValuesById.ContainsKey(id)) return intArrayValuesById[id];
        return new List<int>();
    }
    
    /// <summary>
    /// Starting research ids get a progress of 1000000 and every other spec in the store gets -1;
    /// the Contains check keeps each spec from being added twice.
    /// </summary>
    public void NewGame(List<string> startingResearch, int nStartingIngredients, int randomStartingIngredientPoolSize) {
        researchProgress = new List<ResearchProgress>();
        foreach(string id in startingResearch) {
            ResearchProgress progress = new ResearchProgress(1000000, id);
            researchProgress.Add(progress);
        }
        foreach(ResearchSpec spec in SingletonPrefab<Backbone>.instance.store.researchById.Values) {
            if(!startingResearch.Contains(spec.id)) {
                researchProgress.Add(new ResearchProgress(-1, spec));
            }
        }
        
        CreateIngredientProgresses(nStartingIngredients, randomStartingIngredientPoolSize);
    }
    
    void CreateIngredientProgresses(int nStartingIngredients, int randomStartingIngredientPoolSize) {
        List<int> ingredientsWithProgress = new List<int>();
        // Candidates are ingredient numbers 0 to k-1, where k is the ingredient count capped by
        // the larger of the start count and pool size. With 12 ingredients, 3 to start and a pool
        // of 5, numbers 0–4 are candidates and two are removed at random.
        for(int n = 0; n < Mathf.Min(SingletonPrefab<Backbone>.instance.currentGame.ingredients.Count, Mathf.Max(new int[]{0, nStartingIngredients, randomStartingIngredientPoolSize})); n++) {
            ingredientsWithProgress.Add(n);
        }
        while(ingredientsWithProgress.Count > nStartingIngredients) {
            ingredientsWithProgress.RemoveAt(UnityEngine.Random.Range(0, ingredientsWithProgress.Count));
        }
        ingredientProgress = new List<IngredientProgress>();
        IngredientProgress progress;
        foreach(DrugSpec spec in SingletonPrefab<Backbone>.instance.currentGame.ingredients) {
            progress = new IngredientProgress(spec);
            // Matches on each spec's ingredientNumber, not its position in the list, so numbering
            // must line up with the candidate range.
            if(ingredientsWithProgress.Contains(spec.ingredientNumber)) {
                progress.Increment(IngredientProgress.GetPrecision() + 1);
            } else {
                progress.progress = -1;
            }
            ingredientProgress.Add(progress);
        }
    }
    
    public void Init(string player) {
        // Only ever sets the flag to true; the player flag gates GUI updates in UnlockYields.
        if(player == GameState.PLAYER) isPlayer = true;
        
        ingredientProgressByNumber = new Dictionary<int, IngredientProgress>();
        foreach(IngredientProgress progress in ingredientProgress) {
            ingredientProgressByNumber[progress.n] = progress;
            // Each stored upgrade level reapplies one 0.1 discount step, so level 3 gives 0.3.
            for(int i = progress.upgradeLevel; i > 0; i--) UpgradeIngredient(progress.n);
        }
        
        // Defaults are set before research is reapplied below, so yields add onto these values
        // rather than being overwritten.
        floatValuesById["worker_speed." + WorkforceType.EXPLORER.ToString()] = 1f;
        floatValuesById["worker_speed." + WorkforceType.RESEARCHER.ToString()] = 1f;
        floatValuesById["minTrialPatientsModifier"] = 1f;
        
        intValuesById["pillBonus"] = 20;
        intValuesById["creamBonus"] = 30;
        
        floatValuesById["trialAccuracy"] = 1f;
        floatValuesById["trialCost"] = 1f;
        floatValuesById["trialResults"] = 1f;
        
        floatValuesById["patentSpeed"] = 1f;
    
        floatValuesById["creamSideEffectReduction"] = 0.5f; 
        floatValuesById["creamCureReduction"] = 0f;
        floatValuesById["allPurchasePrice"] = 1f;
        
        floatValuesById["syringeBonus"] = 0.2f;
        intValuesById["sachetBonus"] = 30;
        
        floatValuesById["syringeStrengthIncrease"] = 0.5f;
    
        intValuesById["allProcessCost"] = 0;
    
    
        boolValuesById["unlockPatents"] = false;
        boolValuesById["unlockCureLine"] = false;
        boolValuesById["unlockSideEffectLine"] = false;
        boolValuesById["unlockTesters"] = false;
        
        intValuesById["shakerRotations"] = 1;
        floatValuesById["plotCost"] = 1f;
        
        floatValuesById["salaries"] = 1.0f;
    
        floatValuesById["approvalRecoverySpeed"] = 1;
        
        floatValuesById["cureRatingBonus"] = 0;
        
        floatValuesById["patentCost"] = 1;
        floatValuesById["patentSpeed"] = 1;
        intValuesById["patentMaxCureLevel"] = 0;
        
        floatValuesById["university_trialsBaseAccuracy"] = 0.8f;
        floatValuesById["cro_trialsBaseAccuracy"] = 0.6f;
        
        intValuesById["university_trialsCost"] = 300;
        intValuesById["cro_trialsCost"] = 200;
        
        foreach(var spec in SingletonPrefab<Backbone>.instance.store.equipmentSpecsById.Values) {
            // Process cost and time start from the machine spec, so research yields adjust them
            // relative to the base values.
            intValuesById["process_cost."+spec.id] = spec.processCost;
            intValuesById["process_time."+spec.id] = spec.processTime;
            // A new list is built so that the later AddRange and Sort in UnlockYields leave the
            // spec's own array unchanged.
            if(spec.processor != null && spec.processor.chooseConc != null) intArrayValuesById["choose_concs."+spec.id] = new List<int>(spec.processor.chooseConc);
        }
        
        researchProgressBySpec = new Dictionary<ResearchSpec, ResearchProgress>();
        foreach(var progress in researchProgress) {
            researchProgressBySpec[progress.GetResearchSpec()] = progress;
            if(progress.IsResearched()) {
                UnlockResearch(progress.GetResearchSpec());
                // For researched projects the base yields apply first, then each upgrade from the
                // stored level down to 1.
                for(int level = progress.upgradeLevel; level > 0; level--) UnlockUpgrade(progress.GetResearchSpec(), level);
            }
        }
        // Any store spec with no progress entry gets a fresh -1 entry, so lookups by spec cover
        // the whole store.
        foreach(var spec in SingletonPrefab<Backbone>.instance.store.researchById.Values) {
            if(!researchProgressBySpec.ContainsKey(spec)) {
                var progress = new ResearchProgress(-1, spec);
                researchProgress.Add(progress);
                researchProgressBySpec[spec] = progress;
            }
        }
    }
    
    public void UnlockUpgrade(ResearchSpec spec, int level) {
        // Upgrade levels are 1-based; a level past the end of the upgrades array is ignored.
        int index = level - 1;
        if(spec.upgrades != null && spec.upgrades.Length > index) UnlockYields(spec.upgrades[index]);
    }
    
    public void UnlockResearch(ResearchSpec spec) {
        if(spec.yields != null) UnlockYields (spec.yields);
    }
    
    public void UnlockYields(ResearchSpec.Yield[] yields) {
        foreach(ResearchSpec.Yield yield in yields) {
            // Each yield is handled by the first non-null field in the order string, int, float,
            // int array.
            if(yield.stringValue != null) {
                stringValues.Add(yield.stringValue);
                if(isPlayer && SingletonPrefab<Backbone>.instance.gameGUI != null) {
                	string[] split = yield.stringValue.Split(new char[]{'.'});
                	// Only a "new_location.X" value notifies the ingredient GUI, passing X.
                	if(split[0] == "new_location" && split.Length > 1) SingletonPrefab<Backbone>.instance.gameGUI.ingredientsGUI.drugList.LocationTypeUnlocked(split[1]);
                }
                
            } else if(yield.intValue != null) {
                if(!intValuesById.ContainsKey(yield.intValue.id)) intValuesById[yield.intValue.id] = 0;
                // Int changes are added as is, starting from 0 for a new id.
                intValuesById[yield.intValue.id] += yield.intValue.change;
                string[] split = yield.intValue.id.Split('.');
                if(split[0] == "process_time" && split.Length > 1) {
                    // An id like "process_time.X" clears the cached ticks and animation speed for
                    // machine X, which is looked up in the store by that second segment.
                    cachedAnimationSpeeds.Remove(SingletonPrefab<Backbone>.instance.store.equipmentSpecsById[split[1]]);
                    cachedProcessTicks.Remove(SingletonPrefab<Backbone>.instance.store.equipmentSpecsById[split[1]]);
                }
                if(split[0] == "process_cost" && split.Length > 1) {
                    cachedProcessCost.Remove(SingletonPrefab<Backbone>.instance.store.equipmentSpecsById[split[1]]);
                }
            } else if(yield.floatValue != null) {
                if(!floatValuesById.ContainsKey(yield.floatValue.id)) floatValuesById[yield.floatValue.id] = 0f;
                // Float changes are stored as percentages: a change of 25 adds 0.25.
                floatValuesById[yield.floatValue.id] += yield.floatValue.change / 100f;
                if(isPlayer && SingletonPrefab<Backbone>.instance.gameGUI != null) {
                    if(yield.floatValue.id == "salaries") {
                         SingletonPrefab<Backbone>.instance.gameGUI.researchGUI.workforceHirer.UpdateSalaries();
                         SingletonPrefab<Backbone>.instance.gameGUI.ingredientsGUI.workforceHirer.UpdateSalaries();
                    } else if(yield.floatValue.id == "plotCost") {
                        SingletonPrefab<Backbone>.instance.gameScene.grid.UpdatePlotButtonCosts();
                    }
                }
            } else if(yield.intArrayValue != null) {
                if(!intArrayValuesById.ContainsKey(yield.intArrayValue.id)) intArrayValuesById[yield.intArrayValue.id] = new List<int>();
                // Values are appended and the list re-sorted, so duplicates are kept.
                intArrayValuesById[yield.intArrayValue.id].AddRange(yield.intArrayValue.array);
                intArrayValuesById[yield.intArrayValue.id].Sort();
            }
        }
    }
    
    public bool GetLocationUnlocked(string type) {
        return IsStringValueUnlocked("new_location."+type);
    }
    
    public bool IsEquipmentUnlocked(EquipmentSpec spec) {
        return IsStringValueUnlocked("unlock_machine."+spec.id);
    }
    
    public int GetMachineCost(EquipmentSpec spec) {
        // The cast truncates toward zero: 999 × 0.9 = 899.1 gives 899.
        return (int)(spec.GetAdjustedBuildCost() * GetFloatValuesById("allPurchasePrice"));
    }
    
    public int GetMachineProcessCost(EquipmentSpec spec) {
        int cost;
        if(!cachedProcessCost.TryGetValue(spec, out cost)) {
            cost = GetIntValuesById("process_cost."+spec.id);
            cachedProcessCost[spec] = cost;
        }
        // The cached raw cost is multiplied by the game's process cost setting on every call and
        // rounded with Math.Round: 250 × 1.5 = 375.
        return (int)Math.Round(cost * SingletonPrefab<Backbone>.instance.currentGame.gameSettings.processCosts);
    }
    
    public int GetMachineProcessTicks(EquipmentSpec spec) {
        int cachedTicks;
        if(cachedProcessTicks.TryGetValue(spec, out cachedTicks)) return cachedTicks;
        cachedTicks = GetIntValuesById("process_time."+spec.id);
        cachedProcessTicks[spec] = cachedTicks;
        return cachedTicks;
    }

    public float GetMachineProcessTime(EquipmentSpec spec) {
        return GetProcessTimeFromTicks(GetMachineProcessTicks(spec));
    }
    
    static float GetProcessTimeFromTicks(int processTicks) {
        // Equals 3 × ticks − 1: 1 tick gives 2, 4 ticks give 11.
        return processTicks * 2f + (processTicks - 1) * 1f;
    }
    
    public float GetMachineAnimationSpeed(EquipmentSpec spec) {
        float animationSpeed;
        if(cachedAnimationSpeeds.TryGetValue(spec, out animationSpeed)) return animationSpeed;
        float timeBetweenActions = GetMachineProcessTime(spec);
        float originalTimeBetweenActions = GetProcessTimeFromTicks(spec.processTime);
        // Ratio of the spec's base time to the researched time: base 4 ticks (11) over 3 ticks (8)
        // gives 1.375, so fewer ticks play animations faster.
        animationSpeed = originalTimeBetweenActions / timeBetweenActions;
        cachedAnimationSpeeds[spec] = animationSpeed;
        return animationSpeed;
    }
    
    public List<int> GetChooseConcRange(EquipmentSpec spec) {
        return GetIntArrayValuesById("choose_concs."+spec.id);
    }

    public int GetProjectsResearched() {
        int projects = 0;
        foreach(var p in researchProgress) if(p.IsResearched()) projects++;
        return projects;
    }
    
    public float GetWorkforceSpeed(WorkforceType type) {
        return GetFloatValuesById("worker_speed."+type.ToString());
    }
    
    public float GetIngredientDiscount(int ingredientNumber) {
        return GetFloatValuesById("ingredient_discount."+ingredientNumber);
    }
    
    public void UpgradeIngredient(int ingredientNumber) {
        // Each call adds 0.1 to the ingredient's discount, starting from 0 for an ingredient never
        // upgraded.
        floatValuesById["ingredient_discount."+ingredientNumber] = GetFloatValuesById("ingredient_discount."+ingredientNumber) + 0.1f;
    }
    
    public int GetNumberOfAvailableIngredients() {
        int n = 0;
        foreach(IngredientProgress progress in ingredientProgress) if(progress.IsDiscovered()) n++;
        return n;
    }
    
    public int GetNumberOfUpgrades() {
        int n = 0;
        foreach(ResearchProgress p in researchProgress) {
            // Sums upgrade levels across all projects, whether researched or not.
            n += p.upgradeLevel;
        }
        return n;
    }
}
