/*
 * Holds the whole live state of a running game: the map and its equipment lists, the generated
 * ingredients, every company, the products, AIs, loans and challenge progress. Load either builds
 * a fresh game from a map generator or restores a save, then sets camera, grid and the player's
 * company; SaveToJson turns the same fields back into a SaveGame. Load must run before most other
 * members, since they read playerData, gameSettings, ingredients or availableLoans, which the
 * constructor leaves unset. The remaining methods are lookups and tallies over productDatas and
 * the player's CompanyData that other systems call during play.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

/**
 * Represents the current state of the game. If needed
 * you can refer to currentGame from Backbone, this
 * is useful for functions that uses/modifies the current
 * game state a lot, like resetting a game.
 */
public class GameState
{
    /// <summary>
    /// Zoom is saved as an integer scaled by this factor, so a zoomFactor of 0.7 is stored as 70
    /// and divided back to 0.7 on load.
    /// </summary>
    private const int ZOOM_SAVE_PRECISION = 100;
    /// <summary>
    /// Key of the human player's company in companyByPlayer and the player value matched against
    /// product owners throughout.
    /// </summary>
    public const string PLAYER = "player";

    /// <summary>
    /// Shared entry point to the camera, tick manager, store, market simulator and GUI used during
    /// save, load and play.
    /// </summary>
    readonly Backbone backbone;

    public bool isMapEditor;						// Is the editor mode of the game?
    /// <summary>
    /// Time.time at the end of Load; totalGameTime measures the current session from here.
    /// </summary>
    private float gameStartTime;

    public CompanyData playerData;                          // Player's company data
    /// <summary>
    /// Maps ingredientNumber to its DrugSpec; filled together with ingredients by both
    /// AddIngredient and AddIngredientFromSave.
    /// </summary>
    public Dictionary<int, DrugSpec> ingredientsByNumber = new Dictionary<int, DrugSpec>();
    /// <summary>
    /// Company lookup by player key: PLAYER for the human, the advisor face for each AI company.
    /// </summary>
    public Dictionary<string, CompanyData> companyByPlayer = new Dictionary<string, CompanyData>();

    /// <summary>
    /// Completed patents by id, created or cleared at each Load and filled by AddCompletedPatent.
    /// </summary>
    public NullDictionary<string, Patent> cachedPatents;

    public Map map;
    public List<DrugSpec> ingredients;
    public List<Equipment> sockets, machines, belts;

    public List<ProductData> productDatas;
    public GameSettings gameSettings;
    /// <summary>
    /// Per-effect maximum strength, restored from a save and topped up with random values for any
    /// effect not yet present.
    /// </summary>
    public Dictionary<Effect, int> maxStrengthConc = new Dictionary<Effect, int>();

    public List<CompanyData> companyDatas;

    public int gametime;
    public List<Tutorial> tutorial;
    public string challengeId;
    public string scenarioId;
    public Challenge customChallenge;
    public List<int> challengeProgress;
    public int challengeComplete;
    public List<AI> ais;
    public List<string> curesReached;
    /// <summary>
    /// Null means no research is disabled; every reader checks for null before using the set.
    /// </summary>
    public HashSet<string> disabledResearch = null;
    public int maxCureLevel;
    public string playerFace;

    /// <summary>
    /// Three loan slots set up on a new game; a null slot is free and is filled by GenerateNewLoan.
    /// </summary>
    public AvailableLoan[] availableLoans;
    public List<SaveGame.WorkforceData> workforceData;

    /// <summary>
    /// Creates the empty collections only; playerData, map, gameSettings and availableLoans stay
    /// null until Load assigns them.
    /// </summary>
    public GameState(Backbone backbone)
    {
        sockets = new List<Equipment>();
        machines = new List<Equipment>();
        belts = new List<Equipment>();
        ingredients = new List<DrugSpec>();

		ingredientsByNumber = new Dictionary<int, DrugSpec>();
        productDatas = new List<ProductData>();
        ais = new List<AI>();

        companyDatas = new List<CompanyData>();
        curesReached = new List<string>();

        this.backbone = backbone;
    }

    /// <summary>
    /// Shortcut to the player's research; needs playerData, which Load sets.
    /// </summary>
    public ResearchData playerResearch
    {
        get
        {
            return playerData.research;
        }
    }

    /// <summary>
    /// Reads and writes the player's company money directly, so both views always agree.
    /// </summary>
    public int money
    {
        get
        {
            return playerData.money;
        }
        set
        {
            playerData.money = value;
        }
    }

    /// <summary>
    /// Saved playtime plus whole seconds since Load, e.g. gametime 600, loaded at Time.time 10, now
    /// 75.4: 600 + RoundToInt(65.4) = 665.
    /// </summary>
    public int totalGameTime
    {
        get
        {
            return gametime + Mathf.RoundToInt(Time.time - gameStartTime);
        }
    }

    /**
	 * Save the entire game state into a json file in the
	 * directory Media/Saves. This can later be loaded to
	 * restore the entire game state.
	 */
    public void SaveToJson()
    {
        // Names the save after the current local time, so each call writes a new file rather than
        // a fixed one.
        SaveToJson(System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
    }

    /**
	 * Save the entire game state into a json file in the
	 * directory Media/Saves. This can later be loaded to
	 * restore the entire game state.
    @return: the full path of the saved game.
	 */
    public string SaveToJson(string name)
    {
        // Serializes by copying state into a SaveGame; save.map is the same Map object as
        // this.map, so its instance lists are cleared and rebuilt from the live equipment.
        SaveGame save = new SaveGame();

		map.belts.Clear ();
		map.machines.Clear();
		map.sockets.Clear();

		save.map = this.map;
        // Each element of sockets is cast to Socket; sockets with no drugSpec are not written, so
        // they are absent from the loaded map.
        foreach (Socket socket in sockets)
        {
            if (socket.drugSpec != null)
            {
                save.map.sockets.Add(new Map.SocketInstance(socket));
            }
        }

        foreach (Machine machine in machines)
        {
            save.map.machines.Add(new Map.MachineInstance(machine));
        }

        foreach (Belt belt in belts)
        {
            save.map.belts.Add(new Map.BeltInstance(belt));
        }

        /// Add ingredient names and effects
        foreach (DrugSpec spec in ingredients)
        {
            save.ingredients.Add(new SaveGame.Ingredient(spec));
        }

		save.gameSettings = this.gameSettings;
        save.tickNumber = backbone.tickManager.tickNumber;
        save.tickState = backbone.tickManager.state.ToString();
        // The camera centre is stored as grid coordinates rounded to whole cells, using x and z of
        // the world position.
        save.cameraPos = new Coord(Mathf.RoundToInt(backbone.mainCamera.centerPosOnGrid.x), Mathf.RoundToInt(backbone.mainCamera.centerPosOnGrid.z));
		save.zoomLevel = Mathf.RoundToInt (backbone.mainCamera.zoomFactor * ZOOM_SAVE_PRECISION);

        save.companyDatas = this.companyDatas;

        save.productDatas = productDatas;

        save.marketData = backbone.marketSimulator.Save();

        // Stores totalGameTime rather than gametime, so the time played since the last Load is
        // folded into the saved count.
        save.gametime = totalGameTime;

        // Workforce state is read from the GUI's workforce manager, not from the workforceData
        // field.
        save.workforceData = backbone.gameGUI.workforceManager.GetWorkforceData();
        save.ais = ais;

        save.curesReached = curesReached;
        save.SetMaxStrengths(maxStrengthConc);
        save.tutorial = tutorial;
        save.challengeId = challengeId;
        save.scenarioId = scenarioId;
        save.challengeProgress = challengeProgress;
        save.challengeComplete = challengeComplete;
        save.maxCureLevel = maxCureLevel;
        save.playerFace = playerFace;

        save.availableLoans = availableLoans;
        // The set is written as a list only when present; a null set leaves the save's field
        // unset, which Load reads back as no restriction.
        if (disabledResearch != null)
        {
            save.disabledResearch = new List<string>(disabledResearch);
        }

        // Returns the full path produced by SaveGame.Save.
        return save.Save(backbone, name);
	}

    /**
	 * Loads a whole game state from the class generated from json.
	 */
    public void Load(SaveGame saveGame)
    {
		// Cleared first so a failed or editor load never leaves the settings of a previous game in
		// place.
		gameSettings = null;
        Debug.Log("Start loading save game");
        try
        {
            // Editor saves only switch to editor mode and apply zoom, then return without touching
            // ingredients, companies or the map.
            if (saveGame.editor)
            {
                isMapEditor = saveGame.editor;
                backbone.mainCamera.SetZoom(saveGame.zoomLevel / (float)ZOOM_SAVE_PRECISION);
                return;
            }

            /// If we're loading game, clear existing data first.
            ingredients.Clear();
			// Both ingredient collections are emptied together, since new ingredient numbers come
			// from ingredients.Count.
			ingredientsByNumber.Clear();

            tutorial = saveGame.tutorial;
            challengeId = saveGame.challengeId;
            scenarioId = saveGame.scenarioId;
            challengeProgress = saveGame.challengeProgress;
            challengeComplete = saveGame.challengeComplete;

            if (cachedPatents == null)
            {
                cachedPatents = new NullDictionary<string, Patent>();
            }
            else
            {
                cachedPatents.Clear();
            }

            // Older saves may lack a tick state; the movement state is used instead.
            if (saveGame.tickState == null)
            {
                saveGame.tickState = TickManager.State.movement.ToString();
            }
            backbone.tickManager.SetTickNumber(saveGame.tickNumber, saveGame.tickState);

            // A save carrying a generator describes a new game: settings are cloned, the map and
            // ingredients are generated and the companies are created from scratch.
            if (saveGame.generator != null)
            {
                gameSettings = saveGame.generator.gameSettings.Clone();
                GenerateMaxStrengthConcentrations();

                /// Values in gameSettings are based on an price of 200 each.
                gameSettings.nextPlotCost = Mathf.RoundToInt((float)gameSettings.plotCost * 4000 / 200) * 200;
                gameSettings.plotCostIncrease = Mathf.RoundToInt((float)gameSettings.plotCost * 2000 / 100) * 100;

                Coord startingPos;
                saveGame.map = saveGame.generator.GenerateMap(out startingPos);
                saveGame.map.SetNumberOfSockets(gameSettings.numberOfSockets);
                saveGame.cameraPos = startingPos;
                // Fixed starting zoom, read later as 70 / 100 = 0.7.
                saveGame.zoomLevel = 70;

                // A setting of zero or less falls back to a maximum cure level of 5.
                maxCureLevel = gameSettings.maxCureLevel > 0 ? gameSettings.maxCureLevel : 5;

                if (saveGame.generator.gameSettings.disabledResearch != null)
                {
                    disabledResearch = new HashSet<string>(saveGame.generator.gameSettings.disabledResearch);
                }

                // Runs after disabledResearch is assigned and before ingredients are generated.
                SetReactionsDisabled();
                AddRandomDrugs(saveGame.generator.ingredients);
                // The market is initialised only after AddRandomDrugs has filled ingredients.
                backbone.marketSimulator.NewGame(backbone.store.allEffects, ingredients);

                // The player's company must exist before GenerateNewLoan runs below, since loan
                // eligibility reads playerData.totalRevenue.
                playerData = new CompanyData();
                playerData.NewGame(PLAYER, saveGame.playerFace, saveGame.generator.gameSettings.startingResearch, (int)Math.Round(saveGame.generator.gameSettings.startingMoney), saveGame.generator.startingIngredients, 0);
                playerData.displayName = saveGame.generator.playerCompanyName;
                playerData.Init();
                companyDatas.Add(playerData);
                companyByPlayer[PLAYER] = playerData;
                workforceData = new List<SaveGame.WorkforceData>();

                /// Set up AI company datas
                List<int> startingIngredient = new List<int>();
                foreach (DrugSpec ingredient in ingredients)
                {
                    if (ingredient.IsDiscovered())
                    {
                        startingIngredient.Add(ingredient.ingredientNumber);
                    }
                }

                /// Create AIs
                if (saveGame.generator.gameSettings.competitorTable != null && saveGame.generator.gameSettings.competitorTable.Count > 0)
                {
                    // First pass over the table: the player's face and every explicitly named
                    // competitor are removed from the pool, so random picks cannot duplicate them.
                    List<string> allAdvisors = new List<string>(CompanyIncorporationDialog.ADVISOR_NAMES);
                    allAdvisors.Remove(saveGame.playerFace);
                    foreach (List<string> competitor in saveGame.generator.gameSettings.competitorTable)
                    {
                        if (competitor[0] == "random")
                        {
                            continue;
                        }
                        else if (competitor[0] == saveGame.playerFace)
                        {
                            // A competitor given the same face as the player is turned into a
                            // random pick; this changes the generator's table entry itself.
                            competitor[0] = "random";
                            continue;
                        }
                        allAdvisors.Remove(competitor[0]);
                    }

                    /// Create AIs
                    string face;
                    // Second pass: each row yields one AI company and one AI; a random row draws
                    // from the remaining pool, and every chosen face is removed so later rows
                    // cannot reuse it.
                    foreach (List<string> competitor in saveGame.generator.gameSettings.competitorTable)
                    {
                        CompanyData aiData = new CompanyData();
                        if (competitor[0] != "random")
                        {
                            face = competitor[0];
                        }
                        else
                        {
                            face = allAdvisors[UnityEngine.Random.Range(0, allAdvisors.Count)];
                        }
                        allAdvisors.Remove(face);
                        // The face doubles as the company's player key and face; the second column
                        // of the row sets the AI's competence.
                        aiData.NewGame(face, face, saveGame.generator.gameSettings.startingResearch, (int)Math.Round(saveGame.generator.gameSettings.startingMoney), saveGame.generator.startingIngredients, saveGame.generator.ingredients[0].n);
                        aiData.Init();
                        companyDatas.Add(aiData);
                        companyByPlayer[face] = aiData;

                        AI ai = new AI();
                        ais.Add(ai);
                        ai.NewAI(gameSettings.nextPlotCost, startingIngredient, face, AI.GetAICompetenceFromDifficulty(competitor[1]));
                        ai.Init();
                    }
                }

                // Loans filled in slot order: with a starting loan, slot 0 holds it, the first two
                // GenerateNewLoan calls fill slots 1 and 2 and the third returns false; without
                // one, the three calls fill slots 0, 1 and 2.
                this.availableLoans = new AvailableLoan[3];

                if (saveGame.generator.gameSettings.startingLoan != 0)
                {
                    availableLoans[0] = AvailableLoan.GenerateStartingLoan(saveGame.generator.gameSettings.loanInterestFactor, (int)Math.Round(saveGame.generator.gameSettings.startingLoan));
                }
                
                GenerateNewLoan();
                GenerateNewLoan();
                GenerateNewLoan();
                gametime = 0;
            }
            else
            {
                /// Read from autoSaveInfo.
                gameSettings = saveGame.gameSettings;
                maxStrengthConc = saveGame.GetMaxStrengths();
                // Runs after the saved strengths are read, so it only adds values for effects
                // missing from the save and keeps the saved ones.
                GenerateMaxStrengthConcentrations();
                
                maxCureLevel = saveGame.maxCureLevel > 0 ? saveGame.maxCureLevel : 5;

                if (saveGame.disabledResearch != null)
                {
                    disabledResearch = new HashSet<string>(saveGame.disabledResearch);
                }

                SetReactionsDisabled();
                foreach (var i in saveGame.ingredients)
                {
                    // Ingredients are rebuilt before the market loads, since the market receives
                    // the ingredients list.
                    AddIngredientFromSave(i);
                }

                backbone.marketSimulator.Load(saveGame.marketData, backbone.store.allEffects, ingredients);
                companyDatas = saveGame.companyDatas;
                foreach (CompanyData data in companyDatas)
                {
                    // Every saved company is indexed by its player key; the one keyed PLAYER
                    // becomes playerData.
                    companyByPlayer[data.player] = data;
                    if (data.player == PLAYER)
                    {
                        playerData = data;
                    }
                    data.Init();
                }

                productDatas = saveGame.productDatas;
                foreach (var product in productDatas)
                {
                    product.Init();
                }

                gametime = saveGame.gametime;

                workforceData = saveGame.workforceData;
                ais = saveGame.ais;
                if (ais != null)      // Need this for early versions where companies were not saved in autosave yet
                {
                    foreach (var ai in ais)
                    {
                        ai.Init();
                    }
                }

                curesReached = saveGame.curesReached;
                availableLoans = saveGame.availableLoans;
            }

            // Custom games rebuild their challenge from the settings' victory table when one is
            // present; otherwise customChallenge keeps its current value.
            if (scenarioId == "customgame")
            {
                /// If it's a custom challenge, the level might have been loaded from an
                /// old settings file.
                if (gameSettings.victoryConditionTable != null && gameSettings.victoryConditionTable.Count > 0)
                {
                    customChallenge = CustomGameDialog.GenerateChallengeFromVictoryConditionTable(gameSettings.victoryConditionTable, (int)Math.Round(gameSettings.startingLoan));
                }
            }
            else
            {
                customChallenge = null;
                /// If the game was saved during an challenge
                if (challengeId != null && backbone.store.challengeById.ContainsKey(challengeId))
                {
                    List<Effect> challengeCures = new List<Effect>();

                    // Each condition contributes at most one cure, the supplied one taking
                    // precedence over the treated one.
                    foreach (var condition in backbone.store.challengeById[challengeId].conditions)
                    {
                        if (condition.cureSupplied != null)
                        {
                            challengeCures.Add(backbone.store.allEffects[condition.cureSupplied.id]);
                        }
                        else if (condition.cureTreated != null)
                        {
                            challengeCures.Add(backbone.store.allEffects[condition.cureTreated.id]);
                        }
                    }

                    foreach (Effect cureEffect in challengeCures)
                    {
                        // Marks every lower level of the cure's family as reached, e.g. a level 3
                        // cure adds the family entries at indices 0, 1 and 2, which is what
                        // IsCureVisible checks for level 3.
                        for (int i = 0; i < cureEffect.level; i++)
                        {
                            string effectId = backbone.store.effectsByFamily[cureEffect.family][i].id;
                            if (!curesReached.Contains(effectId))
                            {
                                curesReached.Add(effectId);
                            }
                        }
                    }
                }
            }


            // Both branches must leave a PLAYER entry in companyByPlayer; without it this lookup
            // throws and the load fails as a SaveGameException.
            playerData = companyByPlayer[PLAYER];

            /// Set camera position
            backbone.mainCamera.SetPosition(saveGame.cameraPos);
            backbone.mainCamera.SetZoom(saveGame.zoomLevel / (float)ZOOM_SAVE_PRECISION);

            /// Init map.
            saveGame.map.Setup();
            // The grid is built from the map's instance lists before they are cleared below;
            // SaveToJson refills them from the live equipment lists.
            backbone.grid.LoadGrid(saveGame.map);
            map = saveGame.map;

            map.sockets.Clear();
            map.belts.Clear();
            map.machines.Clear();

            /// Setup player info.
            playerFace = saveGame.playerFace;

            // Restarts the session clock that totalGameTime counts from.
            gameStartTime = Time.time;
        }
        catch (Exception e)
        {
            // Any failure during loading is rethrown as a SaveGameException whose message holds
            // the full original exception text.
            throw new SaveGameException("Error loading save game: " + e.ToString());
        }
    }

    /// <summary>
    /// Ensures every non-null effect in the store has a maximum strength, choosing a random one
    /// only for effects not already in the dictionary.
    /// </summary>
    private void GenerateMaxStrengthConcentrations()
    {
        if (maxStrengthConc == null)
        {
            maxStrengthConc = new Dictionary<Effect, int>();
        }

		foreach(Effect effect in SingletonPrefab<Backbone>.instance.store.allEffects.Values)
		{
			if (effect != null && !maxStrengthConc.ContainsKey(effect))
			{
				maxStrengthConc[effect] = TWMath.ChooseRandomMaxStrengthForEffect(effect);
			}
		}
	}

    /// <summary>
    /// Calls SetReactionEnabled on each non-null effect in the store.
    /// </summary>
    private void SetReactionsDisabled()
    {
        foreach (Effect effect in backbone.store.allEffects.Values)
        {
            if (effect != null)
            {
                effect.SetReactionEnabled();
            }
        }
    }

    /// <summary>
    /// Generates every ingredient from the generator's specs: per spec it creates spec.n
    /// ingredients, then adds the minimum side effects, the catalysts per level, the extra side
    /// effects, and finally shuffles each ingredient's effects.
    /// </summary>
    private void AddRandomDrugs(MapGenerator.IngredientSpec[] ingredientSpec)
    {
        /// Make a list of all available effect ID
        Dictionary<int, List<Effect>> effects = backbone.store.GetEffectLists();

        List<LocationSpec> freeList = backbone.store.GetLocationList();
        // Shuffled once and shared across all specs, so locations are handed out in random order
        // and each is used at most once.
        TWMath.KnuthShuffle(freeList);

        List<DrugSpec> newIngredients = new List<DrugSpec>();
        List<DrugSpec> copy = new List<DrugSpec>();
        foreach (MapGenerator.IngredientSpec spec in ingredientSpec)
        {
            newIngredients.Clear();
            ///Add new ingredients
            for (int j = 0; j < spec.n; j++)
            {
                // The first noCatalystReq ingredients of the spec get a main effect that avoids
                // catalyst requirements; projectSizes needs at least spec.n entries.
                newIngredients.Add(AddIngredient(effects, freeList, spec.type, spec.maxConcAway, spec.projectSizes[j], j < spec.noCatalystReq));
            }

            /// Add at least some side-effect to all of them
            copy.Clear();
            copy.AddRange(newIngredients);
            // Every new ingredient receives exactly minSideEffects draws from the side-effect
            // pool, whatever AddEffect returns.
            foreach (DrugSpec ing in copy)
            {
                for (int j = 0; j < spec.minSideEffects; j++)
                {
                    ing.AddEffect(GetRandomEffect(effects, -1));
                }
            }

            /// Add catalysts
            if (spec.catalysts != null)
            {
                // For catalyst level i, spec.catalysts[i] effects go to distinct ingredients: the
                // chosen ingredient leaves the candidate list on success and on failure, and a
                // failure repeats the draw with another ingredient until the list runs out.
                for (int i = 0; i < spec.catalysts.Length; ++i)
                {
                    copy.Clear();
                    copy.AddRange(newIngredients);
                    for (int j = 0; j < spec.catalysts[i]; j++)
                    {
                        if (copy.Count == 0)
                        {
                            break;
                        }
                        // Catalyst index 0 uses pool -2, index 1 uses pool -3, and so on.
                        Effect effect = GetRandomEffect(effects, -i - 2);
                        DrugSpec drugSpec = copy[UnityEngine.Random.Range(0, copy.Count)];
                        if (drugSpec.AddEffect(effect))
                        {
                            copy.Remove(drugSpec);
                        }
                        else
                        {
                            j--;
                            copy.Remove(drugSpec);
                        }
                    }
                }
            }

            /// Add some random side effects to all drug specs.
            copy.Clear();
            copy.AddRange(newIngredients);
            // Unlike catalysts, an ingredient stays eligible after accepting an extra side effect
            // and is dropped only when AddEffect refuses one; the loop ends early once no
            // ingredient can take more.
            for (int j = 0; j < spec.extraSideEffects; j++)
            {
                if (copy.Count == 0)
                {
                    break;
                }
                Effect effect = GetRandomEffect(effects, -1);
                DrugSpec drugSpec = copy[UnityEngine.Random.Range(0, copy.Count)];
                if (drugSpec.AddEffect(effect))
                {
                    continue;
                }
                else
                {
                    j--;
                    copy.Remove(drugSpec);
                }
            }

            // AddIngredient always puts the main effect at index 3; shuffling moves it to a random
            // slot.
            foreach (var newIngredient in newIngredients)
            {
                TWMath.KnuthShuffle(newIngredient.effects);
            }
        }
    }
    private void GenerateSideEffectCounts(List<int[]> sideEffectCounts, int[] catalystsInForest, List<int> forests)
    {
        /// Select at random 
        for (int i=0; i < catalystsInForest.Length; i++)
        {
            int index = UnityEngine.Random.Range(0, forests.Count);
            sideEffectCounts[forests[index]][catalystsInForest[i]] = 1;
        }
    }

    /// Create an ingredients
    private DrugSpec AddIngredient(Dictionary<int, List<Effect>> eCache, List<LocationSpec> lCache, string type, int maxConcAway, int projectSize, bool noCatalystReq)
    {
        DrugSpec ingredient = new DrugSpec();

		ingredient.type = TWMath.GetRandomValueFromArray (Drug.WIP_DRUG_TYPES);

        // Set the effect on the ingredient
        Effect effect = GetRandomEffect(eCache, 0, noCatalystReq);
        // Main effect goes into slot 3; AddRandomDrugs shuffles the slots afterwards.
        ingredient.effects[3] = effect;

        // Set the concentration on the ingredient
        if (UnityEngine.Random.Range(0,2) == 0 || effect.GetLowerBoundary () == 1)
        {
            if (effect.GetUpperBoundary() != 20)
            {
                ingredient.concentration = effect.GetUpperBoundary() + UnityEngine.Random.Range(1, maxConcAway + 1);
            } else
            {
                ingredient.concentration = effect.GetLowerBoundary() - UnityEngine.Random.Range(1, maxConcAway + 1);
            }
        }
        else
        {
            ingredient.concentration = effect.GetLowerBoundary() - UnityEngine.Random.Range(1, maxConcAway + 1);
        }

        // The result is passed through EquipmentSpec.CapConc before use.
        ingredient.concentration = EquipmentSpec.CapConc(ingredient.concentration);

        ingredient.name = backbone.store.nameSpec.GetChemicalName(ingredient.type);
        
        // Worked example: ingredientPrices 1.5 gives 35 × 1.5 = 52.5, which Math.Round rounds to
        // even, so 52.
        ingredient.baseValue = (int)Math.Round(35.0 * gameSettings.ingredientPrices);
        // Taken before the Add below, so each number equals the ingredient's index in ingredients.
        ingredient.ingredientNumber = ingredients.Count;

		ingredientsByNumber [ingredient.ingredientNumber] = ingredient;

        // Watch out! Currently, we figure out the ingredients number base on the total number
        // of ingredients. If we were to destroy some ingredient in the near future, we would
        // have to change this part of the code.
        ingredients.Add(ingredient);

		// Generate the location for the project.
		ingredient.location = GetRandomLocation(lCache, type);
	    ingredient.projectSize = projectSize;
		return ingredient;
    }

	/// <summary>
	/// Draw from any effect of the pool, with no restriction on catalyst needs.
	/// </summary>
	private Effect GetRandomEffect(Dictionary<int, List<Effect>> eCache, int level)
	{
		return GetRandomEffect (eCache, level,false);
	}
		
	// Get a randomized effect, specify the catalyst level to restrict the level of the catalyst used.
	// -1 for any catalyst
	private Effect GetRandomEffect(Dictionary<int, List<Effect>> eCache, int level, bool noCatalystReq)
    {
        Effect effect;
		if (!noCatalystReq)
		{
			// Get the random effect
			effect = eCache[level][UnityEngine.Random.Range(0, eCache[level].Count)];
		} else
		{
			// Get random effect which don't have strict catalyst requirement
			int iters = 0;
			// Redraws while the effect needs a catalyst to upgrade, up to 21 draws in total; after
			// that the last draw is kept even if it still needs one.
			do 
			{
				effect = eCache[level][UnityEngine.Random.Range(0, eCache[level].Count)];
				iters++;
			} while(effect.UpgradeNeedsCatalyst() && iters<=20);
		}

        // If more effect is used in this category, don't and reset cache effects
        eCache[level].Remove(effect);
        if (eCache[level].Count == 0)
        {
            eCache[level] = backbone.store.GetEffectList(level);
        }


        return effect;
    }

    // Get a random location for the drug project
    private LocationSpec GetRandomLocation(List<LocationSpec> lCache, string type)
    {
        // Takes the first location of the requested type in the shuffled list; if none remains,
        // the first location of any type is used with a warning.
        LocationSpec location = null;
		foreach (var entry in lCache) {
			if (entry.type == type) {
				location = entry;
				break;
			}
		}
		if (location == null) {
			UnityEngine.Debug.LogWarning("Ran out of valid locations, defaulting to one which doesn't match type.");
			location = lCache [0];
		}

		// Removing the chosen location keeps it from being handed to another ingredient.
		lCache.Remove(location);
		return location;
    }

    /// <summary>
    /// Rebuilds a DrugSpec from its saved form; effect ids that are null or not in the store leave
    /// that effect slot untouched.
    /// </summary>
    private void AddIngredientFromSave(SaveGame.Ingredient i)
    {
        DrugSpec spec = new DrugSpec();
        spec.type = Drug.TYPE_FROM_NAME[i.type];
        for (int j = 0; j < i.effectIds.Length; j++)
        {
            if (i.effectIds[j] != null && backbone.store.allEffects.ContainsKey(i.effectIds[j]))
            {
                spec.effects[j] = backbone.store.allEffects[i.effectIds[j]];
            }
        }
        spec.name = i.name;
        spec.baseValue = i.baseValue;
        spec.concentration = i.concentration;
        spec.ingredientNumber = i.ingredientNumber;
        // Location and project size are restored only when the save names a location.
        if (i.locationId != null)
        {
            spec.location = backbone.store.locationsById[i.locationId];
            spec.projectSize = i.projectSize;
        }
        ingredients.Add(spec);
		// Keyed by the saved ingredient number rather than by list position.
		ingredientsByNumber [spec.ingredientNumber] = spec;
    }

    /// <summary>
    /// In-game cheat.
    /// </summary>
    public void UnlockNextResearch()
    {
        // If the research selected in the research map is not yet researched it is unlocked;
        // otherwise the first unresearched, non-disabled research in the store's order is
        // unlocked, one per call.
        ResearchSpec spec = backbone.gameGUI.researchGUI.researchMap.GetSelectedSpec();
        if (companyByPlayer[PLAYER].research.GetProgressBySpec(spec) == null ||
            !companyByPlayer[PLAYER].research.GetProgressBySpec(spec).IsResearched())
        {
            backbone.gameGUI.researchGUI.researchMap.DiscoverResearchExternal(spec);
        }
        else
        {
            foreach (var research in backbone.store.researchById.Values)
            {
                if (disabledResearch == null || !disabledResearch.Contains(research.id))
                {
                    if (companyByPlayer[PLAYER].research.GetProgressBySpec(research) == null ||
                        !companyByPlayer[PLAYER].research.GetProgressBySpec(research).IsResearched())
                    {
                        backbone.gameGUI.researchGUI.researchMap.DiscoverResearchExternal(research);
                        break;
                    }
                }
            }
        }
    }

    /// Get the globally unique ProductData for an id. The same that the market use.
    public ProductData GetProduct(string id)
    {
        foreach (var product in productDatas)
        {
            if (product.id == id)
            {
                return product;
            }
        }
        return null;
    }

    public ProductData GetProduct(DrugData drugData, string player)
    {
        return GetProduct(drugData.effects, drugData.concentration, drugData.type, player);
    }

    public ProductData GetProduct(Drug inputDrug)
    {
        return GetProduct(inputDrug.effects, inputDrug.concentration, inputDrug.type, PLAYER);
    }

    /// <summary>
    /// Builds the product id from effects, concentration, type and owner, then looks it up the same
    /// way as the id overload.
    /// </summary>
    public ProductData GetProduct(Effect[] effects, int concentration, Drug.Type type, string player)
    {
        string id = TWMath.GenerateUniqueProductId(effects, concentration, type, player);
        foreach (var product in productDatas)
        {
            if (product.id == id)
            {
                return product;
            }
        }
        return null;
    }

    public ProductData AddProduct(DrugData drugData, string player)
    {
        return AddProduct(drugData.effects, drugData.concentration, drugData.type, player);
    }

    public ProductData AddProduct(Drug inputDrug)
    {
        return AddProduct(inputDrug.effects, inputDrug.concentration, inputDrug.type, PLAYER);
    }

    /// <summary>
    /// Creates, initialises and appends a new product; nothing here checks for an existing product
    /// with the same id.
    /// </summary>
    public ProductData AddProduct(Effect[] effects, int concentration, Drug.Type type, string player)
    {
        ProductData product = new ProductData(effects, concentration, type, player);
        product.Init();
        productDatas.Add(product);
        return product;
    }

    public bool IsProduct(Effect[] effects, int concentration, Drug.Type type, string player)
    {
        return GetProduct(effects, concentration, type, player) != null;
    }

    /// <summary>
    /// With named set, only a product that has been given a name counts.
    /// </summary>
    public bool IsProduct(string id, bool named = false)
    {
        foreach (var product in productDatas)
        {
            if (product.id == id)
            {
                if (!named || product.name != null)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Exact, case-sensitive match against the names of all products of every owner.
    /// </summary>
    public bool IsProductNameExist(string text)
    {
        foreach (var product in productDatas)
        {
            if (product.name != null && product.name.Equals(text))
            {
                return true;
            }
        }

        return false;
    }

    public void AddRevenue(int v)
    {
        playerData.AddRevenue(v);
    }

    public void AddIngredientCost(int v)
    {
        playerData.AddIngredientCost(v);
    }

    public void AddProcessCost(int v)
    {
        playerData.AddProcessCost(v);
    }

    /// <summary>
    /// Workforce types other than explorer, tester and researcher add no cost.
    /// </summary>
    public void AddWorkforceCost(int v, WorkforceType type)
    {
        switch (type)
        {
            case WorkforceType.EXPLORER:
                playerData.AddExplorerCost(v);
                break;
            case WorkforceType.TESTER:
                playerData.AddTesterCost(v);
                break;
            case WorkforceType.RESEARCHER:
                playerData.AddResearcherCost(v);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Capital and patent costs are booked both on the player's company and in the shared capital
    /// expenditure total, and a refund subtracts from both.
    /// </summary>
    public void AddCapitalCost(int v)
    {
        playerData.AddCapitalCost(v);
        backbone.money.capitalExpenditure += v;
    }

    public void AddPatentCost(int v)
    {
        playerData.AddPatentCost(v);
        backbone.money.capitalExpenditure += v;
    }

    public void AddCapitalRefund(int v)
    {
        playerData.AddCapitalCost(-v);
        backbone.money.capitalExpenditure -= v;
    }

    public void AddInterestCost(int v)
    {
        playerData.AddInterestCost(v);
    }

    /// <summary>
    /// Counts ingredients for which IsDiscovered returns true.
    /// </summary>
    public int GetIngredientsDiscovered()
    {
        int ingredientsDiscovered = 0;
        foreach (DrugSpec ingredient in ingredients)
        {
            if (ingredient.IsDiscovered()) ingredientsDiscovered++;
        }
        return ingredientsDiscovered;
    }

    /// <summary>
    /// An upgrade is disabled only when its machine's research is in disabledResearch; with no
    /// disabled set, no upgrade machine, or no research for the machine, the answer is false.
    /// </summary>
    public bool IsUpgradeMachineDisabled(ReactionSpec reaction)
    {
        if (disabledResearch != null && reaction.upgrade != null && reaction.upgrade.machine != null)
        {
            EquipmentSpec spec = SingletonPrefab<Backbone>.instance.store.equipmentSpecsById[reaction.upgrade.machine];
            ResearchSpec research = backbone.store.GetResearchForMachine(spec);
            if (research != null)
            {
                return disabledResearch.Contains(research.id);
            }
        }
        return false;
    }

    /// check if upgrade is allowed in game based on GameSettings
    public bool IsUpgradeCatalystInGame(ReactionSpec reaction)
    {
        if (reaction.upgrade == null || reaction.upgrade.combine == null)
        {
            return true;
        }

        // The last character of the combine id is read as the catalyst level, e.g. an id ending in
        // 2 is allowed only when maxCatalystLevel is 2 or more.
        int catalystLevel = Int32.Parse(reaction.upgrade.combine.Substring(reaction.upgrade.combine.Length - 1));

        return gameSettings.maxCatalystLevel >= catalystLevel;
    }

    /// <summary>
    /// Sums the people affected in the brand stories of the player's products that carry this cure
    /// as an active effect.
    /// </summary>
    public int GetNumberTreatedByPlayer(string id)
    {
        int people = 0;

        Effect cureEffect = backbone.store.allEffects[id];

        foreach (var product in productDatas)
        {
            if (product.player == PLAYER && product.ContainsActiveEffect(cureEffect))
            {
                ProductData.BrandStory story = product.GetBrandStoryByEffect(cureEffect);
                if (story != null)
                {
                    people += story.effected;
                }
            }
        }

        return people;
    }

    /// <summary>
    /// Same product filter as GetNumberTreatedByPlayer, but adds each matching product's total
    /// sales instead of the affected count.
    /// </summary>
    public int GetNumberSuppliedByPlayer(string id)
    {
        int people = 0;

        Effect cureEffect = backbone.store.allEffects[id];

        foreach (var product in productDatas)
        {
            if (product.player == PLAYER && product.ContainsActiveEffect(cureEffect))
            {
                ProductData.BrandStory story = product.GetBrandStoryByEffect(cureEffect);
                if (story != null)
                {
                    people += product.nSales;
                }
            }
        }

        return people;
    }

    /// <summary>
    /// Check if a cure is visible, e.g. the researcher has discovered the cure.
    /// </summary>
    public bool IsCureVisible(Effect e, bool notMadeByPlayer)
    {
        /// Check if the prerequisite cure has been made.
        if (e.level == 0 || curesReached.Contains(backbone.store.effectsByFamily[e.family][e.level - 1].id))
        {
            // With notMadeByPlayer, the cure is hidden while the player sells a product this month
            // that contains it.
            if (notMadeByPlayer)
            {
                foreach (ProductData p in productDatas)
                {
                    if (p.player == PLAYER && p.GetMonthSales() != 0 && p.ContainsActiveEffect(e))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        return false;
    }

    /* It's possible that game is over since no loan is available.... */
    public bool GenerateNewLoan()
    {
        List<LoanSpec> candidates = new List<LoanSpec>(backbone.store.loansById.Values);
        foreach (AvailableLoan aLoan in availableLoans)
        {
            if (aLoan != null)
            {
                candidates.Remove(aLoan.GetSpec());
            }
        }
        List<LoanSpec> removedList = new List<LoanSpec>(candidates);
        foreach (LoanSpec aLoan in removedList)
        {
            if (aLoan.minimumRevenue > playerData.totalRevenue)
            {
                candidates.Remove(aLoan);
            }
            else if (aLoan.maximumRevenue > 0 && aLoan.maximumRevenue < playerData.totalRevenue)
            {
                candidates.Remove(aLoan);
            }
        }
        for (int candidiateN = 0; candidiateN < availableLoans.Length; candidiateN++)
        {
            if (availableLoans[candidiateN] == null)
            {
                AvailableLoan aLoan = new AvailableLoan(candidates[UnityEngine.Random.Range(0, candidates.Count)]);
                availableLoans[candidiateN] = aLoan;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Linear search by ingredient id, null when none matches.
    /// </summary>
    public DrugSpec GetIngredientById(string id)
    {
        foreach (DrugSpec ingredient in ingredients)
        {
            if (ingredient.id == id)
            {
                return ingredient;
            }
        }
        return null;
    }

    /// <summary>
    /// Keeps one product per cure: a profitable player product selling this month is added only if
    /// one of its active cure effects (level 0 or above) has not been claimed by an earlier
    /// product. E.g. two products whose only cure is the same effect count once.
    /// </summary>
    public List<ProductData> GetProductsByPlayerWithProfit(int value)
    {
        List<ProductData> products = new List<ProductData>();
        HashSet<Effect> productEffect = new HashSet<Effect>();

        foreach (var product in productDatas)
        {
            if (product.player == PLAYER && product.GetCurrentProfit() >= value && product.GetMonthSales() > 0)
            {
                List<Effect> effects = product.GetActiveEffects();
                foreach (Effect e in effects)
                {
                    if (e != null && e.level >= 0 && !productEffect.Contains(e))
                    {
                        products.Add(product);
                        productEffect.Add(e);
                        break;
                    }
                }
            }
        }

        return products;
    }

    /// <summary>
    /// Same one-product-per-cure rule as GetProductsByPlayerWithProfit, filtered on current value
    /// instead of profit.
    /// </summary>
    public List<ProductData> GetProductsByPlayerWithValue(int value)
    {
        List<ProductData> products = new List<ProductData>();
        HashSet<Effect> productEffect = new HashSet<Effect>();

        foreach (var product in productDatas)
        {
            if (product.player == PLAYER && product.GetCurrentValue() >= value && product.GetMonthSales() > 0)
            {
                List<Effect> effects = product.GetActiveEffects();
                foreach (Effect e in effects)
                {
                    if (e != null && e.level >= 0 && !productEffect.Contains(e))
                    {
                        products.Add(product);
						productEffect.Add(e);
						break;
					}
                }
            }
        }

        return products;
    }

    /// <summary>
    /// Same one-product-per-effect rule, counting only active effects of exactly the given level.
    /// </summary>
    public List<ProductData> GetProductsByPlayerWithLevel(int level)
    {
        List<ProductData> products = new List<ProductData>();
        HashSet<Effect> productEffect = new HashSet<Effect>();

        foreach (var product in productDatas)
        {
            if (product.player == PLAYER && product.GetMonthSales() > 0)
            {
                HashSet<Effect> effects = product.GetActiveEffectOfLevel(level);
                foreach (Effect e in effects)
                {
                    if (e != null && !productEffect.Contains(e))
                    {
                        products.Add(product);
                        productEffect.Add(e);
                        break;
                    }
                }
            }
        }

        return products;
    }

    /// <summary>
    /// Same rule, counting active effects of the given level or higher.
    /// </summary>
    public List<ProductData> GetProductsByPlayerAboveLevel(int level)
    {
        List<ProductData> products = new List<ProductData>();
        HashSet<Effect> productEffect = new HashSet<Effect>();

        foreach (var product in productDatas)
        {
            if (product.player == PLAYER && product.GetMonthSales() > 0)
            {
                HashSet<Effect> effects = product.GetActiveEffectOfAtLeastLevel(level);
                foreach (Effect e in effects)
                {
                    if (e != null && !productEffect.Contains(e))
                    {
                        products.Add(product);
                        productEffect.Add(e);
                        break;
                    }
                }
            }
        }

        return products;
    }
    /// <summary>
    /// Null when the player has no product with sales this month; otherwise combines the overall
    /// ratings of those products.
    /// </summary>
    public Rating? GetCurrentMinCureRatingForPlayer()
    {
        Rating? minRating = null;

        foreach (var product in productDatas)
        {
            if (product.player == PLAYER && product.GetMonthSales() > 0)
            {
                if (!minRating.HasValue)
                {
                    minRating = product.GetOverallRating();
                }
                else
                {
                    minRating = (Rating)Mathf.Max((int)product.GetOverallRating(), (int)minRating.Value);
                }
            }
        }

        return minRating;
    }

    /// <summary>
    /// Sums the cash of loans that have been taken; offered but untaken loans add nothing.
    /// </summary>
    public int GetTotalPlayerDebt()
    {
        int debt = 0;
        foreach (AvailableLoan loan in availableLoans)
        {
            if (loan != null && loan.taken)
            {
                debt += loan.cash;
            }
        }
        return debt;
    }


    /// <summary>
    /// A null player matches every owner; each product selling this month is listed once if it
    /// contains any of the given effects, with negative-level effects skipped when curesOnly is
    /// set.
    /// </summary>
    public List<ProductData> GetProductsByPlayerWithEffect(string player, Effect[] effects, bool curesOnly)
    {
        List<ProductData> products = new List<ProductData>();

        foreach (var product in productDatas)
        {
            if (player == null || product.player == player)
            {
                if (product.GetMonthSales() > 0)
                {
                    foreach (Effect effect in effects)
                    {
                        if (effect != null)
                        {
                            if (!curesOnly || effect.level >= 0)
                            {
                                if (product.ContainsActiveEffect(effect))
                                {
                                    products.Add(product);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        return products;
    }

    /// <summary>
    /// Insert a patent into the completed list; pass threshold for confirming patent risk.
    /// /!\ Call only when the cancellation really happens
    /// </summary>
    public bool AddCompletedPatent(Patent p)
    {
        // The new patent is cached first, then each company cancels its own pending patents with
        // the same formula.
        cachedPatents[p.id] = p;

        bool triggeredCancellation = false;

        // clean up others submitted patent
        foreach (var company in companyDatas)
        {
            // The call comes before the OR, so every company is processed even after one has
            // already reported a cancellation.
            triggeredCancellation = company.CancelPatentsWithSameFormula(p) || triggeredCancellation;
        }
        return triggeredCancellation;
    }

    /// <summary>
    /// Get the first patent with specific id if player is null; otherwise get the patents with specific id from the player
    /// could return null
    /// </summary>
    public Patent GetPatentWithId(string id, string player)
    {
        Patent patent = cachedPatents[id];
        if (patent == null && player != null)
        {
            return companyByPlayer[player].GetPatentForId(id);
        }
        return patent;
    }

    /// <summary>
    /// Get the completed patent with specific id
    /// </summary>
    public Patent GetCompletedPatentWithId(string id)
    {
        return cachedPatents[id];
    }

    /// <summary>
    /// Get the number of patients suffering from a side effect caused by player's product
    /// </summary>
    public int GetSideEffectsCausedByPlayer()
    {
        int sideEffectCount = 0;

        foreach (ProductData p in productDatas)
        {
            if (p.player == PLAYER)
            {
                foreach (ProductData.BrandStory bs in p.brandStories)
                {
                    if (bs.GetEffect().level < 0)
                    {
                        sideEffectCount += bs.effected;
                    }
                }
            }
        }

        return sideEffectCount;
    }

    /// Get highest revenue product D:
    public ProductData GetHighestRevenueProductByPlayer()
    {
        ProductData highestRevenueProduct = null;
        foreach (ProductData p in productDatas)
        {
            if (p.player == PLAYER)
            {
                if (highestRevenueProduct == null || p.revenue > highestRevenueProduct.revenue)
                {
                    highestRevenueProduct = p;
                }
            }
        }
        return highestRevenueProduct;
    }


    /// Get player's product in competition with product  D:
    public ProductData GetPlayerProductInCompetitionWith(ProductData product)
    {
        foreach (ProductData p in backbone.currentGame.productDatas)
        {
            if (p.player == PLAYER && p.GetMonthSales() > 0 && p.ShareAnEffect(product, true))
            {
                return p;
            }
        }
        return null;
    }

    /// Get player's product in patent risk with product  D:
    public ProductData GetPlayerProductPatentRiskWith(ProductData product)
    {
        string patentId = product.GetPatentId();
        foreach (ProductData p in backbone.currentGame.productDatas)
        {
            if (p.player == PLAYER && p.GetMonthSales() > 0 && p.GetPatentId() == patentId)
            {
                return p;
            }
        }
        return null;
    }
}
