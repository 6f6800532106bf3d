/*
 * Runs one computer-controlled rival company. It builds candidate production lines from the
 * ingredients and equipment the company has unlocked, scores them by return, builds the best
 * affordable one, sells lines that lose money or fall behind, buys patents, and works through a
 * scripted plan of research, exploration and upgrade stages while hiring and firing researchers
 * and explorers against profit and cash thresholds. NewAI sets up a fresh instance, and Init must
 * run before either update because it resolves the spec and company data and creates the working
 * lists. SupplyUpdate moves money on each supply tick, and DecisionUpdate makes build, sell,
 * patent and plan choices. Many steps clear potentialLines so that the next DecisionUpdate
 * rebuilds the candidates under the new unlocks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;
using System.Linq;

/// <summary>
/// Public fields carry the company's running state between updates, while potentialLines,
/// totalResearchers and totalExplorers are rebuilt by Init.
/// </summary>
public class AI
{
    /// <summary>
    /// Space units one plot provides. leftoverSpace starts at one plot's worth and grows by this
    /// amount for every plot bought, and currentPlots divides total space by it.
    /// </summary>
    private const int SPACE_PER_PLOT = 60;
    /// <summary>
    /// Cash held in reserve: a line is started or a patent bought only if money still covers the
    /// cost plus this amount. It is also the base cash requirement for hiring a worker.
    /// </summary>
    private const int CASH_PADDING = 6000;
    /// <summary>
    /// An existing line is sold for a better candidate only if profit minus that line's per-turn
    /// profit stays above this margin. It is also the base profit requirement for hiring.
    /// </summary>
    private const int PROFIT_PADDING = 60;
    /// <summary>
    /// Exposed through GetMiddleAiValueFactor; the two leaning fields start one below it, at 4.
    /// </summary>
    private const int MIDDLE_AI_VALUE = 5;
    /// <summary>
    /// The top candidate is built only when its return is strictly above this ratio.
    /// </summary>
    private const float MIN_ROI = 2.00f;
    /// <summary>
    /// Hiring thresholds grow linearly with headcount: the nth researcher needs profit above 60 + n
    /// * 30 and money above 6000 + n * 3000, so the third needs profit over 150 and money over
    /// 15000.
    /// </summary>
    private const int RESEARCHER_PROFIT_INC = 30;
    private const int RESEARCHER_CASH_INC = 3000;
    /// <summary>
    /// Explorer thresholds grow twice as fast as researcher ones: the second explorer needs profit
    /// over 60 + 2 * 60 = 180 and money over 6000 + 2 * 6000 = 18000.
    /// </summary>
    private const int EXPLORER_PROFIT_INC = 60;
    private const int EXPLORER_CASH_INC = 6000;
    /// <summary>
    /// This tuning value and the three below it are read only through the static getters in this
    /// file.
    /// </summary>
    private const float DIVERSIFICATION_ROI_FACTOR = 0.0023f;
    private const int PARALLEL_MACHINES_COMPETENCE = 6;
    private const float CHASE_PLAYER_FACTOR = 0.2f;
    private const float CHASE_UNIQUE_FACTOR = 0.2f;
    private const int MAX_RESEARCHERS = 4;
    private const int MAX_EXPLORERS = 3;

	/// <summary>
	/// Colour shared by every instance and handed out by GetColor.
	/// </summary>
	private static Color color = TWMath.ColorFromHex (0xCA89FFFF);
    /// <summary>
    /// Recomputed on every read from the current game settings, at 2.5 sockets per configured
    /// socket, so a setting of 4 gives 10 per plot. It is a double, which is why leftoverSockets is
    /// a double too.
    /// </summary>
    private double SOCKETS_PER_PLOT { get { return 2.5 * SingletonPrefab<Backbone>.instance.currentGame.gameSettings.numberOfSockets; } }
	/// <summary>
	/// Static getters expose the tuning constants to other classes without making them public.
	/// </summary>
	public static int GetMiddleAiValueFactor() { return MIDDLE_AI_VALUE; }
    public static float GetDiversificationRoiFactor() { return DIVERSIFICATION_ROI_FACTOR; }
    public static float GetChasePlayerFactor() { return CHASE_PLAYER_FACTOR; }
    public static float GetChaseUniqueFactor() { return CHASE_UNIQUE_FACTOR; }
    public static int GetParallelMachinesCompetence() { return PARALLEL_MACHINES_COMPETENCE; }
    public static Color GetColor() { return color; }
    
    /// <summary>
    /// Used as the key into companyByPlayer and, when present, into aiSpecById, and as the player
    /// id for market history and salary lookups.
    /// </summary>
    public string aiName = null;
    /// <summary>
    /// Base competence before the revenue adjustment in GetModifiedAICompetence.
    /// GetTicksBetweenPatents uses this raw value.
    /// </summary>
    public int aiCompetence;
    /// <summary>
    /// Price of the next plot to buy. Each purchase advances it with Plot.IncreaseCost, and
    /// GetPlotCost starts its cost sum from it.
    /// </summary>
    public int currentPlotPrice = 0;
    /// <summary>
    /// Capital spent since the last decision (builds and hires add, sales refund subtracts).
    /// DecisionUpdate adds it back into profit and then zeroes it.
    /// </summary>
    public int changeInCapital = 0;
    /// <summary>
    /// Unused capacity on plots already owned. Starting a build subtracts the line's needs, selling
    /// adds them back, and real plot costs only pay for what exceeds these values.
    /// </summary>
    public int leftoverSpace = 0;
    public double leftoverSockets = 0;
    /// <summary>
    /// Finished lines; only these sell product in SupplyUpdate.
    /// </summary>
    public List<AIProductionLine> currentLines = null;
    /// <summary>
    /// The single line under construction. While it is set, no new line is started and no line is
    /// sold just to make room.
    /// </summary>
    public AIProductionLine currentlyBuilding = null;
    /// <summary>
    /// Idle researchers only. Starting a project subtracts its projectSize and finishing it adds
    /// the staff back, so assigned staff are counted in totalResearchers but not here.
    /// </summary>
    public int nResearchers = 0;
    public List<AIResearch> currentlyResearching = null;
    public int nExplorers = 0;
    public List<AILocation> currentlyExploring = null;
    /// <summary>
    /// Tick of the last patent purchase; together with GetTicksBetweenPatents it spaces out patent
    /// buying.
    /// </summary>
    public int lastPatentTick = 0;
    /// <summary>
    /// Ranked candidate lines. An empty list is the signal for DecisionUpdate to regenerate them.
    /// </summary>
    private List<AIProductionLine> potentialLines = null;
    /// <summary>
    /// Working copy of the spec's plan. Stages are removed from the front as DoPlan reports them
    /// done.
    /// </summary>
    private List<AIPlan> currentPlan = null;
    /// <summary>
    /// Idle plus assigned researchers; this count drives the hire and fire thresholds.
    /// </summary>
    private int totalResearchers = 0;
    private int totalExplorers = 0;
    /// <summary>
    /// Turned on by a plan stage. From then on, every InactPlan also spends research upgrade
    /// points.
    /// </summary>
    private bool autoUpgrade = false;
    /// <summary>
    /// Money at the previous decision, used as the baseline for profit.
    /// </summary>
    private int lastMoney;
    private int profit;
    private CompanyData companyData;
	private AISpec aiSpec;

	public int researcherLeaning = MIDDLE_AI_VALUE - 1;
	public int explorerLeaning = MIDDLE_AI_VALUE - 1;
	public int locationSway = 1;

    /// <summary>
    /// Read only by DrawGUI's research page, which shows a machine count for any entry it holds.
    /// </summary>
    private Dictionary<EquipmentSpec, float> cachedMachineCounts;

    /// <summary>
    /// A value of 0 means the map's plot count has not been read yet.
    /// </summary>
    private int _maxPlots;
    /// <summary>
    /// A value of 0 means not computed, so the getter also recomputes whenever the result itself is
    /// 0.
    /// </summary>
    private int _currentPlots;
    /// <summary>
    /// A value of -1 means no cached value. Both update methods reset it so it tracks current
    /// revenues.
    /// </summary>
    private int _modifiedAICompetenceCache = -1;

    /// <summary>
    /// Debug settings are static, so the last Init call sets them for every instance.
    /// </summary>
    private static bool LOG_AI = false;
    private static int HIDDEN_VERBOSITY;
    private static int VISIBLE_VERBOSITY;

    /// <summary>
    /// Equipment specs are looked up by id on first use and then cached statically, so all
    /// instances share them.
    /// </summary>
    private static EquipmentSpec _multi;
    private static EquipmentSpec _shaker;
    private static EquipmentSpec _agg;
    private static EquipmentSpec _ion;
    private static EquipmentSpec _eva;
    private static EquipmentSpec _dis;
    private static EquipmentSpec _creamer;
    private static EquipmentSpec _pillMaker;
    private static EquipmentSpec _sachetMaker;
    private static EquipmentSpec _syringeMaker;

    /// <summary>
    /// The multimixer is required to pull a catalyst in from a second ingredient.
    /// </summary>
    private static EquipmentSpec multi
    {
        get
        {
            if (_multi == null)
            {
                _multi = SingletonPrefab<Backbone>.instance.store.equipmentSpecsById["multimixer"];
            }
            return _multi;
        }
    }

    private static EquipmentSpec shaker
    {
        get
        {
            if (_shaker == null)
            {
                _shaker = SingletonPrefab<Backbone>.instance.store.equipmentSpecsById["shaker"];
            }
            return _shaker;
        }
    }

    /// <summary>
    /// The agglomerator and ioniser provide the three-step concentration moves, and the evaporator
    /// and dissolver the one-step moves.
    /// </summary>
    private static EquipmentSpec agg
    {
        get
        {
            if (_agg == null)
            {
                _agg = SingletonPrefab<Backbone>.instance.store.equipmentSpecsById["agglomerator"];
            }
            return _agg;
        }
    }

    private static EquipmentSpec ion
    {
        get
        {
            if (_ion == null)
            {
                _ion = SingletonPrefab<Backbone>.instance.store.equipmentSpecsById["ioniser"];
            }
            return _ion;
        }
    }

    private static EquipmentSpec eva
    {
        get
        {
            if (_eva == null)
            {
                _eva = SingletonPrefab<Backbone>.instance.store.equipmentSpecsById["evaporator"];
            }
            return _eva;
        }
    }

    private static EquipmentSpec dis
    {
        get
        {
            if (_dis == null)
            {
                _dis = SingletonPrefab<Backbone>.instance.store.equipmentSpecsById["dissolver"];
            }
            return _dis;
        }
    }

    private static EquipmentSpec creamer
    {
        get
        {
            if (_creamer == null)
            {
                _creamer = SingletonPrefab<Backbone>.instance.store.equipmentSpecsById["cream_maker"];
            }
            return _creamer;
        }
    }

    /// <summary>
    /// The four finishing machines each produce one candidate variant in ChooseMachineForFinish.
    /// </summary>
    private static EquipmentSpec pillMaker
    {
        get
        {
            if (_pillMaker == null)
            {
                _pillMaker = SingletonPrefab<Backbone>.instance.store.equipmentSpecsById["pill_maker"];
            }
            return _pillMaker;
        }
    }

    private static EquipmentSpec sachetMaker
    {
        get
        {
            if (_sachetMaker == null)
            {
                _sachetMaker = SingletonPrefab<Backbone>.instance.store.equipmentSpecsById["sachet_maker"];
            }
            return _sachetMaker;
        }
    }

    private static EquipmentSpec syringeMaker
    {
        get
        {
            if (_syringeMaker == null)
            {
                _syringeMaker = SingletonPrefab<Backbone>.instance.store.equipmentSpecsById["syringe_maker"];
            }
            return _syringeMaker;
        }
    }

    /// <summary>
    /// Number of plots on the whole map, counted once per instance. A build that would exceed it
    /// forces a sale instead.
    /// </summary>
    private int maxPlots
    {
        get
        {
            if (_maxPlots == 0)
            {
                _maxPlots = SingletonPrefab<Backbone>.instance.currentGame.map.CountPlots();
            }
            return _maxPlots;
        }
    }

    /// <summary>
    /// Owned plots, derived from space: leftover space plus each line's real space, divided by
    /// SPACE_PER_PLOT with integer division. For example, 20 spare plus lines of 40 and 60 gives
    /// 120 / 60 = 2.
    /// </summary>
    private int currentPlots
    {
        get
        {
            if (_currentPlots == 0)
            {
                int totalSpace = leftoverSpace;
                foreach (AIProductionLine line in currentLines)
                {
                    totalSpace += line.GetRealSpace(aiCompetence);
                }
                // This excludes the space of currentlyBuilding, which was already subtracted from
                // leftoverSpace when the build started.
                _currentPlots = totalSpace / SPACE_PER_PLOT;
            }
            return _currentPlots;
        }
        // The build step increments through this setter, which writes back after the getter has
        // filled the cache.
        set
        {
            _currentPlots = value;
        }
    }

    /// <summary>
    /// Proxies the shared company record, so every spend or sale here changes the company's real
    /// balance.
    /// </summary>
    private int money
    {
        get { return GetCompanyData().money; }
        set { GetCompanyData().money = value; }
    }

    public CompanyData GetCompanyData()
    {
        return companyData;
    }

    /// <summary>
    /// Scales competence by how far the human player's total revenue exceeds this company's,
    /// clamped to the range from base competence to 10. If the company has no revenue yet, the base
    /// value is returned without caching.
    /// </summary>
    public int GetModifiedAICompetence()
    {
        if (_modifiedAICompetenceCache > -1)
        {
            return _modifiedAICompetenceCache;
        }

        if (companyData.totalRevenue == 0)
        {
            return aiCompetence;
        }
        // For example, competence 6 with player revenue 30000 against this company's 20000 gives 6
        // * 30000 / 20000 = 9 with integer division. If this company out-earns the player, the
        // ratio drops below 1 and the clamp keeps the base value.
        int adjusted = (aiCompetence * SingletonPrefab<Backbone>.instance.currentGame.playerData.totalRevenue) / companyData.totalRevenue;
        _modifiedAICompetenceCache = Mathf.Max(aiCompetence, Mathf.Min(10, adjusted));
        return _modifiedAICompetenceCache;
    }

    /// <summary>
    /// Initialises a brand-new company with one plot's worth of space and sockets and no staff.
    /// Init must still be called afterwards.
    /// </summary>
    public void NewAI(int startingPlotPrice, List<int> startingIngredients, string id, int aiCompetence)
    {
        aiName = id;
        companyData = SingletonPrefab<Backbone>.instance.currentGame.companyByPlayer[aiName];
        // Snapshot of current money, so the first profit measures change from this point.
        lastMoney = money;
        currentPlotPrice = startingPlotPrice;
        leftoverSpace = SPACE_PER_PLOT;
        leftoverSockets = SOCKETS_PER_PLOT;
        nResearchers = 0;
        nExplorers = 0;
        
        this.aiCompetence = aiCompetence;
    }

    /// <summary>
    /// Must run after NewAI or after the public fields have been restored, and before any update.
    /// Reloads debug settings, resolves the company and spec, re-initialises restored projects and
    /// lines (or creates empty lists), and recounts total staff.
    /// </summary>
    public void Init()
    {
        LOG_AI = SingletonPrefab<Backbone>.instance.store.GetBoolSetting("DEBUG", "LOG_AI", false);
        HIDDEN_VERBOSITY = SingletonPrefab<Backbone>.instance.store.GetIntSetting("DEBUG", "AI_VERBOSITY_HIDDEN", 5);
        VISIBLE_VERBOSITY = SingletonPrefab<Backbone>.instance.store.GetIntSetting("DEBUG", "AI_VERBOSITY", 5);

        if (companyData == null)
        {
            companyData = SingletonPrefab<Backbone>.instance.currentGame.companyByPlayer[aiName];
        }

        // An AI id without its own spec falls back to the spec named by the company's face.
        if (SingletonPrefab<Backbone>.instance.store.aiSpecById.ContainsKey(aiName))
        {
            aiSpec = SingletonPrefab<Backbone>.instance.store.aiSpecById[aiName];

        } else
        {
            aiSpec = SingletonPrefab<Backbone>.instance.store.aiSpecById[companyData.face];
        }


        // The display name comes from a localisation key built from the spec id.
        companyData.displayName = SingletonPrefab<Backbone>.instance.SS("&company."+aiSpec.id+">");

        // Resets the baseline so the first profit after Init does not count earlier balance
        // changes.
        lastMoney = money;

        if (currentLines == null)
        {
            currentLines = new List<AIProductionLine>();
        }
        else
        {
            foreach (AIProductionLine p in currentLines)
            {
                p.Init();
            }
        }

        if (currentlyResearching == null)
        {
            currentlyResearching = new List<AIResearch>();
        }
        else
        {
            foreach (AIResearch r in currentlyResearching)
            {
                r.Init(companyData);
            }
        }

        if (currentlyExploring == null)
        {
            currentlyExploring = new List<AILocation>();
        }
        else
        {
            foreach (AILocation l in currentlyExploring)
            {
                l.Init(companyData);
            }
        }

        if (currentlyBuilding != null)
        {
            currentlyBuilding.Init();
        }

        // Always starts empty, so the first DecisionUpdate regenerates candidates.
        potentialLines = new List<AIProductionLine>();

        // Totals are rebuilt as idle staff plus the projectSize of every running project, matching
        // how starting and finishing projects move staff.
        totalResearchers = nResearchers;
        foreach (AIResearch r in currentlyResearching)
        {
            totalResearchers += r.GetResearch().projectSize;
        }

        totalExplorers = nExplorers;
        foreach (AILocation l in currentlyExploring)
        {
            totalExplorers += l.GetIngredient().projectSize;
        }
	}


    /// <summary>
    /// Order matters: profit is measured first, candidates are regenerated and re-priced, existing
    /// lines are checked for sale and patents, one build may start, a sale may follow, and the plan
    /// runs last.
    /// </summary>
    public void DecisionUpdate()
    {
        _modifiedAICompetenceCache = -1;
        // Capital spending is added back so investment does not read as a loss. For example, if
        // money goes from 10000 to 10500 and 2000 went on a build, profit is (500 + 2000) / 5 =
        // 500.
        profit = (money - lastMoney + changeInCapital) / 5;
        changeInCapital = 0;
        lastMoney = money;



        // Anything that clears the list (upgrades, finished projects, Init) leads to a full
        // rebuild here.
        if (potentialLines.Count == 0)
        {
            GenerateNewObjectives();
        }

        if (currentlyBuilding != null)
        {
            // The line under construction already owns its plots, so it is priced with the
            // theoretical whole-plot cost only.
            currentlyBuilding.SetPlotCost(GetPlotCost(currentlyBuilding.GetRealSpace(GetModifiedAICompetence()), currentlyBuilding.GetNumberOfSockets(), true), default(PlotInfo));
            currentlyBuilding.CalculateReturn(companyData, aiSpec.diversificationLeaning, GetModifiedAICompetence(), aiSpec, true);
        }

        foreach (AIProductionLine l in potentialLines)
        {
            // Candidates get two costs: the theoretical cost for all the plots they need, and the
            // real cost for only the plots beyond the current spare space and sockets.
            l.SetPlotCost(GetPlotCost(l.GetRealSpace(GetModifiedAICompetence()), l.GetNumberOfSockets(), true), GetPlotCost(l.GetRealSpace(GetModifiedAICompetence()), l.GetNumberOfSockets(), false));
            l.CalculateFixedCost(GetModifiedAICompetence(), companyData);
            l.CalculateReturn(companyData, aiSpec.diversificationLeaning, GetModifiedAICompetence(), aiSpec, true);
        }

        // List.Sort applies AIProductionLine's own comparison, and the rest of this method treats
        // index 0 as the candidate to build or beat.
        potentialLines.Sort();
        AIProductionLine slowestLine = null;
        bool forceSell = false;
        bool patentsResearched = companyData.research.IsStringValueUnlocked("patents");
        
        // The first line with negative per-turn profit is marked for a forced sale and ends the
        // loop, so lines after it skip the patent check this decision. Otherwise, while nothing is
        // being built, the line with the lowest return becomes the sale candidate, provided its
        // return times sellFactor is below the top candidate's and profit stays above the margin
        // without it.
        foreach (AIProductionLine l in currentLines)
        {
            l.SetPlotCost(GetPlotCost(l.GetRealSpace(GetModifiedAICompetence()), l.GetNumberOfSockets(), true), default(PlotInfo));
            l.CalculateReturn(companyData, aiSpec.diversificationLeaning, GetModifiedAICompetence(), aiSpec, false);
            if (l.GetProfitPerTurn() < 0)
            {
                slowestLine = l;
                forceSell = true;
                break;
            }
            else if (currentlyBuilding == null && l.GetReturn() * aiSpec.sellFactor < potentialLines[0].GetReturn() && profit - l.GetProfitPerTurn() > PROFIT_PADDING)
            {
                if (slowestLine == null || l.GetReturn() < slowestLine.GetReturn())
                {
                    slowestLine = l;
                }
            }

            //NEW PATENT CODE
            Patent p = SingletonPrefab<Backbone>.instance.currentGame.GetPatentWithId(Patent.GetPatentId(l.GetFinishedDrug()), companyData.player);
            // A patent is bought only when enough ticks have passed since the last one, this
            // company holds no patent on the product, patents are researched, the product
            // qualifies, and its value beats the spec's threshold.
            if (SingletonPrefab<Backbone>.instance.tickManager.tickNumber >= lastPatentTick + GetTicksBetweenPatents()
                         && p == null && patentsResearched && PatentDialog.CanCompanyPatentProduct(companyData, l.GetFinishedDrug().effects, l.GetFinishedDrug().concentration)
                         && l.GetPatentValue() > aiSpec.patentValueThreshold)
            {
                // Tries durations from the last index down to the first and buys the first one
                // whose cost still leaves CASH_PADDING, so at most one patent per line per
                // decision.
                for (int i = PatentDialog.PATENT_DURATIONS.Length - 1; i >= 0; i--)
                {
                    int cost = PatentDialog.GetCostForDurationAndCompany(companyData, i);
                    if (money >= cost + CASH_PADDING)
                    {
                        money -= cost;
                        companyData.AddPatentCost(cost);
                        companyData.StartPatent(l.GetFinishedDrug(), PatentDialog.PATENT_DURATIONS[i], PatentDialog.GetDraftingPeriodForDurationAndCompany(companyData, i), cost);
                        lastPatentTick = SingletonPrefab<Backbone>.instance.tickManager.tickNumber;




                        break;
                    }
                }
            }
        }

        // Building is considered only when no construction is in progress.
        if (currentlyBuilding == null)
        {
            // With low profit, unaffordable candidates are dropped from the front so a cheaper one
            // can be built. With higher profit, the top candidate is kept and the AI waits to
            // afford it.
            if (profit < 100)
            {
                while (potentialLines.Count > 0 && potentialLines[0].GetTotalCost(companyData) + CASH_PADDING > money)
                {
                    potentialLines.RemoveAt(0);
                }
            }

            if (potentialLines.Count > 0)
            {
                if (potentialLines[0].GetReturn() > MIN_ROI)
                {
                    // Buying more plots than the map has would be impossible, so the AI forces a
                    // sale instead; that sale only happens if a sale candidate was found above.
                    if (potentialLines[0].GetRealPlotInfo().numberOfPlots + currentPlots > maxPlots)
                    {
                        forceSell = true;
                    }
                    else if (potentialLines[0].GetTotalCost(companyData) + CASH_PADDING <= money)
                    {
                        // The candidate is cloned so the ranked list keeps its own copy unchanged.
                        currentlyBuilding = potentialLines[0].Clone();
                        currentlyBuilding.StartBuild(GetModifiedAICompetence());
                        int buildCost = currentlyBuilding.GetBuildCost();
                        money -= buildCost;
                        GetCompanyData().AddCapitalCost(buildCost);
                        // Recording the build cost in changeInCapital keeps it out of the next
                        // profit figure.
                        changeInCapital += buildCost;

                        // Each real plot bought adds one plot of space and sockets and raises the
                        // next plot price. For example, 2 plots at spare space 20 give 20 + 120 =
                        // 140 before the line's own space is reserved.
                        int numPlotsToGet = potentialLines[0].GetRealPlotInfo().numberOfPlots;
                        while (numPlotsToGet > 0)
                        {
                            leftoverSpace += SPACE_PER_PLOT;
                            leftoverSockets += SOCKETS_PER_PLOT;
                            currentPlotPrice = Plot.IncreaseCost(currentPlotPrice);
                            numPlotsToGet--;
                            currentPlots++;
                        }
                        // The new line's needs are reserved only after the new plots have been
                        // added.
                        leftoverSpace -= currentlyBuilding.GetRealSpace(GetModifiedAICompetence());
                        leftoverSockets -= currentlyBuilding.GetNumberOfSockets();
                    }
                }
            }
        }

        // A line is sold when forced, or when nothing is building and the top candidate does not
        // fit in the spare space or sockets.
        if (slowestLine != null)
        {
            if (forceSell ||
                (currentlyBuilding == null
                && potentialLines.Count > 0
                && (potentialLines[0].GetNumberOfSockets() > leftoverSockets || potentialLines[0].GetRealSpace(GetModifiedAICompetence()) > leftoverSpace)
                )
                )
            {
                SellProductionLine(slowestLine);
            }
        }

        // The plan runs every decision, after building and selling.
        InactPlan();
    }

    /// <summary>
    /// Wait between patents: competence 7 gives (10 - 7) * 45 = 135 ticks, and competence 10 gives
    /// 0, meaning no wait.
    /// </summary>
    private int GetTicksBetweenPatents()
    {
        return (10 - aiCompetence) * 45;
    }

    /// <summary>
    /// Refunds half the build cost, after fixed costs are recalculated at the current modified
    /// competence. For example, a build cost of 5000 returns 2500. The refund is recorded as
    /// negative capital so it does not inflate profit, and the line's space and sockets go back to
    /// the spare pool.
    /// </summary>
    private void SellProductionLine(AIProductionLine p)
    {
        p.CalculateFixedCost(GetModifiedAICompetence(), companyData);
        int c = p.GetBuildCost() / 2;
        GetCompanyData().AddCapitalCost(-c);
        money += c;
        changeInCapital -= c;
        leftoverSpace += p.GetRealSpace(GetModifiedAICompetence());
        leftoverSockets += p.GetNumberOfSockets();
        currentLines.Remove(p);
    }

    /// <summary>
    /// Copies the plan on first use, fires staff if profit has dropped, spends ingredient points,
    /// spends research points once auto-upgrade is on, then completes plan stages from the front
    /// until one reports it cannot finish yet.
    /// </summary>
    private void InactPlan()
    {
        if (currentPlan == null)
        {
            if (aiSpec.plan != null)
            {
                // Copies the list so that removing finished stages leaves the spec's plan intact.
                currentPlan = new List<AIPlan>(aiSpec.plan);
            }
            else
            {
                currentPlan = new List<AIPlan>();
            }
        }

        FireWorkers();

        AutoSpendIngredientUpgradePoints();
        
        if (autoUpgrade)
        {
            AutoSpendResearchUpgradePoints();
        }

        if (currentPlan.Count > 0)
        {

            bool doneStage = false;
            while (!doneStage && currentPlan.Count > 0)
            {
                AIPlan next = currentPlan[0];

                if (DoPlan(next))
                {
                    currentPlan.RemoveAt(0);
                }
                else
                {
                    doneStage = true;
                }
            }
        }
    }

    /// <summary>
    /// Upgrades at most one ingredient level per call, choosing the ingredient with the best sales
    /// per upgrade point, and only if enough points have accrued.
    /// </summary>
    private void AutoSpendIngredientUpgradePoints()
    {
        if (companyData.explorationUpgrades.availableUpgradePoints == 0)
        {
            return;
        }
        DrugSpec bestIngredient = GetUpgradeIngredient();

        if (bestIngredient == null)
        {
            return;
        }

        var progress = companyData.research.GetIngredientProgressByNumber(bestIngredient.ingredientNumber);

        if (progress.upgradeLevel >= DrugListItem.MAX_UPGRADE_LEVEL)
        {
            Debug.LogWarning("Shouldn't see this. Upgrade level is already at max.");
            return;
        }

        if (companyData.explorationUpgrades.availableUpgradePoints >= progress.GetDrugSpec().GetUpgradeCost(progress.upgradeLevel))
        {
            DrugListItem.UpgradeIngredient(companyData, bestIngredient, progress.upgradeLevel);
            // Upgrades change line economics, so candidates are rebuilt at the next decision.
            potentialLines.Clear();
        }
    }

    /// <summary>
    /// Picks the cheapest researched upgrade still below both the global and per-spec level caps.
    /// The sentinel of 99 means upgrades costing 99 or more are never picked, and on ties the first
    /// one found wins.
    /// </summary>
    private void AutoSpendResearchUpgradePoints()
    {
        if (companyData.researchUpgrades.availableUpgradePoints == 0)
        {
            return;
        }

        ResearchProgress cheapestProgress = null;
        int cheapestCost = 99;

        foreach (ResearchProgress rp in companyData.research.researchProgress)
        {
            if (rp.IsResearched() &&
                rp.upgradeLevel < ResearchBox.MAX_UPGRADE_LEVEL &&
                rp.GetResearchSpec().upgrades != null &&
                rp.upgradeLevel < rp.GetResearchSpec().upgrades.Length &&
                rp.GetResearchSpec().GetUpgradeCost(rp.upgradeLevel) < cheapestCost
                )
            {
                cheapestProgress = rp;
                cheapestCost = rp.GetResearchSpec().GetUpgradeCost(rp.upgradeLevel);
            }
        }

        if (cheapestProgress == null)
        {
            return;
        }

        if (companyData.researchUpgrades.availableUpgradePoints >= cheapestProgress.GetResearchSpec().GetUpgradeCost(cheapestProgress.upgradeLevel))
        {
            ResearchBox.UnlockUpgrade(companyData, cheapestProgress.GetResearchSpec(), cheapestProgress.upgradeLevel);
            potentialLines.Clear();
        }
    }

    /// <summary>
    /// Returns true when the stage is finished or should be skipped, so InactPlan removes it, and
    /// false to keep it at the front and stop processing further stages this decision.
    /// </summary>
    private bool DoPlan(AIPlan nextStage)
    {
        // Research stage: disabled or already researched research is skipped. Otherwise it needs
        // at least one researched connection, hires until idle researchers cover the project size,
        // and then starts the project.
        if (nextStage.research != null)
        {
            if (SingletonPrefab<Backbone>.instance.currentGame.disabledResearch != null && SingletonPrefab<Backbone>.instance.currentGame.disabledResearch.Contains(nextStage.research))
            {
                return true;
            }
            ResearchSpec researchSpec = SingletonPrefab<Backbone>.instance.store.researchById[nextStage.research];
            if (companyData.research.GetProgressBySpec(researchSpec).IsResearched())
            {
                return true;
            }
            else
            {
                bool hasPrereq = false;
                foreach (ResearchSpec.Connection c in researchSpec.connections)
                {
                    if (companyData.research.GetProgressBySpec(c.GetSpec()).IsResearched())
                    {
                        hasPrereq = true;
                        break;
                    }
                }
                if (!hasPrereq)
                {
                    return false;
                }
                // For example, a project of size 3 with 1 idle researcher needs two hires, each
                // passing the profit and cash tests. Any failed hire blocks the stage until a
                // later decision.
                while (nResearchers < researchSpec.projectSize)
                {
                    if (!TryHireResearcher())
                    {
                        return false;
                    }
                }

                AIResearch r = new AIResearch(researchSpec, 0, companyData);
                r.Assign();
                nResearchers -= researchSpec.projectSize;
                currentlyResearching.Add(r);

                return true;
            }
        }
        else if (nextStage.explore > 0)
        {
            // Explore stage: done once available ingredients plus running explorations reach the
            // target. For example, a target of 5 with 3 available and 1 running starts one more
            // exploration.
            if (companyData.research.GetNumberOfAvailableIngredients() + currentlyExploring.Count >= nextStage.explore)
            {
                return true;
            }
            DrugSpec drugSpec = GetNextLocation();
            // With nothing left that can be explored, the stage counts as done rather than
            // blocking the plan.
            if (drugSpec == null)
            {
                return true;
            }
            while (nExplorers < drugSpec.projectSize)
            {
                if (!TryHireExplorer())
                {
                    return false;
                }
            }

            AILocation r = new AILocation(drugSpec, 0, companyData);
            r.Assign();
            nExplorers -= drugSpec.projectSize;
            currentlyExploring.Add(r);

            // Returns false even after starting, so the stage stays at the front and is re-checked
            // next decision, finishing once the count reaches the target.
            return false;
        }
        else if (nextStage.upgradeResearch != null)
        {
            // Upgrade-research stage: skipped if the research is disabled, not researched, or has
            // no upgrades. Otherwise levels are bought one by one up to the target.
            if (SingletonPrefab<Backbone>.instance.currentGame.disabledResearch != null
                && SingletonPrefab<Backbone>.instance.currentGame.disabledResearch.Contains(nextStage.upgradeResearch.id))
            {
                return true;
            }

            ResearchSpec researchSpec = SingletonPrefab<Backbone>.instance.store.researchById[nextStage.upgradeResearch.id];
            ResearchProgress progress = companyData.research.GetProgressBySpec(researchSpec);
            if (!progress.IsResearched() || progress.GetResearchSpec().upgrades == null)
            {
                return true;
            }

            // Stops at the lowest of the target level, the global maximum and the spec's number of
            // upgrades.
            while (progress.upgradeLevel < nextStage.upgradeResearch.value
                && progress.upgradeLevel < ResearchBox.MAX_UPGRADE_LEVEL
                && progress.upgradeLevel < progress.GetResearchSpec().upgrades.Length)
            {
                if (companyData.researchUpgrades.availableUpgradePoints >= progress.GetResearchSpec().GetUpgradeCost(progress.upgradeLevel))
                {
                    ResearchBox.UnlockUpgrade(companyData, researchSpec, progress.upgradeLevel);
                    potentialLines.Clear();
                }
                else
                {
                    // When points run short, one researcher is hired if fewer than 5 are idle,
                    // since SupplyUpdate adds research upgrade progress based on the idle count.
                    // The stage then blocks.
                    if (nResearchers < 5)
                    {
                        TryHireResearcher();
                    }
                    return false;
                }

            }

            return true;
        }
        else if (nextStage.upgradeIngredient > 0)
        {
            // Upgrade-ingredient stage: the target is the sum of upgrade levels across all
            // ingredients, not one ingredient's level.
            int totalLevels = 0;
            foreach (IngredientProgress ipx in companyData.research.ingredientProgress)
            {
                totalLevels += ipx.upgradeLevel;
            }

            if (totalLevels >= nextStage.upgradeIngredient)
            {
                return true;
            }

            DrugSpec bestIngredient = GetUpgradeIngredient();

            if (bestIngredient == null)
            {
                return true;
            }

            var progress = companyData.research.GetIngredientProgressByNumber(bestIngredient.ingredientNumber);

            if (progress.upgradeLevel >= DrugListItem.MAX_UPGRADE_LEVEL)
            {
                Debug.LogWarning("Shouldn't see this. Upgrade level is already at max.");
                return true;
            }

            if (companyData.explorationUpgrades.availableUpgradePoints >= progress.GetDrugSpec().GetUpgradeCost(progress.upgradeLevel))
            {
                DrugListItem.UpgradeIngredient(companyData, bestIngredient, progress.upgradeLevel);
                potentialLines.Clear();
                // One level per decision; the stage stays in place so the total is re-checked next
                // time.
                return false;
            }

            // Exploration upgrade progress in SupplyUpdate depends on idle explorers, so one is
            // hired if fewer than 2 are idle.
            if (nExplorers < 2)
            {
                TryHireExplorer();
            }
            return false;

        }
        else if (nextStage.autoUpgrade)
        {
            // Switching auto-upgrade on is immediate and completes the stage.
            autoUpgrade = true;
            return true;
        }
        // Any other kind of stage, including auto-explore, is treated as done.
        return true;
    }

    /// <summary>
    /// Picks the undiscovered, not-yet-explored ingredient with an unlocked location and the
    /// smallest projectSize. The list is shuffled first so ties break randomly, because only a
    /// strictly smaller size replaces the current pick.
    /// </summary>
    private DrugSpec GetNextLocation()
    {
        DrugSpec result = null;
        List<IngredientProgress> ips = new List<IngredientProgress>(companyData.research.ingredientProgress);
        TWMath.KnuthShuffle(ips);
        foreach (IngredientProgress ip in ips)
        {
            if (ip.IsDiscovered() || IsCurrentlyExploringIngredient(ip))
            {
                continue;
            }
            if (companyData.research.GetLocationUnlocked(ip.GetDrugSpec().location.type))
            {
                if (result == null || ip.GetDrugSpec().projectSize < result.projectSize)
                {
                    result = ip.GetDrugSpec();
                }
            }
        }

        return result;
    }

    private bool IsCurrentlyExploringIngredient(IngredientProgress p)
    {
        foreach (AILocation aiLocation in currentlyExploring)
        {
            if (p.GetDrugSpec() == aiLocation.GetIngredient())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Ranks discovered, non-maxed ingredients by this company's sales divided by the next upgrade
    /// cost, with integer division. For example, 1200 sales at a cost of 3 scores 400. Ingredients
    /// with no demand history are skipped, and the sentinel of -99 lets a zero score still win.
    /// </summary>
    private DrugSpec GetUpgradeIngredient()
    {
        DrugSpec bestIngredient = null;
        int bestIngredientSalesPerUpgrade = -99;

        foreach (IngredientProgress ipx in companyData.research.ingredientProgress)
        {
            if (ipx.IsDiscovered() && ipx.upgradeLevel < DrugListItem.MAX_UPGRADE_LEVEL)
            {
                MarketSimulator.History ipxHistory;
                if (!SingletonPrefab<Backbone>.instance.marketSimulator.demandById.TryGetValue(ipx.GetDrugSpec(), out ipxHistory))
                {
                    continue;
                }

                int ipxSalesPerUpgrade = ipxHistory.GetIngredientSalesForPlayer(aiName) / ipx.GetDrugSpec().GetUpgradeCost(ipx.upgradeLevel);
                if (ipxSalesPerUpgrade > bestIngredientSalesPerUpgrade)
                {

                    bestIngredient = ipx.GetDrugSpec();
                    bestIngredientSalesPerUpgrade = ipxSalesPerUpgrade;
                }
            }
        }
        return bestIngredient;
    }

    /// <summary>
    /// Fires at most one idle researcher and one idle explorer per decision, when profit falls
    /// below half the hiring requirement for the current total minus one. For example, 4
    /// researchers gives a requirement of 60 + 3 * 30 = 150, so one is fired if profit is below 75.
    /// </summary>
    private void FireWorkers()
    {
        if (nResearchers > 0 && profit < Mathf.RoundToInt(GetResearcherHireProfitRequirement(totalResearchers - 1) / 2.0f))
        {
            FireResearcher();
        }

        if (nExplorers > 0 && profit < Mathf.RoundToInt(GetExplorerHireProfitRequirement(totalExplorers - 1) / 2.0f))
        {
            FireExplorer();
        }
    }

    /// <summary>
    /// Only idle staff are ever fired, so the idle count and the total drop together.
    /// </summary>
    private void FireResearcher()
    {
        nResearchers--;
        totalResearchers--;
    }

    private void FireExplorer()
    {
        nExplorers--;
        totalExplorers--;
    }

    /// <summary>
    /// The parameter shadows the field of the same name; callers pass the headcount they want
    /// tested.
    /// </summary>
    private int GetResearcherHireProfitRequirement(int totalResearchers)
    {
		return PROFIT_PADDING + totalResearchers * RESEARCHER_PROFIT_INC;
    }

    private int GetResearcherHireCashRequirement(int totalResearchers)
    {
		return CASH_PADDING + totalResearchers * RESEARCHER_CASH_INC;
    }

    private int GetExplorerHireProfitRequirement(int totalExplorers)
    {
        return PROFIT_PADDING + totalExplorers * EXPLORER_PROFIT_INC;
    }

    private int GetExplorerHireCashRequirement(int totalExplorers)
    {
        return CASH_PADDING + totalExplorers * EXPLORER_CASH_INC;
    }

    /// <summary>
    /// Tests the thresholds for the headcount after hiring, then pays the base hire cost as capital
    /// so it does not count against profit.
    /// </summary>
    private bool TryHireResearcher()
    {
        if (profit > GetResearcherHireProfitRequirement(totalResearchers + 1) && money > GetResearcherHireCashRequirement(totalResearchers + 1))
        {
            nResearchers++;
            totalResearchers++;
            int researcherCost = WorkforceManager.GetBaseHireCostForType(WorkforceType.RESEARCHER);
            money -= researcherCost;
            GetCompanyData().AddCapitalCost(researcherCost);
            changeInCapital += researcherCost;
            return true;
        }
        return false;
    }

    private bool TryHireExplorer()
    {
        if (profit > GetExplorerHireProfitRequirement(totalExplorers + 1) && money > GetExplorerHireCashRequirement(totalExplorers + 1))
        {
            nExplorers++;
            totalExplorers++;
            int explorerCost = WorkforceManager.GetBaseHireCostForType(WorkforceType.EXPLORER);
            money -= explorerCost;
            GetCompanyData().AddCapitalCost(explorerCost);
            changeInCapital += explorerCost;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Per-tick cash flow: ingredient buying for the line under construction and its completion,
    /// sales from finished lines, salaries, upgrade point progress, and research and exploration
    /// progress.
    /// </summary>
    public void SupplyUpdate()
    {
        _modifiedAICompetenceCache = -1;

        if (currentlyBuilding != null)
        {
            // The first entry is booked as ingredient cost and the second as process cost.
            int[] spend = currentlyBuilding.BuyIngredientsForInertia(companyData, aiName);
            money -= spend[0] + spend[1];
            GetCompanyData().AddIngredientCost(spend[0]);
            GetCompanyData().AddProcessCost(spend[1]);

            // A finished build moves to the producing lines and frees the single build slot.
            if (currentlyBuilding.IsFinishedBuilding(GetModifiedAICompetence()))
            {
                currentLines.Add(currentlyBuilding);
                currentlyBuilding = null;
            }
        }

        if (currentLines.Count > 0)
        {
            foreach (AIProductionLine l in currentLines)
            {
                // Only lines whose supply counter says a sale is due sell this tick.
                if (l.IncrementSupplyCounter())
                {
                    ProductData product = SingletonPrefab<Backbone>.instance.currentGame.GetProduct(l.GetFinishedDrug(), aiName);

                    // The product record is created on first sale, named, and announced only when
                    // a game GUI exists.
                    if (product == null)
                    {
                        product = SingletonPrefab<Backbone>.instance.currentGame.AddProduct(l.GetFinishedDrug(), aiName);
                        product.name = GenerateProductName(l.GetFinishedDrug());
                        if (SingletonPrefab<Backbone>.instance.gameGUI != null)
                        {
                            SingletonPrefab<Backbone>.instance.gameGUI.messageQueue.AddNewAIProductMessage(product);
                        }
                    }

                    Patent patent = SingletonPrefab<Backbone>.instance.currentGame.GetCompletedPatentWithId(product.GetPatentId());
                    // Another company's live patent blocks the sale for this tick: nothing is sold
                    // and no costs are booked.
                    if (patent != null && patent.GetPlayer() != companyData.player && !patent.IsExpired())
                    {
                        continue;
                    }

                    int[] revenue = l.SellDrug(companyData, aiName);

                    // The first entry is revenue, and the second and third are ingredient and
                    // process costs, netted into money.
                    money += revenue[0] - revenue[1] - revenue[2];
                    GetCompanyData().AddRevenue(revenue[0]);
                    GetCompanyData().AddIngredientCost(revenue[1]);
                    GetCompanyData().AddProcessCost(revenue[2]);
                }
            }
        }

        // Idle staff are paid the base salary here, while assigned staff are charged per project
        // below through GetSalaryForType.
        int researcherSpend = nResearchers * WorkforceManager.GetBaseSalaryForType(WorkforceType.RESEARCHER);
        int explorerSpend = nExplorers * WorkforceManager.GetBaseSalaryForType(WorkforceType.EXPLORER);

        money -= researcherSpend;
        money -= explorerSpend;
        GetCompanyData().AddResearcherCost(researcherSpend);
        GetCompanyData().AddExplorerCost(explorerSpend);
        // Upgrade points accrue from idle counts, which is why the plan hires idle staff when
        // points run short.
        companyData.researchUpgrades.AddProgress(UpgradeAccumulator.GetUpgradeProgress(WorkforceType.RESEARCHER, nResearchers));
        companyData.explorationUpgrades.AddProgress(UpgradeAccumulator.GetUpgradeProgress(WorkforceType.EXPLORER, nExplorers));

        if (currentlyResearching.Count > 0)
        {
            // An index loop is used with i-- after each removal, so the element that shifts into
            // the slot is not skipped.
            for (int i = 0; i < currentlyResearching.Count; i++)
            {
                AIResearch r = currentlyResearching[i];
                researcherSpend = r.projectSize * WorkforceManager.GetSalaryForType(WorkforceType.RESEARCHER, aiName);
                money -= researcherSpend;
                GetCompanyData().AddResearcherCost(researcherSpend);

                if (r.Increment(aiName))
                {
                    // On completion the research is unlocked, its staff return to the idle pool
                    // and candidates are cleared for regeneration.
                    companyData.research.UnlockResearch(r.GetResearch());
                    nResearchers += r.projectSize;
                    currentlyResearching.Remove(r);
                    i--;
                    potentialLines.Clear();
                }
            }
        }

        if (currentlyExploring.Count > 0)
        {
            for (int i = 0; i < currentlyExploring.Count; i++)
            {
                AILocation r = currentlyExploring[i];
                explorerSpend = r.projectSize * WorkforceManager.GetSalaryForType(WorkforceType.EXPLORER, aiName);
                money -= explorerSpend;
                GetCompanyData().AddExplorerCost(explorerSpend);

                if (r.Increment(aiName))
                {
                    // A finished exploration returns its explorers to the idle pool and clears
                    // candidates.
                    nExplorers += r.projectSize;
                    currentlyExploring.Remove(r);
                    i--;
                    potentialLines.Clear();
                }
            }
        }
    }

    /// <summary>
    /// For every non-negative effect on each discovered ingredient, follows its upgrade chain
    /// through each reaction's product and adds the candidate lines for every stage along the way.
    /// </summary>
    private void GenerateNewObjectives()
    {
        potentialLines.Clear();

        foreach (IngredientProgress ip in companyData.research.ingredientProgress)
        {
            if (!ip.IsDiscovered())
            {
                continue;
            }

            DrugSpec ing = ip.GetDrugSpec();
            foreach (Effect starting in ing.effects)
            {
                if (starting == null || starting.level < 0)
                {
                    continue;
                }
                Effect currentEffect = starting;
                while (currentEffect != null)
                {
                    List<AIProductionLine> newLines = CreateProductionLineForCure(currentEffect);
                    if (newLines != null)
                    {
                        potentialLines.AddRange(newLines);
                    }
                    if (currentEffect.GetReaction() != null && currentEffect.GetReaction().upgrade != null)
                    {
                        currentEffect = SingletonPrefab<Backbone>.instance.store.allEffects[currentEffect.GetReaction().upgrade.product];
                    }
                    else
                    {
                        currentEffect = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a line that raises an effect family from level 0 up to the cure's level. Level 0 must
    /// come from a discovered ingredient, and each step adds concentration machines and the upgrade
    /// machine, pulling in a catalyst when needed. At the target level it returns one variant per
    /// finishing machine. Returns null when any step is impossible, or when the cure's level is
    /// negative and the loop never runs.
    /// </summary>
    private List<AIProductionLine> CreateProductionLineForCure(Effect cure)
    {
        AIProductionLine l = new AIProductionLine();
        Effect current;
        DrugData wip = null;
        for (int pos = 0; pos <= cure.level; pos++)
        {
            current = SingletonPrefab<Backbone>.instance.store.effectsByFamily[cure.family][pos];
            if (pos == 0)
            {
                // Every matching ingredient is imported, and wip ends up as a copy of the last
                // match.
                foreach (IngredientProgress ip in companyData.research.ingredientProgress)
                {
                    if (!ip.IsDiscovered())
                    {
                        continue;
                    }

                    DrugSpec ing = ip.GetDrugSpec();
                    foreach (Effect e in ing.effects)
                    {
                        if (e == current)
                        {
                            l.ImportIngredient(ing, false);
                            // The effects array is cloned so that building the line never changes
                            // the ingredient spec.
                            wip = new DrugData((Effect[])ing.effects.Clone(), ing.type, ing.concentration);
                            l.SetWipDrug(wip);
                        }
                    }
                }
                if (wip == null)
                {
                    return null;
                }
            }

            if (current == cure)
            {
                // The final concentration is chosen and reached before the finishing machines are
                // added.
                int newConc = ChooseOptimumConcentration(wip.concentration, cure, l);
                int changeInConc = newConc - wip.concentration;
                List<EquipmentSpec> equipToChangeConc = ChooseMachinesForConcChange(wip.concentration, changeInConc);
                l.AddMachines(equipToChangeConc, this);


                return ChooseMachineForFinish(l);
            }

            // Moving past this level needs the machine named by the effect's upgrade reaction; if
            // it is locked, the whole chain fails.
            EquipmentSpec upgrade = SingletonPrefab<Backbone>.instance.store.equipmentSpecsById[current.GetReaction().upgrade.machine];
            if (!companyData.research.IsEquipmentUnlocked(upgrade))
            {
                return null;
            }

            // Collects machines that would strip a catalyst's parent effect, so concentration
            // planning can avoid them.
            List<string> dontUseMachines = new List<string>();
            if (current.GetReaction().upgrade.combine != null)
            {
                string combineCurrent = current.GetReaction().upgrade.combine;
                bool foundCatalyst = false;

                //Check if it has a catalyst of this type in it already
                if (!CheckForCatalyst(wip.effects, combineCurrent, dontUseMachines))
                {
                    //if not then search other ings
                    if (!companyData.research.IsEquipmentUnlocked(multi))
                    {
                        // A catalyst from another ingredient can only be mixed in with the
                        // multimixer.
                        return null;
                    }

                    Effect other;
                    foreach (IngredientProgress ip in companyData.research.ingredientProgress)
                    {
                        if (!ip.IsDiscovered())
                        {
                            continue;
                        }

                        DrugSpec otherIng = ip.GetDrugSpec();
                        for (int i = 0; i < otherIng.effects.Length; i++)
                        {
                            other = otherIng.effects[i];
                            if (other != null && other.catalyst == combineCurrent)
                            {
                                // Decides how many slot rotations put the two effects side by
                                // side, and which input to rotate.
                                RotationSpec rs = ChooseNumberOfRotations(wip, current, otherIng, other);
                                if (!rs.isPossible)
                                {
                                    // Breaking here abandons this ingredient's remaining effects
                                    // but continues with the next ingredient.
                                    break;
                                }

                                if (rs.r > 0 && !companyData.research.IsEquipmentUnlocked(shaker))
                                {
                                    break;
                                }

                                // Imported as a secondary ingredient, flagged by true, unlike the
                                // base ingredient.
                                l.ImportIngredient(otherIng, true);

                                //Placing in shakers
                                while (rs.r > 0)
                                {
                                    l.AddShaker(rs.rotateInput, this);
                                    rs.r--;
                                }

                                //Placing in multimixer
                                l.AddMultimixer(rs.inputsSwapped, this);

                                //Removes other parent
                                if (other.GetReaction().remove != null && other.GetReaction().remove.machine != null)
                                {
                                    dontUseMachines.Add(other.GetReaction().remove.machine);
                                }

                                // Set for every matching ingredient effect, so several matches can
                                // add several mixers to the line.
                                foundCatalyst = true;
                            }
                        }
                    }
                }
                else
                {
                    foundCatalyst = true;
                }


                if (!foundCatalyst)
                {
                    return null;
                }
            }

            // Concentration is moved into the upgrade reaction's window before the upgrade machine
            // is added.
            int concToChangeTo = ChooseUpgradeConcentration(wip.concentration, current);
            int concChange = concToChangeTo - wip.concentration;
            List<EquipmentSpec> equipToUpgradeConc = ChooseMachinesForConcChange(wip.concentration, concChange, dontUseMachines);

            l.AddMachines(equipToUpgradeConc, this);
            l.AddMachine(upgrade, this, false);
        }
        return null;
    }

    /// <summary>
    /// Returns -1 when the effect is absent; ChooseNumberOfRotations then starts its slot scan from
    /// -1.
    /// </summary>
    private int GetPositionOfEffect(Effect e, Effect[] effects)
    {
        for (int i = 0; i < effects.Length; i++)
        {
            if (e == effects[i])
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Finds the first effect carrying the catalyst and records the machine its removal reaction
    /// uses.
    /// </summary>
    private bool CheckForCatalyst(Effect[] effects, string cat, List<string> dontUseMachines)
    {
        foreach (Effect e in effects)
        {
            if (e != null && e.catalyst == cat)
            {
                if (e.GetReaction().remove != null && e.GetReaction().remove.machine != null)
                {
                    dontUseMachines.Add(e.GetReaction().remove.machine);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Looks for an empty slot next to the effect being joined. Competence 7 or higher tries the
    /// ingredient-first ordering, and lower competence the reverse.
    /// </summary>
    private RotationSpec ChooseNumberOfRotations(DrugData currentDrug, Effect currentEffect, DrugSpec ing, Effect effectToAdd)
    {
        bool[] inputs;
        int[] positions;
        Effect[][] arrays;
        Effect[] inEffects;

        if (GetModifiedAICompetence() >= 7)
        {
            inputs = new bool[] { true, false };
            inEffects = new Effect[] { currentEffect, effectToAdd };
            arrays = new Effect[][] { ing.effects, currentDrug.effects };
        }
        else
        {
            inputs = new bool[] { false, true };
            inEffects = new Effect[] { effectToAdd, currentEffect };
            arrays = new Effect[][] { currentDrug.effects, ing.effects };
        }

        // Each effect's position is looked up in the other input's effect array.
        positions = new int[] { GetPositionOfEffect(inEffects[0], arrays[1]), GetPositionOfEffect(inEffects[1], arrays[0]) };

        RotationSpec rs = new RotationSpec();
        rs.isPossible = false;


        for (int i = 0; i < inputs.Length; i++)
        {
            int x = positions[i];
            // Scans slots x, x+1, x+2, x+3, wrapped onto four slots. For example, with x = 1 and
            // slot 2 empty, r = 1.
            for (int r = 0; r <= 3; r++)
            {
                if (arrays[i][TWMath.mod(x + r, 4)] == null)
                {
                    // On four slots, three steps one way equal one step the other, so an offset of
                    // 3 is recorded as one rotation with rotateInput flipped.
                    if (r == 3)
                    {
                        r = 1;
                        rs.rotateInput = inputs[i];
                    }
                    else
                    {
                        rs.rotateInput = !inputs[i];
                    }
                    rs.r = r;
                    rs.inputsSwapped = inputs[i];
                    rs.isPossible = true;
                    return rs;
                }
            }
        }
        // When no input has a free slot, isPossible stays false and the caller abandons that
        // ingredient.
        return rs;
    }

    private int ChangeConc(List<EquipmentSpec> machines, int conc)
    {
        foreach (EquipmentSpec s in machines)
        {
            conc = ChangeConc(s, conc);
        }
        return conc;
    }

    private int ChangeConc(EquipmentSpec machine, int conc)
    {
        return machine.GetNewConcentration(conc, 0);
    }

    //This is seriously bad
    private int ChooseOptimumConcentration(int conc, Effect cure, AIProductionLine prod)
    {
        int bestConc;
        // Keeps the concentration if it already lies inside the cure's window.
        if (conc >= cure.boundary[0] && conc <= cure.boundary[1])
        {
            bestConc = conc;
        }
        // Outside the window, starts from whichever edge of the cure's concentration window is
        // nearer; on a tie the lower edge wins.
        else if (Mathf.Abs(cure.boundary[0] - conc) <= Mathf.Abs(cure.boundary[1] - conc))
        {
            bestConc = cure.boundary[0];
        }
        else
        {
            bestConc = cure.boundary[1];
        }

        DrugData current = prod.GetFinishedDrug();

        // Side effects, marked by a negative level, that cover the chosen concentration make the
        // code try to step just outside them. For example, cure [5,12] starting at 3 gives 5, and
        // a side effect [4,7] gives lower 3 (outside the cure) and upper 8 (delta 3), so 8 is
        // chosen if maxConcMove is at least 3.
        foreach (Effect init in current.effects)
        {
            if (init != null && init.level < 0)
            {
                if (init.IsInRegion(bestConc))
                {
                    int lowerConc = (init.boundary[0] - 1);
                    int lowerDelta = Mathf.Abs(lowerConc - bestConc);
                    // A candidate is valid only inside 1 to 20 and inside the cure's window.
                    bool lowerPossible = lowerConc > 0 && lowerConc <= 20 && cure.IsInRegion(lowerConc);

                    int upperConc = (init.boundary[1] + 1);
                    int upperDelta = Mathf.Abs(upperConc - bestConc);
                    bool upperPossible = upperConc > 0 && upperConc <= 20 && cure.IsInRegion(upperConc);

                    //Choose ungated if possible
                    //...and then gate of shortest distance
                    //...and then ungated direction
                    if (lowerPossible && lowerDelta <= aiSpec.maxConcMove)
                    {
                        if (!upperPossible || lowerDelta <= upperDelta)
                        {
                            bestConc = lowerConc;
                            // Only the first side effect that needs a move is handled, because the
                            // loop exits after any move.
                            break;
                        }
                    }
                    if (upperPossible && upperDelta <= aiSpec.maxConcMove)
                    {
                        bestConc = upperConc;
                        break;
                    }
                }
            }
        }

        return bestConc;
    }

    /// <summary>
    /// Clamps to the nearer edge of the upgrade window, with the lower edge winning ties. For
    /// example, window [6,9] turns 11 into 9 and 2 into 6.
    /// </summary>
    private int ChooseUpgradeConcentration(int conc, Effect toUpgrade)
    {
        if (conc >= toUpgrade.GetReaction().upgrade.conc[0] && conc <= toUpgrade.GetReaction().upgrade.conc[1])
        {
            return conc;
        }
        if (Mathf.Abs(toUpgrade.GetReaction().upgrade.conc[0] - conc) <= Mathf.Abs(toUpgrade.GetReaction().upgrade.conc[1] - conc))
        {
            return toUpgrade.GetReaction().upgrade.conc[0];
        }
        else
        {
            return toUpgrade.GetReaction().upgrade.conc[1];
        }
    }

    /// <summary>
    /// Greedy change of concentration by d steps. Rises of more than 2 use the agglomerator (+3)
    /// when unlocked and allowed, otherwise the evaporator (+1). Drops of more than 2 use the
    /// ioniser (-3), otherwise the dissolver (-1). For example, d = 5 gives agglomerator,
    /// evaporator, evaporator, and d = -4 gives ioniser, dissolver.
    /// </summary>
    private List<EquipmentSpec> ChooseMachinesForConcChange(int current, int d, List<string> dontUseMachines = null)
    {
        List<EquipmentSpec> l = new List<EquipmentSpec>();
        while (d != 0)
        {
            if (d - 2 > 0 && companyData.research.IsEquipmentUnlocked(agg))
            {
                if (dontUseMachines == null || !dontUseMachines.Contains("agglomerator"))
                {
                    l.Add(agg);
                    d -= 3;
                    continue;
                }
            }

            if (d > 0)
            {
                l.Add(eva);
                d -= 1;
            }
            else
            {
                if (d + 2 < 0 && companyData.research.IsEquipmentUnlocked(ion))
                {
                    if (dontUseMachines == null || !dontUseMachines.Contains("ioniser"))
                    {
                        l.Add(ion);
                        d += 3;
                        continue;
                    }
                }
                l.Add(dis);
                d += 1;
            }
        }
        return l;
    }

    /// <summary>
    /// Clones the unfinished line once for each unlocked finishing machine. Returns null rather
    /// than an empty list when none is unlocked, which CreateProductionLineForCure passes on.
    /// </summary>
    private List<AIProductionLine> ChooseMachineForFinish(AIProductionLine prod)
    {
        List<AIProductionLine> l = new List<AIProductionLine>();
        AIProductionLine lCopy;
        if (companyData.research.IsEquipmentUnlocked(pillMaker))
        {
            lCopy = prod.Clone();
            lCopy.AddMachine(pillMaker, this, false);
            lCopy.FinishCreating();
            l.Add(lCopy);
        }
        if (companyData.research.IsEquipmentUnlocked(creamer))
        {
            lCopy = prod.Clone();
            lCopy.AddMachine(creamer, this, false);
            lCopy.FinishCreating();
            l.Add(lCopy);
        }
        if (companyData.research.IsEquipmentUnlocked(sachetMaker))
        {
            lCopy = prod.Clone();
            lCopy.AddMachine(sachetMaker, this, false);
            lCopy.FinishCreating();
            l.Add(lCopy);
        }
        if (companyData.research.IsEquipmentUnlocked(syringeMaker))
        {
            lCopy = prod.Clone();
            lCopy.AddMachine(syringeMaker, this, false);
            lCopy.FinishCreating();
            l.Add(lCopy);
        }
        return l.Count > 0 ? l : null;
    }

    /// <summary>
    /// Counts the plots that space and sockets each need and takes the larger. The theoretical mode
    /// covers the full requirement, and the real mode only the excess over spare capacity. For
    /// example, space 130 gives ceil(130 / 60) = 3 theoretical plots, or ceil(110 / 60) = 2 with 20
    /// spare.
    /// </summary>
    private PlotInfo GetPlotCost(int spaceRequired, int nSockets, bool isTheoretical)
    {
        int plotsForSpace;
        int plotsForSockets;

        if (isTheoretical)
        {
            plotsForSpace = Mathf.CeilToInt(spaceRequired / (float)SPACE_PER_PLOT);
            plotsForSockets = Mathf.CeilToInt(nSockets / (float)SOCKETS_PER_PLOT);
        }
        else
        {
            plotsForSpace = Mathf.CeilToInt((spaceRequired - leftoverSpace) / (float)SPACE_PER_PLOT);
            plotsForSockets = Mathf.CeilToInt((float)(nSockets - leftoverSockets) / (float)SOCKETS_PER_PLOT);
        }

        // When spare capacity already covers the needs, the count is zero or negative, the loop
        // adds nothing, and the cost is 0.
        int plotsNeeded = Mathf.Max(plotsForSpace, plotsForSockets);
        int numberOfPlots = plotsNeeded;

        int cost = 0;
        int plotPrice = currentPlotPrice;
        // Each further plot costs more, priced from the current plot price forward without
        // changing it.
        while (plotsNeeded > 0)
        {
            cost += plotPrice;
            plotPrice = Plot.IncreaseCost(plotPrice);
            plotsNeeded -= 1;
        }

        // The total is scaled by the company's researched plot cost factor and rounded.
        return new PlotInfo(numberOfPlots, Mathf.RoundToInt(cost * companyData.research.GetFloatValuesById("plotCost")));
    }

    //There should always be a specifc name
    //unless the AI buys something where it eventually has to choose a random
    private string GenerateProductName(DrugData drugData)
    {
        // Built from the first word of the company name plus the name of the first cure active at
        // the product's concentration.
        string name = companyData.GetDisplayName().Split(' ')[0] + " ";
        foreach (Effect cure in drugData.effects)
        {
            if (cure != null && cure.level >= 0 && cure.IsInRegion(drugData.concentration))
            {
                name += SingletonPrefab<Backbone>.instance.store.drugNames.GetNameFromEffect(cure);
                break;
            }
        }
        // While the name is taken, an addon is appended, at most three times; the loop's increment
        // does the appending.
        for (int i = 0; SingletonPrefab<Backbone>.instance.currentGame.IsProductNameExist(name) && i < 3; name += SingletonPrefab<Backbone>.instance.store.drugNames.GetAddon(), i++) ;
        return name;
    }

    private string Print()
    {
        string result = string.Empty;


        return result;
    }

    /// <summary>
    /// Difficulty maps to base competence: veryeasy 4, easy 6, hard 10, and anything else 7.
    /// </summary>
    public static int GetAICompetenceFromDifficulty(string difficulty)
    {
        if (difficulty == "veryeasy")
        {
            return 4;
        }
        else if (difficulty == "easy")
        {
            return 6;
        }
        else if (difficulty == "hard")
        {
            return 10;
        }

        return 7;
    }

    /// <summary>
    /// Plots to buy and their total cost after research scaling.
    /// </summary>
    public struct PlotInfo
    {
        public int numberOfPlots;
        public int cost;

        public PlotInfo(int numberOfPlots, int plotCost)
        {
            this.numberOfPlots = numberOfPlots;
            this.cost = plotCost;
        }

        /// <summary>
        /// Zero or negative costs are reported as 1.
        /// </summary>
        public int GetNonZeroCost()
        {
            if (cost <= 0)
            {
                return 1;
            }

            return cost;
        }
    }

    /// <summary>
    /// Result of ChooseNumberOfRotations: whether a free slot exists, how many rotations to apply,
    /// whether inputs are swapped, and which input is rotated.
    /// </summary>
    public class RotationSpec
    {
        public bool isPossible;
        public int r;
        public bool inputsSwapped;
        public bool rotateInput;
    }

    /// <summary>
    /// Debug overlay: page 0 shows lines and candidates, 1 ingredients and exploration, 2 research,
    /// and any other value the plan. Each label first advances y by a near, mid or far spacing.
    /// </summary>
    public void DrawGUI(int x, int y, int w, int h, int page)
    {
        int yNear = 15;
        int yMid = 25;
        int yFar = 40;

        GUI.Label(new Rect(x, y += yMid, w, 30), "Name = " + aiName);
        GUI.Label(new Rect(x, y += yMid, w, 30), "Competence = " + GetModifiedAICompetence());
        GUI.Label(new Rect(x, y += yNear, w, 30), "Money = " + money);
        GUI.Label(new Rect(x, y += yNear, w, 30), "Total Revenue = " + companyData.totalRevenue);

        if (page == 0)
        {
            GUI.Label(new Rect(x, y += yNear, w, 30), "Average profit = " + profit);
            GUI.Label(new Rect(x, y += yNear, w, 30), "Current plot price = " + currentPlotPrice);
            GUI.Label(new Rect(x, y += yNear, w, 30), "Leftover space = " + leftoverSpace);
            GUI.Label(new Rect(x, y += yNear, w, 30), "Leftover sockets = " + leftoverSockets);
            GUI.Label(new Rect(x, y += yNear, w, 30), "Total plots = " + currentPlots);
            GUI.Label(new Rect(x, y += yNear, w, 30), "Max plots = " + maxPlots);
            GUI.Label(new Rect(x, y += yFar, w, 30), "Production lines:");
            if (currentlyBuilding != null)
            {
                GUI.Label(new Rect(x, y += yNear, w, 30), "Currently building: " + currentlyBuilding.Print(GetModifiedAICompetence(), aiName, false));
            }
            else
            {
                GUI.Label(new Rect(x, y += yNear, w, 30), "Currently building: None");
            }
            foreach (AIProductionLine l in currentLines)
            {
                GUI.Label(new Rect(x, y += yNear, w, 30), l.Print(GetModifiedAICompetence(), aiName, true));
            }

            GUI.Label(new Rect(x, y += yMid, w, 30), "Potential lines:");
            foreach (AIProductionLine l in potentialLines)
            {
                GUI.Label(new Rect(x, y += yNear, w, 30), l.Print(GetModifiedAICompetence(), aiName, false));
            }
        }
        else if (page == 1)
        {
            GUI.Label(new Rect(x, y += yFar, w, 30), "Upgrade Points: " + companyData.explorationUpgrades.availableUpgradePoints);
            GUI.Label(new Rect(x, y += yFar, w, 30), "Ingredients:");
            foreach (IngredientProgress ipx in companyData.research.ingredientProgress)
            {
                if (ipx.IsDiscovered())
                {
                    string effects = string.Empty;
                    foreach (Effect e in ipx.GetDrugSpec().effects)
                    {
                        if (e != null)
                        {
                            effects += e.id + ",";
                        }
                        else
                        {
                            effects += "-- , ";
                        }
                    }
                    GUI.Label(new Rect(x, y += yNear, w, 30), ipx.GetDrugSpec().name + ", [" + effects + "], upgrade level: " + ipx.upgradeLevel);
                }
            }

            GUI.Label(new Rect(x, y += yMid, w, 30), "Explorers: " + nExplorers);
            GUI.Label(new Rect(x, y += yMid, w, 30), "Exploring:");
            foreach (AILocation r in currentlyExploring)
            {
                GUI.Label(new Rect(x, y += yNear, w, 30), r.GetIngredient().location.image + " - " + r.GetProgressFloat() * 100 + "%");
            }
        }
        else if (page == 2)
        {
            GUI.Label(new Rect(x, y += yFar, w, 30), "Upgrade Points: " + companyData.researchUpgrades.availableUpgradePoints);
            GUI.Label(new Rect(x, y += yFar, w, 30), "Researched:");
            foreach (ResearchProgress r in companyData.research.researchProgress)
            {
                if (r.IsResearched())
                {
                    EquipmentSpec machine = r.GetResearchSpec().GetMachine();
                    // A machine count is shown only when the cache has an entry for that
                    // research's machine.
                    if (machine != null && cachedMachineCounts != null && cachedMachineCounts.ContainsKey(machine))
                    {
                        GUI.Label(new Rect(x, y += yNear, w, 30), r.id + ", count: " + cachedMachineCounts[machine] + ", upgrade level: " + r.upgradeLevel);
                    }
                    else
                    {
                        GUI.Label(new Rect(x, y += yNear, w, 30), r.id + ", upgrade level: " + r.upgradeLevel);
                    }
                }
            }
            GUI.Label(new Rect(x, y += yMid, w, 30), "Researchers: " + nResearchers);
            GUI.Label(new Rect(x, y += yMid, w, 30), "Researching:");
            foreach (AIResearch r in currentlyResearching)
            {
                // Progress is shown as accumulated progress divided by the research's adjusted
                // duration.
                GUI.Label(new Rect(x, y += yNear, w, 30), r.id + " - " + (r.GetProgress() / r.GetResearch().GetAdjustedDuration()) + "%");
            }
        }
        else
        {
            GUI.Label(new Rect(x, y += yMid, w, 30), "Plan:");


            bool first = true;
            if (currentPlan != null)
            {
                foreach (AIPlan stage in currentPlan)
                {
                    if (stage.research != null)
                    {
                        GUI.Label(new Rect(x, y += yNear, w, 30), stage.research + (first ? ", idle researchers: " + nResearchers : string.Empty));
                    }
                    else if (stage.explore > 0)
                    {
                        // For the first explore stage this calls GetNextLocation, whose shuffle
                        // can show a different location from one frame to the next.
                        GUI.Label(new Rect(x, y += yNear, w, 30), first ? GetNextLocation().location.image + ", idle explorers: " + nExplorers:"New location");
                    }
                    else if (stage.upgradeResearch != null)
                    {
                        GUI.Label(new Rect(x, y += yNear, w, 30), "Upgrade: " + stage.upgradeResearch.id + (first ? ", idle researchers: " + nResearchers : string.Empty));
                    }
                    else if (stage.upgradeIngredient > 0)
                    {
                        GUI.Label(new Rect(x, y += yNear, w, 30), "Upgrade ingredient"+(first ? ", idle explorers: " + nExplorers : string.Empty));
                    }
                    else if (stage.autoUpgrade)
                    {
                        GUI.Label(new Rect(x, y += yNear, w, 30), "autoUpgrade");
                    }
                    else if (stage.autoExplore)
                    {
                        GUI.Label(new Rect(x, y += yNear, w, 30), "autoExplore");
                    }

                    first = false;
                }
            }

        }
    }
}
