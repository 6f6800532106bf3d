/*
 * Models a candidate or built production line for an AI. ImportIngredient, AddMultimixer and
 * AddMachine grow the line: they tally belts, space and speed and run the machines on a working
 * DrugData, so the line's end product is known before it is built. CalculateFixedCost, SetPlotCost
 * and CalculateReturn then price the line and compute an ROI that CompareTo uses to rank lines.
 * FinishCreating stores the drug as ids, and Init rebuilds it from them. Once building,
 * StartBuild, IsFinishedBuilding, BuyIngredientsForInertia, IncrementSupplyCounter and SellDrug
 * drive the tick-by-tick running of the line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AIProductionLine : IComparable<AIProductionLine>
{
    /// <summary>
    /// Snapshot of a DrugData kept as effect ids and a type name instead of object references; Init
    /// turns it back into a DrugData.
    /// </summary>
    public class ProductionLineDrug
    {
        public string[] effectIds;
        public int conc;
        public string type;

        public ProductionLineDrug() {}

        public ProductionLineDrug(DrugData d)
        {
            // There are four effect slots; empty slots stay null here, and Init skips them.
            effectIds = new string[4];
            for (int i = 0; i < 4; i++)
            {
                if (d.effects[i] != null)
                {
                    effectIds[i] = d.effects[i].id;
                }
            }
            conc = d.concentration;
            type = Drug.NAME_FROM_TYPE[d.type];
        }

        public ProductionLineDrug Clone()
        {
            return new ProductionLineDrug
            {
                effectIds = (effectIds.Clone() as string[]),
                conc = conc,
                type = type
            };
        }
    }

    private const int INGREDIENT_LENGTH = 1;

    private const float SPACE_MULTIPLE = 1.4f;

    private const float MACHINE_BUILD_TIME = 1.66f;

    private const float BELT_BUILD_TIME = 0.33f;

    private const float INGREDIENT_BUILD_TIME = 5f;

    private const float SAME_MACHINE_BONUS = 0.5f;

    private const float BUILD_MULTIPLE = 0.8f;

    private const int ROI_MULTIPLIER = 2000;

    /// <summary>
    /// Belt length each machine adds to the line. Any machine id missing here makes AddMachine and
    /// AddMultimixer throw KeyNotFoundException.
    /// </summary>
    private static Dictionary<string, int> LENGTH_FROM_MACHINE = new Dictionary<string, int>
    {
        { "evaporator", 3 },
        { "dissolver", 3 },
        { "agglomerator", 3 },
        { "ioniser", 3 },
        { "autoclave", 3 },
        { "cooler", 3 },
        { "chromatograph", 3 },
        { "uv_curer", 3 },
        { "sequencer", 3 },
        { "hadron", 3 },
        { "multimixer", 3 },
        { "shaker", 3 },
        { "centrifuge", 3 },
        { "incinerator", 3 },
        { "pill_maker", 3 },
        { "cream_maker", 3 },
        { "sachet_maker", 3 },
        { "syringe_maker", 3 }
    };

    /// <summary>
    /// Ticks per finished product: the largest process tick count among machines that were not
    /// parallelised. CalculateReturn divides by it, so it must be at least 1 by then.
    /// </summary>
    public int speed;

    /// <summary>
    /// Counts ticks up to speed; shared by BuyIngredientsForInertia and IncrementSupplyCounter.
    /// </summary>
    public int supplyCounter;

    public int belts;

    /// <summary>
    /// Ingredient numbers, used as keys into ingredientsByNumber.
    /// </summary>
    public List<int> ingredients = new List<int>();

    public List<string> machines = new List<string>();

    /// <summary>
    /// Extra copies of machines that AddMachine adds so a slow machine does not lower the line's
    /// speed.
    /// </summary>
    public List<string> parallels = new List<string>();

    public int space;

    /// <summary>
    /// Tick on which building ends; IsFinishedBuilding resets it to 0 once that tick is reached.
    /// </summary>
    public int finishedOnTick;

    public ProductionLineDrug savedDrug;

    private ProductData productDataCache;

    private string uniqueProductId;

    private int cost;

    private AI.PlotInfo theoreticalPlotInfo;

    private AI.PlotInfo realPlotInfo;

    private int realSpace;

    private int profitPerTurn;

    private float roi;

    private int patentValue;

    private DrugData drug;

    private DrugData inputDrug;

    public float GetReturn()
    {
        return roi;
    }

    public AI.PlotInfo GetRealPlotInfo()
    {
        return realPlotInfo;
    }

    /// <summary>
    /// Total piece count, used by inertia, build timing and the supply window.
    /// </summary>
    private int length
    {
        get
        {
            return belts + ingredients.Count + machines.Count + parallels.Count;
        }
    }

    private int GetProcessCost(CompanyData company)
    {
        int processCost = 0;
        EquipmentSpec equipmentSpec;
        foreach (string machine in machines)
        {
            equipmentSpec = Backbone.instance.store.equipmentSpecsById[machine];
            processCost += company.research.GetMachineProcessCost(equipmentSpec);
        }
        return processCost;
    }

    private int rawCost
    {
        get
        {
            int total = 0;
            foreach (int ingredient in ingredients)
            {
                total += Backbone.instance.marketSimulator.GetCurrentValue(Backbone.instance.currentGame.ingredientsByNumber[ingredient]);
            }
            return total;
        }
    }

    /// <summary>
    /// Example: raw 100, process 40, length 20 gives (100 + 20) * 20 = 2400.
    /// </summary>
    private int GetInertia(CompanyData company)
    {
        return (rawCost + GetProcessCost(company) / 2) * length;
    }

    /// <summary>
    /// Random, so each read differs. Example: 6 belts, 1 ingredient and machines a, a, b give 1.98
    /// + 5 + 1.66 + 0.83 + 1.66 = 11.13, times 0.8 = 8.9, times 0.8 to 1.2, which truncates to 7 to
    /// 10.
    /// </summary>
    private int buildTime
    {
        get
        {
            float time = belts * BELT_BUILD_TIME + ingredients.Count * INGREDIENT_BUILD_TIME;
            string previousMachine = null;
            foreach (string machine in machines)
            {
                if (previousMachine == null || !previousMachine.Equals(machine))
                {
                    time += MACHINE_BUILD_TIME;
                }
                else
                {
                    // A machine identical to the one before it adds 0.83, about half of
                    // MACHINE_BUILD_TIME.
                    time += 0.83f;
                }
                previousMachine = machine;
            }
            foreach (string parallel in parallels)
            {
                time += MACHINE_BUILD_TIME;
            }
            return (int)(time * BUILD_MULTIPLE * UnityEngine.Random.Range(0.8f, 1.2f));
        }
    }

    public int GetNumberOfSockets()
    {
        return ingredients.Count + 1;
    }

    public int GetProfitPerTurn()
    {
        return profitPerTurn;
    }

    public int GetPatentValue()
    {
        return patentValue;
    }

    /// <summary>
    /// Needs savedDrug, which comes from FinishCreating or from loaded data. It resolves each
    /// effect id through allEffects.
    /// </summary>
    public void Init()
    {
        drug = new DrugData();
        for (int i = 0; i < 4; i++)
        {
            if (savedDrug.effectIds[i] != null)
            {
                drug.effects[i] = Backbone.instance.store.allEffects[savedDrug.effectIds[i]];
            }
        }
        drug.concentration = savedDrug.conc;
        drug.type = Drug.TYPE_FROM_NAME[savedDrug.type];
    }

    public void SetWipDrug(DrugData d)
    {
        drug = d;
    }

    /// <summary>
    /// Each ingredient adds one belt and one space. With isInput, a copy of its effects becomes
    /// inputDrug, the second operand for the next AddMultimixer or for a machine run with
    /// processInput.
    /// </summary>
    public void ImportIngredient(DrugSpec ing, bool isInput = false)
    {
        ingredients.Add(ing.ingredientNumber);
        belts++;
        space++;
        if (isInput)
        {
            inputDrug = new DrugData(ing.effects.Clone() as Effect[], ing.type, ing.concentration);
        }
    }

    /// <summary>
    /// Mixes inputDrug into drug. A multimixer is never parallelised, and inputDrug is cleared, so
    /// the next mix needs another input import.
    /// </summary>
    public void AddMultimixer(bool inputsSwapped, AI ai)
    {
        EquipmentSpec equipmentSpec = Backbone.instance.store.equipmentSpecsById["multimixer"];
        machines.Add(equipmentSpec.id);
        int machineLength = LENGTH_FROM_MACHINE[equipmentSpec.id];
        belts += machineLength;
        // Space grows by belt length plus footprint; a 2 by 2 machine adds 3 + 4 = 7.
        space += machineLength + equipmentSpec.size.x * equipmentSpec.size.z;
        equipmentSpec.Mix(drug, inputDrug, inputsSwapped, ai.aiName);
        speed = Mathf.Max(speed, ai.GetCompanyData().research.GetMachineProcessTicks(equipmentSpec));
        inputDrug = null;
    }

    public void AddShaker(bool rotateInput, AI ai)
    {
        AddMachine(Backbone.instance.store.equipmentSpecsById["shaker"], ai, rotateInput);
    }

    public void AddMachines(List<EquipmentSpec> machines, AI ai)
    {
        foreach (EquipmentSpec machine in machines)
        {
            AddMachine(machine, ai);
        }
    }

    /// <summary>
    /// With processInput the machine works on inputDrug instead of the main drug.
    /// </summary>
    public void AddMachine(EquipmentSpec spec, AI ai, bool processInput = false)
    {
        machines.Add(spec.id);
        int machineLength = LENGTH_FROM_MACHINE[spec.id];
        belts += machineLength;
        space += machineLength + spec.size.x * spec.size.z;
        if (processInput)
        {
            spec.Process(inputDrug, ai.aiName);
        }
        else
        {
            spec.Process(drug, ai.aiName);
        }
        int machineProcessTicks = ai.GetCompanyData().research.GetMachineProcessTicks(spec);
        // Parallel copies are used only when competence allows it, the machine needs more than one
        // tick and the line still runs at speed 1. Example: 3 ticks add two parallels and keep
        // speed 1; otherwise speed rises to 3.
        if (ai.GetModifiedAICompetence() >= AI.GetParallelMachinesCompetence() && machineProcessTicks > 1 && speed == 1)
        {
            while (machineProcessTicks > 1)
            {
                parallels.Add(spec.id);
                machineProcessTicks--;
            }
        }
        else
        {
            speed = Mathf.Max(speed, machineProcessTicks);
        }
    }

    /// <summary>
    /// The first result is cached; later calls ignore aiCompetence. Example: space 20, competence 5
    /// gives 20 * 1.4 * 1.5 = 42; competence 10 would give 28.
    /// </summary>
    public int GetRealSpace(int aiCompetence)
    {
        if (realSpace == 0)
        {
            realSpace = (int)(space * SPACE_MULTIPLE * (2f - aiCompetence / 10f));
        }
        return realSpace;
    }

    /// <summary>
    /// Every belt is priced as a belt_corner, and each parallel costs the same as its machine.
    /// </summary>
    public void CalculateFixedCost(int aiCompetence, CompanyData companyData)
    {
        int beltCost = belts * companyData.research.GetMachineCost(Backbone.instance.store.equipmentSpecsById["belt_corner"]);
        int machineCost = 0;
        foreach (string machine in machines)
        {
            machineCost += companyData.research.GetMachineCost(Backbone.instance.store.equipmentSpecsById[machine]);
        }
        foreach (string parallel in parallels)
        {
            machineCost += companyData.research.GetMachineCost(Backbone.instance.store.equipmentSpecsById[parallel]);
        }
        cost = beltCost + machineCost;
    }

    /// <summary>
    /// Call this after the last machine, so that the snapshot is the finished product.
    /// </summary>
    public void FinishCreating()
    {
        savedDrug = new ProductionLineDrug(drug);
    }

    public void SetPlotCost(AI.PlotInfo theoreticalPlotCost, AI.PlotInfo realPlotCost)
    {
        theoreticalPlotInfo = theoreticalPlotCost;
        realPlotInfo = realPlotCost;
    }

    /// <summary>
    /// Needs SetPlotCost and a non-zero speed first. A new line scores 0 when another player holds
    /// an unexpired completed patent on the drug. Otherwise the drug's value is lowered for
    /// expected market saturation and side effects, turned into profit, and scaled against plot
    /// cost and by the AI's leanings.
    /// </summary>
    public void CalculateReturn(CompanyData companyData, int diversificationLeaning, int aiCompetence, AISpec spec, bool newLine)
    {
        // ownSales sums this company's monthly sales of matching products and allSales sums
        // everyone's. playerHasProduct marks a human player's product, and isUnique stays true only
        // when nothing matches.
        List<ProductData> productsByPlayerWithEffect = Backbone.instance.currentGame.GetProductsByPlayerWithEffect(null, drug.effects, true);
        int ownSales = 0;
        int allSales = 0;
        bool playerHasProduct = false;
        bool isUnique = true;
        foreach (ProductData item in productsByPlayerWithEffect)
        {
            if (item.player == companyData.player)
            {
                ownSales += item.GetMonthSales();
            }
            if (item.player == GameState.PLAYER)
            {
                playerHasProduct = true;
            }
            isUnique = false;
            allSales += item.GetMonthSales();
        }
        int value;
        if (!newLine)
        {
            value = drug.GetCombinedValue(companyData.player);
        }
        else
        {
            value = drug.GetCombinedValue(companyData.player);
            Patent completedPatentWithId = Backbone.instance.currentGame.GetCompletedPatentWithId(Patent.GetPatentId(drug.effects, drug.concentration, drug.type));
            if (completedPatentWithId != null && completedPatentWithId.GetPlayer() != companyData.player && !completedPatentWithId.IsExpired())
            {
                roi = 0f;
                return;
            }
            Effect[] effects = drug.effects;
            foreach (Effect effect in effects)
            {
                if (effect != null && effect.IsInRegion(drug.concentration) && effect.level >= 0)
                {
                    MarketSimulator.History history = Backbone.instance.marketSimulator.demandById[effect];
                    int demandValue = Mathf.RoundToInt(history.GetBasicDemand() * effect.baseValue);
                    // Rounds supply up to a multiple of 30; 47 becomes ceil(1.57) * 30 = 60.
                    int monthSupply = Mathf.CeilToInt(history.GetMonthSupply() / 30f) * 30;
                    float ownSalesFactor = Mathf.Ceil(ownSales / 30f);
                    float currentSaturation = Mathf.Max(1f, history.GetSaturationForSales(monthSupply));
                    // Adds this line's monthly output, 30 / speed in integer division; a speed of
                    // 4 adds 7.
                    float saturationForSales = history.GetSaturationForSales(monthSupply + 30 / speed);
                    if (saturationForSales > currentSaturation)
                    {
                        // Example: demandValue 100, a saturation rise of 0.2 and ownSalesFactor 1
                        // take off 100 * 0.2 * 0.15 * 2 = 6.
                        value -= Mathf.RoundToInt(demandValue * (saturationForSales - currentSaturation) * 0.15f * (1f + ownSalesFactor));
                    }
                }
            }
        }
        // Example: sideEffectDevalue 0.1 and a side-effect count of 2 keep 80% of the value.
        value = Mathf.RoundToInt(value * (float)(1.0 - spec.sideEffectDevalue * CountNumberOfSideEffects()));
        int profit = value - GetProcessCost(companyData) - rawCost;
        profitPerTurn = profit / speed;
        // This is integer arithmetic before it is stored as a float: profit per turn 50 on a plot
        // cost of 3000 gives 100000 / 3000 = 33.
        if (aiCompetence >= AI.GetParallelMachinesCompetence())
        {
            roi = profitPerTurn * ROI_MULTIPLIER / theoreticalPlotInfo.GetNonZeroCost();
        }
        else
        {
            roi = profit * ROI_MULTIPLIER / theoreticalPlotInfo.GetNonZeroCost();
        }
        if (playerHasProduct)
        {
            roi *= 1f + AI.GetChasePlayerFactor() * spec.chasePlayer / AI.GetMiddleAiValueFactor();
        }
        if (isUnique)
        {
            roi *= 1f + AI.GetChaseUniqueFactor() * spec.chaseUnique / AI.GetMiddleAiValueFactor();
        }
        // Random noise of up to 4% per competence point below 10: none at 10, and up to 20% at 5.
        roi *= 1f + UnityEngine.Random.Range(0f, 0.04f) * (10 - aiCompetence);
        // The product id is built once; the lookup repeats on later calls until a product exists.
        if (productDataCache == null)
        {
            if (uniqueProductId == null)
            {
                uniqueProductId = BrimeTec.GenerateUniqueProductId(drug.effects, drug.concentration, drug.type, companyData.player);
            }
            productDataCache = Backbone.instance.currentGame.GetProduct(uniqueProductId);
        }
        if (productDataCache != null)
        {
            // Lowers ROI in proportion to this company's monthly sales of this exact product,
            // which pushes the AI toward new products.
            roi *= 1f - productDataCache.GetMonthSales() * AI.GetDiversificationRoiFactor() * diversificationLeaning / AI.GetMiddleAiValueFactor();
        }
        patentValue = (int)(profitPerTurn * allSales * (float)(1.0 - spec.sideEffectDevalue * CountNumberOfSideEffects())) / 30;
    }

    public int GetTotalCost(CompanyData companyData)
    {
        return GetInertia(companyData) + cost + realPlotInfo.cost;
    }

    public int GetBuildCost()
    {
        return cost;
    }

    /// <summary>
    /// The build time multiplier is 5 at competence 0 and 1 at competence 10. Example: buildTime 8,
    /// competence 5, length 20 finishes 8 * 3 + 20 = 44 ticks later.
    /// </summary>
    public void StartBuild(int aiCompetence)
    {
        finishedOnTick = (int)(Backbone.instance.tickManager.tickNumber + buildTime * (5f - aiCompetence / 2.5f) + length);
    }

    /// <summary>
    /// Zeroing finishedOnTick ends the ingredient-buying window in BuyIngredientsForInertia and
    /// hides the tick in Print.
    /// </summary>
    public bool IsFinishedBuilding(int aiCompetence)
    {
        if (Backbone.instance.tickManager.tickNumber >= finishedOnTick)
        {
            finishedOnTick = 0;
            return true;
        }
        return false;
    }

    /// <summary>
    /// During the last length ticks before finishing, this buys one set of ingredients every speed
    /// ticks to fill the line. It returns ingredient cost and half the process cost, or two zeros
    /// on other ticks.
    /// </summary>
    public int[] BuyIngredientsForInertia(CompanyData companyData, string aiName)
    {
        if (Backbone.instance.tickManager.tickNumber >= finishedOnTick - length && Backbone.instance.tickManager.tickNumber <= finishedOnTick)
        {
            supplyCounter++;
            if (supplyCounter == speed)
            {
                supplyCounter = 0;
                return new int[2]
                {
                    BuyIngredients(aiName),
                    GetProcessCost(companyData) / 2
                };
            }
        }
        return new int[2];
    }

    /// <summary>
    /// Sums the current market price and records a purchase with the market simulator for each
    /// ingredient.
    /// </summary>
    private int BuyIngredients(string aiName)
    {
        int total = 0;
        foreach (int ingredient in ingredients)
        {
            DrugSpec drugSpec = Backbone.instance.currentGame.ingredientsByNumber[ingredient];
            total += Backbone.instance.marketSimulator.GetCurrentValue(drugSpec);
            Backbone.instance.marketSimulator.AddBoughtIngredient(drugSpec, aiName);
        }
        return total;
    }

    public bool IncrementSupplyCounter()
    {
        supplyCounter++;
        if (supplyCounter == speed)
        {
            supplyCounter = 0;
            return true;
        }
        return false;
    }

    public DrugData GetFinishedDrug()
    {
        return drug;
    }

    /// <summary>
    /// Each sale also buys a fresh set of ingredients. The sale counts at least one unit, and the
    /// result holds revenue, ingredient cost and process cost.
    /// </summary>
    public int[] SellDrug(CompanyData companyData, string aiName)
    {
        ProductData product = Backbone.instance.currentGame.GetProduct(drug, aiName);
        int combinedValue = drug.GetCombinedValue(aiName);
        int ingredientCost = BuyIngredients(aiName);
        product.Sale(combinedValue, ingredientCost + GetProcessCost(companyData), Mathf.Max(1, drug.nPacked));
        return new int[3]
        {
            combinedValue,
            ingredientCost,
            GetProcessCost(companyData)
        };
    }

    public bool ContainsActiveSideEffects()
    {
        Effect[] effects = drug.effects;
        foreach (Effect effect in effects)
        {
            if (effect != null && effect.level < 0 && effect.IsInRegion(drug.concentration))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sums the magnitudes of active negative levels; levels -1 and -2 give 3, and a cream halves
    /// that to 1.5.
    /// </summary>
    public float CountNumberOfSideEffects()
    {
        float count = 0f;
        Effect[] effects = drug.effects;
        foreach (Effect effect in effects)
        {
            if (effect != null && effect.level < 0 && effect.IsInRegion(drug.concentration))
            {
                count -= effect.level;
            }
        }
        if (drug.type == Drug.Type.CREAM)
        {
            return count * 0.5f;
        }
        return count;
    }

    /// <summary>
    /// A cure is an active effect with a level of 0 or more.
    /// </summary>
    public bool ContainsMultipleCures()
    {
        int cures = 0;
        Effect[] effects = drug.effects;
        foreach (Effect effect in effects)
        {
            if (effect != null && effect.level >= 0 && effect.IsInRegion(drug.concentration))
            {
                cures++;
            }
        }
        return cures > 1;
    }

    public bool HasCombinedValueOfAtLeast(int v, string aiName)
    {
        return drug.GetCombinedValue(aiName) >= v;
    }

    /// <summary>
    /// Higher ROI sorts first.
    /// </summary>
    public int CompareTo(AIProductionLine other)
    {
        if (roi > other.GetReturn())
        {
            return -1;
        }
        if (roi < other.GetReturn())
        {
            return 1;
        }
        return 0;
    }

    public string Print(int aiCompetence, string aiName, bool built)
    {
        string result = string.Empty;
        if (productDataCache != null)
        {
            result = result + productDataCache.name + ", ";
        }
        Patent patentWithId = Backbone.instance.currentGame.GetPatentWithId(Patent.GetPatentId(drug), aiName);
        result = result + BrimeTec.PrintEffects(drug.effects) + " conc: " + drug.concentration + ", Build Cost: " + cost + ", Plot Cost: " + theoreticalPlotInfo.cost + ", Speed: " + speed;
        if (built)
        {
            result = result + ", profit per turn: $" + profitPerTurn + "; ";
        }
        result = result + ", ROI: " + roi + "; ";
        if (finishedOnTick > 0)
        {
            result = result + "Finishes on tick: " + finishedOnTick + "; ";
        }
        result = result + ", PV: " + patentValue + "; ";
        if (patentWithId != null)
        {
            result = result + "Patent: " + patentWithId.GetPercentage() + "; ";
        }
        foreach (int ingredient in ingredients)
        {
            result = result + "Ingredient " + ingredient + ", ";
        }
        foreach (string machine in machines)
        {
            result = result + machine + ", ";
        }
        foreach (string parallel in parallels)
        {
            result = result + parallel + "(p), ";
        }
        result = result + "Belts " + belts + ", ";
        return result + "Space " + GetRealSpace(aiCompetence);
    }

    /// <summary>
    /// Lists are copied so that changes to the copy leave this line alone. Plot info, profit,
    /// patent value, space cache and product cache are not copied.
    /// </summary>
    public AIProductionLine Clone()
    {
        AIProductionLine copy = new AIProductionLine();
        copy.speed = speed;
        copy.belts = belts;
        copy.space = space;
        copy.ingredients = new List<int>(ingredients);
        copy.machines = new List<string>(machines);
        copy.parallels = new List<string>(parallels);
        if (savedDrug != null)
        {
            copy.savedDrug = savedDrug.Clone();
        }
        if (drug != null)
        {
            copy.drug = drug;
        }
        copy.cost = cost;
        copy.roi = roi;
        // This replaces the assignment above with a clone of the drug, or null when drug is null.
        copy.drug = (drug?.Clone() as DrugData);
        return copy;
    }
}
