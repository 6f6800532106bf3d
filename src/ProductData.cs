using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * Represents Information about a product.
 * The changes are revenue and cost that accumulate as the product gets sold
 */
public class ProductData : IComparable<ProductData> {
  /// <summary>
  /// History lists keep at most 31 entries: the open month at index 0 plus 30 closed months.
  /// </summary>
  private const int SALES_HISTORY = 31;
  private const float CURE_SIDE_EFFECT_REDUCING_FACTOR = 10f;
  private Dictionary<Effect, BrandStory> _brandStoriesByEffect;
  private const int SIDE_EFFECT_OCCURENCE_FACTOR = 30;
  private const float SIDE_EFFECT_BRAND_CONSTANT = 1f;
  /// <summary>
  /// These bonuses are added to 1 in GetBrandValueFloat, so S+ gives 1.4 and F gives 0.6. Every
  /// Rating needs an entry in all three tables, because lookups index them directly.
  /// </summary>
  private static Dictionary<Rating, float> BONUS_BY_RATING = new Dictionary<Rating, float>() {
    { Rating.Splus, 0.40f },
    { Rating.S, 0.30f },
    { Rating.Aplus, 0.25f },
    { Rating.A, 0.20f },
    { Rating.Bplus, 0.15f },
    { Rating.B, 0.10f },
    { Rating.Cplus, 0.05f },
    { Rating.C, 0.0f },
    { Rating.D, -0.05f },
    { Rating.Dminus, -0.10f },
    { Rating.E, -0.20f },
    { Rating.Eminus, -0.30f },
    { Rating.F, -0.40f },
  };
  private static Dictionary<Rating, string> STRING_BY_RATING = new Dictionary<Rating, string>() {
    { Rating.Splus, "S+" },
    { Rating.S, "S" },
    { Rating.Aplus, "A+" },
    { Rating.A, "A" },
    { Rating.Bplus, "B+" },
    { Rating.B, "B" },
    { Rating.Cplus, "C+" },
    { Rating.C, "C" },
    { Rating.D, "D" },
    { Rating.Dminus, "D-" },
    { Rating.E, "E" },
    { Rating.Eminus, "E-" },
    { Rating.F, "F" },
  };
  private static Dictionary<Rating, Color> COLOR_BY_RATING = new Dictionary<Rating, Color>() {
    { Rating.Splus,  CureBox.GetColorByLevel(4) },
    { Rating.S, CureBox.GetColorByLevel(4) },
    { Rating.Aplus, CureBox.GetColorByLevel(0) },
    { Rating.A, CureBox.GetColorByLevel(0) },
    { Rating.Bplus, TWMath.ColorFromHex(0xD6FFD6FFL) },
    { Rating.B, TWMath.ColorFromHex(0xD6FFD6FFL) },
    { Rating.Cplus, TWMath.ColorFromHex(0xD6FFD6FFL) },
    { Rating.C,Color.white },
    { Rating.D, TWMath.ColorFromHex(0xFFDEDDFFL) },
    { Rating.Dminus, TWMath.ColorFromHex(0xFFDEDDFFL) },
    { Rating.E, TWMath.ColorFromHex(0xFFB2B2FFL) },
    { Rating.Eminus, TWMath.ColorFromHex(0xFFB2B2FFL) },
    { Rating.F, CureBox.GetColorByLevel(-1) },
  };

  public static float GetCureSideEffectReducingFactor() {
    return CURE_SIDE_EFFECT_REDUCING_FACTOR;
  }

  public static float GetSideEffectOccurenceFactor() {
    return SIDE_EFFECT_OCCURENCE_FACTOR;
  }

  public static float GetSideEffectBrandConstant() {
    return SIDE_EFFECT_BRAND_CONSTANT;
  }

  /// <summary>
  /// Checked from the top down, so 100 rates A+ and 98 rates A. The E band starts at
  /// SIDE_EFFECT_OCCURENCE_FACTOR (30), so changing that constant also moves this band. Anything
  /// below 20, negatives included, is F.
  /// </summary>
  public static Rating GetRating(int value) {
    if (value >= 130) {
      return Rating.Splus;
    } else if (value >= 105) {
      return Rating.S;
    } else if (value >= 99) {
      return Rating.Aplus;
    } else if (value >= 80) {
      return Rating.A;
    } else if (value >= 74) {
      return Rating.Bplus;
    } else if (value >= 65) {
      return Rating.B;
    } else if (value >= 59) {
      return Rating.Cplus;
    } else if (value >= 51) {
      return Rating.C;
    } else if (value >= 44) {
      return Rating.D;
    } else if (value >= 39) {
      return Rating.Dminus;
    } else if (value >= SIDE_EFFECT_OCCURENCE_FACTOR) {
      return Rating.E;
    } else if (value >= 20) {
      return Rating.Eminus;
    }
    return Rating.F;
  }

  public static float GetBonusByRating(Rating rating) {
    return BONUS_BY_RATING[rating];
  }

  /// <summary>
  /// Rounds to a whole percent, so -0.05 becomes "-5". The sign is written out because Mathf.Abs
  /// drops it.
  /// </summary>
  public static string GetBonusByRatingString(Rating rating) {
    int bonusPercentage = Mathf.RoundToInt(GetBonusByRating(rating)*100f);
    if (bonusPercentage > 0) {
      return Backbone.instance.SS("&ratingbonus>", "+" + bonusPercentage);
    } else if (bonusPercentage < 0) {
      return Backbone.instance.SS("&ratingbonus>", "-" + Mathf.Abs(bonusPercentage));
    }
    return Backbone.instance.SS("&nobonus>", "-" + Mathf.Abs(bonusPercentage));
  }

  public static string GetStringByRating(Rating r) {
    return STRING_BY_RATING[r];
  }

  public static Color GetColorByRating(Rating r) {
    return COLOR_BY_RATING[r];
  }

  /// <summary>
  /// Reputation of one product for one effect. effected counts sales where the effect took hold,
  /// cured counts permanent cures, and cureHistory holds monthly cures with the open month at index
  /// 0.
  /// </summary>
  public class BrandStory : IComparable<BrandStory> {
    public string productId;
    public string effectId;
    public int cured;
    public int effected;
    public List<int> cureHistory = new List<int>();
    private Effect _effect;
    private ProductData product;

    public BrandStory() {
    }

    public BrandStory(Effect e) {
      effectId = e.id;
      _effect = e;
    }

    /// <summary>
    /// Looked up lazily from effectId because the parameterless constructor leaves it unset.
    /// Returns null when the store has no such id, which lets Init drop the story.
    /// </summary>
    private Effect effect {
      get {
        if (_effect == null) {
          if (! Backbone.instance.store.allEffects.ContainsKey(effectId)) {
            return null;
          }
          _effect = Backbone.instance.store.allEffects[effectId];
        }
        return _effect;
      }
    }

    public Effect GetEffect() {
      return effect;
    }

    /// <summary>
    /// Cached after the first lookup. productId is assigned in Init.
    /// </summary>
    public ProductData GetProduct() {
      if (product == null) {
        product = Backbone.instance.currentGame.GetProduct(productId);
      }
      return product;
    }

    /// <summary>
    /// Creates the open-month slot on first use, so cures made before any month roll-over are still
    /// counted.
    /// </summary>
    public void AddCure() {
      cured++;
      if (cureHistory.Count == 0) {
        cureHistory.Insert(0, 0);
      }
      cureHistory[0]++;
    }

    public void ShuffleHistoryDown() {
      cureHistory.Insert(0, 0);
      if (cureHistory.Count > SALES_HISTORY) {
        cureHistory.RemoveAt(SALES_HISTORY);
      }
    }

    /*
     * Calculates the value of a brand story taking into account if it's a good or bad story.
     * The value returned is between 0 and 100 and is not adjusted
     * to the level of the side effect or cure.
     */
    public int GetValue(ProductData data) {
      // Needs data.nSales > 0; GetOverallRating returns early when there are no sales.
      if (effect.level >= 0) {
        // good story, metric is the percentage of cured people to the people who take the product
        // adjusted for the overall effectiveness of the cure
        float metric = ((float)effected/data.nSales)/effect.helpRate*100f;
        // Moves from 55 toward 55 + 100*(metric - 0.55) as sales grow. For example, effected 50 of
        // 100 sales with helpRate 50 gives metric 1.0. The offset of -45 shrinks to -12 at 100
        // sales, giving a value of 67, which rates B.
        return 55 - ApproachAsymptote(Mathf.RoundToInt(100f * (0.55f - metric)), data.nSales);
      } else {
        // bad story, metric is the percentage of people effected with the side effect among the people taking the product
        // bad stories start off with a rating of "C", except if there is a cure.
        // the higher the cure, the milder the effect of each side effect. Cures currently cap out at level 5 (25 at 65 at 125)
        // and have a cap of 0.5 on the influence of a side effect
        // in other words a side effect is only diminished but is never canceled out completely.
        float metric = 0.5f + ((float)effected)*effect.level/data.nSales*SIDE_EFFECT_BRAND_CONSTANT*(1f - data.GetBestLevelCure()/CURE_SIDE_EFFECT_REDUCING_FACTOR);
        return 50 - ApproachAsymptote(Mathf.RoundToInt(100f * (0.5f - metric)), data.nSales);
      }
    }

    public string GetRatingString(ProductData data) {
      return STRING_BY_RATING[GetRating(GetValue(data))];
    }

    /// <summary>
    /// Scales approach by x/(x+300) in integer arithmetic. The weight is none at 0 sales and half
    /// at 300, so 20 at 300 sales gives 10.
    /// </summary>
    private int ApproachAsymptote(int approach, int x) {
      return approach - approach*300/(x+300);
    }

    /// <summary>
    /// Skips index 0, the open month, so only closed months count.
    /// </summary>
    public int GetMonthCures() {
      int cures = 0;
      for (int i = 1; i < cureHistory.Count; i++) {
        cures += cureHistory[i];
      }
      return cures;
    }

    public void RegisterWithMarketSimulator() {
      // Only cure stories (level 0 or above) register with the market simulator.
      if (effect.level >= 0) {
        Backbone.instance.marketSimulator.demandById[effect].RegisterBrandStory(this);
      }
    }

    /// <summary>
    /// Splits only cures from side effects. Within each group this returns 0, and List.Sort is not
    /// stable, so order inside a group can change.
    /// </summary>
    public int CompareTo(BrandStory other) {
      // sort cures to the top, side effects to the bottom
      if (effect.level >= 0 && other.effect.level < 0) {
        return -1;
      }
      if (effect.level < 0 && other.effect.level >= 0) {
        return 1;
      }
      return 0;
    }
  }

  public string id;
  public string player;
  public string name;
  public string[] effectIds;
  public int concentration;
  public Drug.Type type;
  public int revenue;    // total amount received from sales at the market
  public int cost;       // total amount spent from making the product
  public int lastCost;   // average cost of one pill for the last month
  public int nSales;    // how many have been sold.
  public bool forgotten; // used to autotrash newly researched products. If it sits in inventory 3 months and is never sold,
                         // it's atutomatically trashed
  public List<int> salesHistory = new List<int>(); // how many units were sold in the last month
  public List<BrandStory> brandStories = new List<BrandStory>();
  public List<TrialData> trials = new List<TrialData>();
  public List<TrialData> completedTrials = new List<TrialData>();

  private Effect[] effects;

  public ProductData() {
    // empty constructor for serialization purposes
  }

  /// <summary>
  /// Created lazily because the serialization constructor does not set it. Init fills it.
  /// </summary>
  private Dictionary<Effect, BrandStory> brandStoriesByEffect {
    get {
      if (_brandStoriesByEffect == null) {
        _brandStoriesByEffect = new Dictionary<Effect, BrandStory>();
      }
      return _brandStoriesByEffect;
    }
  }

  public BrandStory GetBrandStoryByEffect(Effect e) {
    if (brandStoriesByEffect.ContainsKey(e)) {
      return brandStoriesByEffect[e];
    }
    return null;
  }

  /// <summary>
  /// Reads effects[0..3], so the array needs at least 4 slots. Empty slots stay null in effectIds.
  /// A new product counts as forgotten until its first sale.
  /// </summary>
  public ProductData(Effect[] effects, int concentration, Drug.Type type, string player) {
    this.effects = effects;
    effectIds = new string[4];
    for (int i = 0; i < 4; i++) {
      if (effects[i] != null) {
        effectIds[i] = effects[i].id;
      }
    }
    this.concentration = concentration;
    this.type = type;
    this.player = player;
    id = TWMath.GenerateUniqueProductId(effects, concentration, type, player);

    revenue = 0;
    cost = 0;
    lastCost = 0;
    nSales = 0;
    forgotten = true;
  }

  /// <summary>
  /// -1 means not computed yet. Sale and ShuffleHistoryDown reset it.
  /// </summary>
  private int cachedSales = -1;

  public Color GetColor() {
    return TWMath.CalculateColorFromEffects(effects, concentration);
  }

  public Effect[] GetEffects() {
    return effects;
  }

  public List<Effect> GetActiveEffects() {
    return activeEffects;
  }

  /// <summary>
  /// Integer profit per unit, truncated. Returns 0 before any sale.
  /// </summary>
  public int GetAverageProfit() {
    if (nSales > 0) {
      return (revenue - cost)/nSales;
    }
    return 0;
  }

  public int GetMonthSales() {
    if (cachedSales > -1) {
      return cachedSales;
    }
    cachedSales = 0;
    // Starts at 1 because the first entry is not an actual month
    for (int i = 1; i < salesHistory.Count; i++) {
      cachedSales += salesHistory[i];
    }
    return cachedSales;
  }

  public int GetCurrentProfit() {
    int currentValue = GetCurrentValue();
    return currentValue - lastCost;
  }

  public float GetBrandValueFloat() {
    return 1f + BONUS_BY_RATING[GetOverallRating()];
  }

  /// <summary>
  /// Each cure story adds its value, and these are averaged over cures. Each side effect subtracts
  /// how far it falls below 50. One cure at 67 and one side effect at 45 give 62 (C+). The
  /// regulatory multiplier is then applied, so 1.1 turns 62 into 68 (B).
  /// </summary>
  public Rating GetOverallRating() {
    if (nSales == 0) {
      return Rating.C;
    }
    int onlyPositive = 0;
    int onlyNegative = 0;
    int nPositive = 0;
    foreach(BrandStory story in brandStories) {
      if (story.GetEffect().level >= 0) {
        onlyPositive += story.GetValue(this);
        nPositive++;
      } else {
        onlyNegative += (50 - story.GetValue(this));
      }
    }
    int sum = 0;
    if (nPositive == 0) {
      sum = -onlyNegative;
    } else {
      sum = (onlyPositive/nPositive) - onlyNegative;
    }

    sum = Mathf.RoundToInt(sum * GetRegulatoryConnectionBonus());
    return GetRating (sum);
  }

    // This function gets the current bonus from regulatory connections and converts it to a multiplier starting at 1f
    public float GetRegulatoryConnectionBonus () {
        return 1.0f + Backbone.instance.currentGame.companyByPlayer [player].research.GetFloatValuesById ("cureRatingBonus");
  }

    /// <summary>
    /// Only the exact multipliers 1.10 to 1.30, in steps of 0.04, map to a letter. Any other value,
    /// including 1.0 with no bonus, returns null.
    /// </summary>
    public string GetRegulatoryConnectionBonusRating () {
        int regulatoryConnectionBonus = Mathf.RoundToInt (100.0f * GetRegulatoryConnectionBonus ());
        if (regulatoryConnectionBonus == 110) {
            return STRING_BY_RATING [Rating.B];
        } else if (regulatoryConnectionBonus == 114) {
            return STRING_BY_RATING [Rating.Bplus];
        } else if (regulatoryConnectionBonus == 118) {
            return STRING_BY_RATING [Rating.A];
        } else if (regulatoryConnectionBonus == 122) {
            return STRING_BY_RATING [Rating.Aplus];
        } else if (regulatoryConnectionBonus == 126) {
            return STRING_BY_RATING [Rating.S];
        } else if (regulatoryConnectionBonus == 130) {
            return STRING_BY_RATING [Rating.Splus];
        }

        return null;
    }
    
    public string GetOverallRatingString() {
    return STRING_BY_RATING[GetOverallRating()];
  }

  public int GetTotalSales() {
    return nSales;
  }

  private List<Effect> activeEffects;

  /// <summary>
  /// Must run before sales. It rebuilds effects, activeEffects and the effect-to-story lookup from
  /// the saved ids.
  /// </summary>
  public void Init() {
    effects = new Effect[4];
    activeEffects = new List<Effect>();
    for (int i = 0; i < 4; i++) {
      // This effectId could be null if the game version is an older one.
      if (effectIds[i] != null && Backbone.instance.store.allEffects.ContainsKey(effectIds[i])) {
        effects[i] = Backbone.instance.store.allEffects[effectIds[i]];
        if (effects[i].IsInRegion(concentration)) {
          activeEffects.Add(effects[i]);
        }
      }
    }
    // Creates stories only when none exist, so loaded histories are kept. There is one story per
    // active effect, with cures sorted first.
    if (brandStories.Count == 0) {
      // no story available, creates a brandStory for
      // each cure of the effect and sort it
      foreach (Effect e in activeEffects) {
        brandStories.Add(new BrandStory(e));
      }
      brandStories.Sort();
    }

    // Removals are collected first because a list cannot change while foreach walks it. Stories
    // whose effect is not in the store are dropped.
    List<BrandStory> brandStoryToRemove = new List<BrandStory>();
    foreach (BrandStory story in brandStories) {
      story.productId = id;
      if (story.GetEffect() != null) {
        brandStoriesByEffect[story.GetEffect()] = story;
        story.RegisterWithMarketSimulator();
      } else {
        brandStoryToRemove.Add(story);
      }
    }
    foreach(BrandStory story in brandStoryToRemove) {
      brandStories.Remove(story);
    }
  }

  public int GetCurrentValue() {
    return Drug.CalculateCombinedValue(type, effects, concentration, player);
  }

  /// <summary>
  /// v is the batch revenue, c the batch cost and n the units sold. Each active effect is rolled
  /// once per unit, so the work grows with n.
  /// </summary>
  public void Sale(int v, int c, int n) {
    if (nSales == 0 && player == GameState.PLAYER) {
      // Incrementing a count for how many unique products have been registered
      BPSteamWorks.CheckProductBasedAchievements(activeEffects, type);
    }
    cachedSales = -1;
    forgotten = false;
    revenue += v;
    cost += c;
    // n must not be zero. For example, a cost of 250 for 10 units sets lastCost to 25.
    lastCost = c/n;
    nSales += n;
    if (salesHistory.Count == 0) {
      salesHistory.Insert(0, 0);
    }
    salesHistory[0] += n;
    foreach (Effect e in activeEffects) {
      // Pass n through the brand story so that it can adjust its values.
      for (int i = 0; i < n; i++) {
        AccumulateBrandStory(e);
      }
    }
  }

  /// <summary>
  /// Needs Init to have built the lookup and the effect to be active; otherwise the indexer throws
  /// KeyNotFoundException. One roll from 0 to 99 is shared, so a cure is tested first and a help
  /// only when the roll misses the cure threshold. effected counts both; cured counts only when
  /// ChangeSufferers returns true.
  /// </summary>
  public void AccumulateBrandStory(Effect effect) {
    // the brand story is based on the population that purchases the product, so it is associated
    // with the product and not a particular market.
    BrandStory brandStory = brandStoriesByEffect[effect];
    float strength = effect.CalculateStrength(concentration, type, player);
    int random = UnityEngine.Random.Range(0, 100);
    if (effect.level < 0) {
      // Side effect, rolls the dice to see if it actually occurs
      if (DidSideEffectOccur(random, strength)) {
        brandStory.effected++;
      }
    } else if (DidCureCure(random, strength, effect.cureRate)) {  // Cures the symptom
      // Check to see if the effect is permanently cured or just treated.
      if (Backbone.instance.marketSimulator.demandById[effect].ChangeSufferers(null, -1)) {
        brandStory.AddCure();
      }
      brandStory.effected++;
    } else if (DidCureHelp(random, strength, effect.helpRate)) { // Just helps the symptom for a while, probably need to take this product again.
      brandStory.effected++;
    }
  }

  /// <summary>
  /// With strength 0.5 a side effect occurs on rolls below 15, a 15% chance.
  /// </summary>
  public static bool DidSideEffectOccur(int random, float strength) {
    return random < strength*SIDE_EFFECT_OCCURENCE_FACTOR;
  }

  public static bool DidCureCure(int random, float strength, int effectCureRate) {
    return random < strength*effectCureRate*Backbone.instance.currentGame.gameSettings.cureRate;
  }

  public static bool DidCureHelp(int random, float strength, int effectHelpRate) {
    return random < strength*effectHelpRate;
  }

  public void SetEffected(Effect effect, int number) {
    if (brandStoriesByEffect.ContainsKey(effect)) {
      BrandStory story = brandStoriesByEffect[effect];
      story.effected = number;
    }
  }

  public void UpdateValuesEarly() {
  }

  /// <summary>
  /// Monthly roll-over: opens a new month for the product and each story, then updates trials. A
  /// copy of trials is looped so the list can change during Update.
  /// </summary>
  public void ShuffleHistoryDown() {
    cachedSales = -1;
    salesHistory.Insert(0, 0);
    if (salesHistory.Count > SALES_HISTORY) {
      salesHistory.RemoveAt(SALES_HISTORY);
    }
    foreach (BrandStory s in brandStories) {
      s.ShuffleHistoryDown();
    }
    foreach (TrialData trialData in new List<TrialData>(trials)) {
      trialData.Update(this);
    }
  }

  /// <summary>
  /// True if any active effect here is also active in the other product, compared by reference.
  /// With cureOnly set, side effects are skipped.
  /// </summary>
  public bool ShareAnEffect(ProductData otherProduct, bool cureOnly) {
    foreach(Effect thisE in effects) {
      if (thisE == null || ! thisE.IsInRegion(concentration)) {
        continue;
      }
      // If we're cureOnly, then skip it except for side effects
      if (!cureOnly || thisE.level >= 0) {
        foreach(Effect otherE in otherProduct.effects) {
          if (otherE != null && otherE.IsInRegion(otherProduct.concentration)) {
            if (thisE == otherE) {
              return true;
            }
          }
        }
      }
    }
    return false;
  }


  public bool ContainsActiveEffect(Effect e) {
    foreach (Effect a in activeEffects) {
      if (e == a) {
        return true;
      }
    }
    return false;
  }

  public HashSet<Effect> GetActiveEffectOfLevel(int level) {
    HashSet<Effect> l = new HashSet<Effect>();
    foreach (Effect e in activeEffects) {
      if (e.level == level) {
        l.Add(e);
      }
    }
    return l;
  }

  public HashSet<Effect> GetActiveEffectOfAtLeastLevel(int level) {
    HashSet<Effect> l = new HashSet<Effect>();
    foreach (Effect e in activeEffects) {
      if (e.level >= level) {
        l.Add(e);
      }
    }
    return l;
  }

  private string patentId;
  /// <summary>
  /// Cached on the first call. Changing effects, concentration or type afterwards would leave the
  /// id stale.
  /// </summary>
  public string GetPatentId() {
    if (patentId == null) {
      patentId = Patent.GetPatentId(this);
    }
    return patentId;
  }

  /// <summary>
  /// Starts at 0, so a product with only side effects returns 0.
  /// </summary>
  public int GetHighestLevelCure() {
    int max = 0;
    foreach (Effect e in activeEffects) {
      max = Mathf.Max(max, e.level);
    }
    return max;
  }

  /// <summary>
  /// Null until a trial completes; otherwise the rounded average result as a rating.
  /// </summary>
  public Rating? GetOverallTrialRating() {
    if (completedTrials.Count == 0) {
      return null;
    }
    float overallResult = 0f;
    foreach (TrialData t in completedTrials) {
      overallResult += t.GetOverallResult(true);
    }
    overallResult /= completedTrials.Count;
    return GetRating(Mathf.RoundToInt(overallResult));
  }

  public int GetBestLevelCure() {
    int max = 0;
    foreach (Effect e in effects) {
      if (e != null && e.IsInRegion(concentration)) {
        max = Mathf.Max(max, e.level);
      }
    }
    return max;
  }

  /*
   * Sorts products from the highest value to the lowest value.
   */
  public int CompareTo(ProductData other) {
    if (player == GameState.PLAYER) {
      if (GetCurrentProfit() > other.GetCurrentProfit()) {
        return -1;
      } else if (GetCurrentProfit() < other.GetCurrentProfit()) {
        return 1;
      }
      if (name == null && other.name != null) {
        return 1;
      }
      if (name != null && other.name == null) {
        return -1;
      }
      if (name == null && other.name == null) {
        return 0;
      }
      return name.CompareTo(other.name);
    }
    if (GetCurrentValue() > other.GetCurrentValue()) {
      return -1;
    } else if (GetCurrentValue() < other.GetCurrentValue()) {
      return 1;
    }

    if (name == null && other.name != null) {
      return 1;
    }
    if (name != null && other.name == null) {
      return -1;
    }
    if (name == null && other.name == null) {
      return 0;
    }
    return name.CompareTo(other.name);
  }

  public void Autoname() {
    name = GenerateDefaultName();
  }

  /// <summary>
  /// Takes the first word of the player's name, or nothing if that lookup throws, then one name per
  /// active cure. With no cures the sugar-pill string is used instead.
  /// </summary>
  public string GenerateDefaultName() {
    string defaultName;
    try {
      defaultName = Backbone.instance.currentGame.playerData.GetDisplayName().Split(' ')[0];
    } catch (Exception) {
      defaultName = string.Empty;
    }
    bool nameFromEffects = false;
    foreach (Effect e in GetEffects()) {
      if (e != null && e.level >= 0 && e.IsInRegion(concentration)) {
        if (defaultName.Equals(string.Empty)) {
          defaultName += Backbone.instance.store.drugNames.GetNameFromEffect(e);
        } else {
          defaultName += " " + Backbone.instance.store.drugNames.GetNameFromEffect(e);
        }
        nameFromEffects = true;
      }
    }
    if (!nameFromEffects) {
      defaultName = Backbone.instance.SS("&sugarpill>");
    }
    // Adds at most three addons and returns the name even if it is still taken.
    for (int i = 0; Backbone.instance.currentGame.IsProductNameExist(defaultName) && i < 3; defaultName += Backbone.instance.store.drugNames.GetAddon(), i++);

    return defaultName;
  }

  public void StartTrial(string type, float accuracyFactor, int nPatients, bool gaggingClause) {
    // Newest trial goes first.
    trials.Insert(0, new TrialData(type, accuracyFactor, nPatients, gaggingClause, this));
  }

  public bool ContainsAnActiveSideEffect() {
    foreach (Effect e in activeEffects) {
      if (e.level < 0) {
        return true;
      }
    }
    return false;
  }

  public Rating GetAverageTrialRating() {
    return GetRating(GetAverageTrialResult());
  }

  /// <summary>
  /// Needs at least one completed trial, because the total is divided by the count.
  /// </summary>
  public int GetAverageTrialResult() {
    int total = 0;
    int trialsCounted = 0;
    foreach (TrialData trialData in completedTrials) {
      total += trialData.GetOverallResult(true);
      trialsCounted++;
    }
    return total/trialsCounted;
  }

  /// <summary>
  /// The best cure level dominates. Cures at levels 2 and 0 with a level -1 side effect give 300 +
  /// 30 + 10 - 1 = 339.
  /// </summary>
  public int CountLevelsOfCures() {
    int maxPositiveLevel = 0;
    int effectLevels = 0;
    foreach (Effect e in activeEffects) {
      if (e.level >= 0) {
        maxPositiveLevel = Mathf.Max(maxPositiveLevel, e.level + 1);
        effectLevels += (e.level + 1)*10;
      } else {
        effectLevels += e.level;
      }
    }
    return maxPositiveLevel * 100 + effectLevels;
  }
}
