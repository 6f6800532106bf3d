/*
 * Simulates demand for each demandable effect and ingredient as an integer sufferer count kept in
 * a History, and prices them from that count. NewGame builds the histories with twelve
 * pre-simulated periods. SetupFromData, which Load also uses, then keys the histories by
 * Demandable in demandById and rebuilds the event pool, and Init must then hook the tick callback.
 * On each market tick every History nudges its current count through ChangeSufferers, using random
 * cyclic, infection, follow and event factors. It then rolls its 30-entry change and supply
 * windows and, at the start of a period, stores a snapshot. Events are drawn one at a time from a
 * shuffled pool at scheduled ticks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MarketSimulator {
	[Serializable]
	public class Data {
		public int nextMarketTick;
		public List<History> histories;
		public List<PharmaEvent> events;
		public int nextEvent;
	}

	/// <summary>
	/// Length of the rolling per-tick windows in IngredientSales and DemandChangeHistory, and the
	/// number of ticks NewGame treats as one pre-simulated period.
	/// </summary>
	const int SUPPLY_HISTORY = 30;
	const float TOTAL_DEMAND_VARIATION_UP = 1.75f;
	const float TOTAL_DEMAND_VARIATION_DOWN = 2.25f;
	const float MAX_STARTING_DEMAND = 1.1f;
	const float MIN_STARTING_DEMAND = 0.85f;
	/// <summary>
	/// Declared as a float so that cureIndex / NUMBER_OF_CURES in NewGame divides as floats instead
	/// of truncating to 0.
	/// </summary>
	const float NUMBER_OF_CURES = 43;
	/// <summary>
	/// When sales equal the sufferer count divided by this, saturation is 1; see
	/// GetSaturationForSales.
	/// </summary>
	const float HOW_QUICK_TO_SATURATE = 15f;
	public const float SATURATION_CONSTANT = 0.15f;
	/// <summary>
	/// These scale the cyclic, infection and follow formulas into percentage chances for
	/// UpdateCurrentDemand, where 100 means one certain sufferer change.
	/// </summary>
	const float CYCLIC_CONSTANT = 0.0004f;
	const float INFECTION_CONSTANT = 0.008f;
	const float FOLLOW_CONSTANT = 150f;

	public MarketSimulator.Data data;
	/// <summary>
	/// Keyed by the Demandable object. Only SetupFromData fills it, so it is empty while NewGame
	/// pre-simulates.
	/// </summary>
	public Dictionary<Demandable, History> demandById = new Dictionary<Demandable, History>();
	/// <summary>
	/// Specs not yet used this game, shuffled so that the first valid entry is a random pick.
	/// </summary>
	List<EventSpec> potentialEvents;
	public event Action OnNextMarketTick;

	TickManager tickManager;

	#region Initialization
	public void NewGame(Dictionary<string, Effect> effects, List<DrugSpec> ingredients) {
		data = new Data();

		data.histories = new List<History>();

		int cureIndex = 0;
		// Shuffling decides which demandable effect gets which starting demand, because the value
		// falls as cureIndex grows.
		List<Effect> shuffledEffects = new List<Effect>(effects.Values);
		shuffledEffects.KnuthShuffle();

		foreach (Effect effect in shuffledEffects) {
			if (effect == null || !effect.isDemandable) { continue; }
			float startingDemand;
			// Starting demand drops linearly from 1.1, by 0.25 per 43 cures: the 1st effect gets
			// 1.1 and the 11th gets 1.1 - 10/43 * 0.25 ≈ 1.042. Effects with a negative level
			// start at 0 and skip pre-simulation.
			if (effect.level >= 0) {
				startingDemand = MAX_STARTING_DEMAND - cureIndex / NUMBER_OF_CURES * 0.25f;
				cureIndex++;
			} else {
				startingDemand = 0;
			}
			History history = new History(effect, startingDemand);
			if (effect.level >= 0) {
				// Pre-simulates 12 periods of 30 ticks (ticks 0 to 359) with simulated set, so
				// only the cyclic factor moves demand, and snapshots each period; this fills the
				// 12 past entries of demand.
				for (int month = 0; month < 12; month++) {
					for (int tick = 0; tick < SUPPLY_HISTORY; tick++) {
						history.UpdateCurrentDemand(this, month * SUPPLY_HISTORY + tick, true);
						history.ShuffleSupplyHistoriesDown();
					}
					history.NewPeriod(this);
				}
			}
			data.histories.Add(history);
		}
		// Every ingredient starts at demand 1 times its sensitivity and gets the same 12 period
		// snapshots.
		foreach (DrugSpec ingredient in ingredients) {
			History history = new History(ingredient, 1f);
			for (int month = 0; month < 12; month++) {
				for (int tick = 0; tick < SUPPLY_HISTORY; tick++) {
					history.UpdateCurrentDemand(this, month * SUPPLY_HISTORY + tick, true);
				}
				history.NewPeriod(this);
			}
			data.histories.Add(history);
		}

		data.events = new List<PharmaEvent>();

		// Must run before the start loop below, which reads demandById.
		SetupFromData(effects, ingredients);

		// A history whose contractionRate names a start effect copies that effect's demand list,
		// scaled by the ratio of their sensitivities.
		foreach (History history in data.histories) {
			if (history.GetDemandableExternal().contractionRate != null) {
				string start = history.GetDemandableExternal().contractionRate.start;
				if (start != null) {
					History startHistory = demandById[Backbone.instance.store.allEffects[start]];
					history.SetStartingDemands(startHistory);
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds every non-serialized lookup from data. If there are no histories yet, it starts a
	/// new game first; NewGame calls back into this method, and then this run continues on the
	/// fresh data.
	/// </summary>
	public void SetupFromData(Dictionary<string, Effect> effects, List<DrugSpec> ingredients) {

		if (data.histories == null) {
			NewGame(effects, ingredients);
		}
		demandById.Clear();
		foreach (History history in data.histories) {
			history.Init();
			// Ids are matched against the effects first and then by a linear scan of the
			// ingredients. A history matching neither is logged and left out of demandById, so
			// GetCurrentDemand treats its demandable as 1.0.
			if (effects.ContainsKey(history.id)) {
				demandById[effects[history.id]] = history;
			} else {
				bool found = false;
				foreach (DrugSpec ingredient in ingredients) {
					if (ingredient.id.Equals(history.id)) {
						demandById[ingredient] = history;
						found = true;
						break;
					}
				}
				if (!found) {
					Debug.LogWarning("Cannot find demand " + history.id + " in either effect or ingredient store during setup");
				}
			}
		}
		// The pool holds every spec minus those already in data.events, so each spec fires at most
		// once per game, even across save and load. Saved events that are still active are
		// attached again to their histories.
		potentialEvents = new List<EventSpec>(Backbone.instance.store.eventsById.Values);
		if (data.events != null) {
			foreach (PharmaEvent ev in data.events) {
				potentialEvents.Remove(Backbone.instance.store.eventsById[ev.id]);
				if (ev.IsActive(data.nextMarketTick)) {
					AddEventToHistories(ev);
				}
			}
		} else {
			data.events = new List<PharmaEvent>();
		}

		potentialEvents.KnuthShuffle();

	}
	#endregion

	public void Init() {
		// Clears the subscribers before registering the tick action. The action runs the update
		// only once tickNumber reaches data.nextMarketTick; it then shifts each product's history
		// and notifies listeners, in that order.
		OnNextMarketTick = null;
		if (tickManager == null) {
			tickManager = Backbone.instance.tickManager;
		}
		tickManager.AddActionOnMovement(() => {

			if (tickManager.tickNumber >= data.nextMarketTick) {

				UpdateMarketSimulation();

				foreach (ProductData product in Backbone.instance.currentGame.productDatas) {
					product.ShuffleHistoryDown();
				}

				if (OnNextMarketTick != null) {
					OnNextMarketTick();
				}
			}

		}, TickManager.Order.FIRST);

	}

	public void UpdateMarketSimulation() {
		// Steps every history and checks events against the current data.nextMarketTick. Only
		// after that does it move nextMarketTick forward, so event timing and IsActive checks use
		// the tick of this update.
		bool isNewPeriod = tickManager.IsNewPeriod();

		foreach (History history in data.histories) {
			history.UpdateCurrentDemand(this, tickManager.tickNumber, false);
			history.ShuffleSupplyHistoriesDown();

			if (isNewPeriod) {
				history.NewPeriod(this);
			}
		}

		// Skipped once the pool is empty or when the settings disable events.
		if (potentialEvents.Count > 0 && !Backbone.instance.currentGame.gameSettings.IsEventsDisabled()) {
			CheckForEvents();
		}

		data.nextMarketTick = tickManager.GetNextTick();
	}

	void CheckForEvents() {
		// A nextEvent of 0 means no event is scheduled yet.
		if (data.nextEvent == 0) {
			ScheduleNextEvent();
		}

		if (data.nextEvent <= data.nextMarketTick) {
			EventSpec eventToRemove = null;
			// Takes the first valid spec in the shuffled pool. If none is valid, nothing fires,
			// but the next attempt is still rescheduled.
			foreach (EventSpec eventSpec in potentialEvents) {
				if (eventSpec.IsValid()) {
					PharmaEvent pharmaEvent = new PharmaEvent(eventSpec, data.nextMarketTick);
					AddEventToHistories(pharmaEvent);
					data.events.Add(pharmaEvent);
					eventToRemove = eventSpec;
					break;
				}

			}

			if (eventToRemove != null) {
				potentialEvents.Remove(eventToRemove);
			}

			ScheduleNextEvent();
		}

		// Queues a message when an event's delay ends (false) and when a finite duration ends
		// (true). The match is exact, so each message fires on one tick only, and only when a GUI
		// exists.
		foreach (PharmaEvent pharmaEvent in data.events) {
			if (pharmaEvent.startTick + pharmaEvent.GetSpec().delay == data.nextMarketTick && Backbone.instance.gameGUI != null) {
				Backbone.instance.gameGUI.messageQueue.AddDemandChangeEvent(pharmaEvent.GetSpec(), false);
			}
			if (pharmaEvent.GetSpec().duration > 0 && pharmaEvent.startTick + pharmaEvent.GetSpec().duration == data.nextMarketTick && Backbone.instance.gameGUI != null) {
				Backbone.instance.gameGUI.messageQueue.AddDemandChangeEvent(pharmaEvent.GetSpec(), true);
			}
		}
	}

	/// <summary>
	/// Starts the first pool entry at once, without checking IsValid and without rescheduling
	/// nextEvent. With an empty pool it only logs.
	/// </summary>
	public void ForceEvent() {
		EventSpec eventToRemove = null;
		foreach (EventSpec eventSpec in potentialEvents) {
			PharmaEvent pharmaEvent = new PharmaEvent(eventSpec, data.nextMarketTick);
			AddEventToHistories(pharmaEvent);
			data.events.Add(pharmaEvent);
			eventToRemove = eventSpec;
			break;
		}

		Debug.Log("Remaining events:" + potentialEvents.Count);

		if (eventToRemove != null) {
			potentialEvents.Remove(eventToRemove);
		}
	}

	void ScheduleNextEvent() {
		// The next event lands 200 to 399 ticks ahead divided by the frequency; for example,
		// frequency 2 gives about 100 to 200 ticks. With a frequency of 0 or below, nextEvent is
		// left unchanged.
		if (Backbone.instance.currentGame.gameSettings.GetEventFrequency() > 0) {
			data.nextEvent = data.nextMarketTick + Mathf.RoundToInt(UnityEngine.Random.Range(200, 400) / Backbone.instance.currentGame.gameSettings.GetEventFrequency());
		}
	}

	void AddEventToHistories(PharmaEvent pharmaEvent) {
		// Only histories whose id the spec lists as affected receive the event.
		foreach (History history in data.histories) {
			if (pharmaEvent.GetSpec().IsAffectsEffect(history.id)) {
				history.AddEvent(pharmaEvent);
			}
		}
	}

	#region Save and Load
	public void Load(MarketSimulator.Data data, Dictionary<string, Effect> effects, List<DrugSpec> ingredients) {
		this.data = data;
		SetupFromData(effects, ingredients);
	}

	public Data Save() {

		return data;
	}
	#endregion

	public void AddBoughtIngredient(DrugSpec ingredient, string player) {
		if (demandById.ContainsKey(ingredient)) {
			demandById[ingredient].AddIngredientSale(player);
		} else {
			Debug.LogWarning("Warning: Ingredient " + ingredient.id + " does not exist in supply cache.");
		}
	}

	#region Getters
	public int GetValueFromEffect(Effect effect, int conc) {
		if (effect.IsInRegion(conc)) {
			return GetCurrentValue(effect);
		}
		return 0;
	}

	/// <summary>
	/// The value is demand times base value, rounded: demand 0.9 with base 200 gives 180. A null
	/// demandable is worth 0.
	/// </summary>
	public int GetCurrentValue(Demandable demandable) {
		if (demandable == null) {
			return 0;
		}

		return Mathf.RoundToInt(GetCurrentDemand(demandable) * demandable.GetBaseValue());
	}

	public float GetCurrentDemand(Demandable demandable) {
		if (demandById.ContainsKey(demandable)) {
			return demandById[demandable].GetAllInDemand(this);
		}

		// Demandables missing from demandById get a neutral demand of 1.0.
		return 1.0f;
	}
	#endregion

	#region History
	[Serializable]
	public class History {
		public string id;
		public List<int> demand; // [current][past periods]
		public List<IngredientSales> ingredientSales;
		public List<DemandChangeHistory> demandChangeHistories;

		List<PharmaEvent> events;

		Demandable _demandable;
		/// <summary>
		/// Rebuilt by Init after loading; brandStories is filled only through RegisterBrandStory.
		/// </summary>
		[NonSerialized] private List<ProductData.BrandStory> brandStories;
		[NonSerialized] Dictionary<string, IngredientSales> ingredientSalesByPlayer;
		[NonSerialized] Dictionary<string, DemandChangeHistory> demandChangeHistoryById;

		public History() { }

		public History(Demandable d, float startingDemand) {
			_demandable = d;
			id = d.id;
			demand = new List<int>();
			// Example: sensitivity 1000 and starting demand 1.1 give 1100 sufferers, plus the
			// cyclic adjustment times 1000.
			startingDemand += GetStartingDemandAdjustment(d.contractionRate);
			demand.Add(Mathf.RoundToInt(d.GetAdjustedSensitivity() * startingDemand));
			ingredientSales = new List<IngredientSales>();
			events = new List<PharmaEvent>();
			brandStories = new List<ProductData.BrandStory>();
			demandChangeHistories = new List<DemandChangeHistory>();
			demandChangeHistoryById = new Dictionary<string, DemandChangeHistory>();
		}

		/// <summary>
		/// Resolves the id lazily, from the effect store first and then from the current game's
		/// ingredients. A miss is logged and stays null, so the lookup is retried on the next
		/// access.
		/// </summary>
		Demandable demandable {
			get {
				if (_demandable == null) {
					if (Backbone.instance.store.allEffects.ContainsKey(id)) {
						_demandable = Backbone.instance.store.allEffects[id];
					} else {
						_demandable = Backbone.instance.currentGame.GetIngredientById(id);
					}
					if (_demandable == null) {
						Debug.LogWarning("Could not find demandable for id = " + id);
					}
				}

				return _demandable;
			}
		}

		public Demandable GetDemandableExternal() {
			return demandable;
		}

		/// <summary>
		/// Must run before AddIngredientSale, ChangeSufferers or GetMonthSupply(player), which read
		/// the dictionaries built here.
		/// </summary>
		public void Init() {
			if (ingredientSales == null) {
				ingredientSales = new List<IngredientSales>();
			}
			ingredientSalesByPlayer = new Dictionary<string, IngredientSales>();
			foreach (IngredientSales ingredientSale in ingredientSales) {
				ingredientSalesByPlayer[ingredientSale.player] = ingredientSale;
			}
			if (demandChangeHistories == null) {
				demandChangeHistories = new List<DemandChangeHistory>();
			}
			if (demandChangeHistoryById == null) {
				demandChangeHistoryById = new Dictionary<string, DemandChangeHistory>();
			}
			foreach (DemandChangeHistory demandChangeHistory in demandChangeHistories) {
				demandChangeHistoryById[demandChangeHistory.id] = demandChangeHistory;
			}
			if (events == null) {
				events = new List<PharmaEvent>();
			}
			if (brandStories == null) {
				brandStories = new List<ProductData.BrandStory>();
			}
		}


		public void UpdateCurrentDemand(MarketSimulator ms, int tickNumber, bool simulated = false) {
			// Normalized demand before any change this tick; the infection formula uses it.
			float lastDemand = demand[0] / (float)demandable.GetAdjustedSensitivity();

			// Cyclic factor
			ContractionRate contractionRate = demandable.contractionRate;
			if (contractionRate != null) {
				// cyclicChange is a percentage: each full 100 is one certain sufferer change, and
				// the remainder is a chance. Example: 250 gives two +1 changes and a 50% chance of
				// a third; -30 gives a -1 with about a 30% chance.
				int cyclicChange = Mathf.RoundToInt(demandable.GetAdjustedSensitivity() * TWMath.CalculateCyclicFromFormula(contractionRate.cyclic, tickNumber) * CYCLIC_CONSTANT);
				string cyclicId = "timeofyear";
				while (cyclicChange > 100) {
					cyclicChange -= 100;
					ChangeSufferers(cyclicId, 1);
				}
				while (cyclicChange < -100) {
					cyclicChange += 100;
					ChangeSufferers(cyclicId, -1);
				}
				if (cyclicChange > 0 && UnityEngine.Random.Range(0, 100) < cyclicChange) {
					ChangeSufferers(cyclicId, 1);
				} else if (cyclicChange < 0 && UnityEngine.Random.Range(-100, 0) > cyclicChange) {
					ChangeSufferers(cyclicId, -1);
				}


				// The factors below need other histories in ms.demandById and the event state,
				// which are not set during NewGame's pre-simulation, so simulated runs skip them.
				if (!simulated) {
					// Dynamic infection factor
					int infectionFactor = Mathf.RoundToInt(demandable.GetAdjustedSensitivity() * TWMath.CalculateFromFormula(contractionRate.formula, lastDemand) * INFECTION_CONSTANT * (float)Backbone.instance.currentGame.gameSettings.infectionRate);
					string infectionId = "infection";
					while (infectionFactor > 100) {
						infectionFactor -= 100;
						ChangeSufferers(infectionId, 1);
					}
					if (infectionFactor > 0 && UnityEngine.Random.Range(0, 100) < infectionFactor) {
						ChangeSufferers(infectionId, 1);
					}

					// Follow factors
					if (contractionRate.follow != null) {
						// Pulls demand toward the followed effect's demand. A gap of 0.1 times 150
						// gives a 15% chance of one sufferer change, upward when this demand is
						// behind and downward when it is ahead.
						float followDemand = ms.demandById[contractionRate.GetFollow()].GetBasicDemand();
						int followFactor = Mathf.RoundToInt((followDemand - GetBasicDemand()) * FOLLOW_CONSTANT);
						if (followFactor > 0 && UnityEngine.Random.Range(0, 100) < followFactor) {
							ChangeSufferers("followup." + contractionRate.follow, 1);
						} else if (followFactor < 0 && UnityEngine.Random.Range(-100, 0) > followFactor) {
							ChangeSufferers("followdown." + contractionRate.follow, -1);
						}
					}
					// Follow down factor
					if (contractionRate.followdown != null) {
						float followDemand = ms.demandById[Backbone.instance.store.allEffects[contractionRate.followdown]].GetBasicDemand();
						float otherDemand = GetBasicDemand();
						// followdown only pulls demand down, and only when the other effect's
						// demand is the lower one.
						if (followDemand < otherDemand) {
							int followFactor = Mathf.RoundToInt((followDemand - otherDemand) * FOLLOW_CONSTANT);
							if (followFactor < 0 && UnityEngine.Random.Range(-100, 0) > followFactor) {
								ChangeSufferers("followdown." + contractionRate.followdown, -1);
							}
						}
					}
				}
			}

			if (!simulated) {
				foreach (PharmaEvent pharmaEvent in events) {
					if (pharmaEvent.IsActive(ms.data.nextMarketTick)) {
						// Each active event adds a chance that depends on the ticks since it
						// started, applied with the same whole-plus-remainder rule as the cyclic
						// factor.
						int eventFactor = pharmaEvent.GetSpec().GetEventChance(demandable, ms.data.nextMarketTick - pharmaEvent.startTick);
						string eventId = "event." + pharmaEvent.GetSpec().id + ".title";
						while (eventFactor > 100) {
							eventFactor -= 100;
							ChangeSufferers(eventId, 1);
						}
						while (eventFactor < -100) {
							eventFactor += 100;
							ChangeSufferers(eventId, -1);
						}
						if (eventFactor > 0 && UnityEngine.Random.Range(0, 100) < eventFactor) {
							ChangeSufferers(eventId, 1);
						} else if (eventFactor < 0 && UnityEngine.Random.Range(-100, 0) > eventFactor) {
							ChangeSufferers(eventId, -1);
						}
					}
				}
			}
		}

		/// Called at the beginning of each month.
		public void NewPeriod(MarketSimulator ms) {
			// The snapshot is the all-in demand, after oversaturation, in sensitivity units.
			// Capping the list at 13 entries keeps the current entry plus 12 periods.
			demand.Insert(1, Mathf.RoundToInt(GetAllInDemand(ms) * demandable.GetAdjustedSensitivity()));
			if (demand.Count > 13) {
				demand.RemoveAt(13);
			}
		}

		public float GetBasicDemand() {
			return demand[0] / (float)demandable.GetAdjustedSensitivity();
		}

		public int GetNumberSufferers() {
			return demand[0];
		}

		public float GetCurrentSaturation() {
			return GetSaturationForSales(GetMonthSupply());
		}

		public float GetSaturationForSales(int nSales) {
			if (demandable.GetAdjustedSensitivity() != 0) {
				// Saturation is sales times 15 divided by sufferers: 20 sales against 300
				// sufferers give 1.0.
				return nSales * HOW_QUICK_TO_SATURATE / GetNumberSufferers();
			}
			Debug.LogWarning("Sensitivity of " + demandable.id + " = 0!");
			return 0;
		}

		public float GetAllInDemand(MarketSimulator ms) {
			// Effect demand is clamped at 0; ingredient demand may go negative.
			if (demandable.GetType() == typeof(Effect)) {
				return Mathf.Max(0.0f, GetBasicDemand() - GetOversaturation());
			} else {
				return GetBasicDemand() - GetOversaturation();
			}
		}

		public float GetOversaturation() {
			float saturation = GetCurrentSaturation();
			// Only saturation beyond ±1 counts. Saturation 3 gives (3 - 1) * 0.15 = 0.3, which is
			// subtracted from demand; below -1 the result is negative and raises demand.
			if (saturation > 1) {
				return (saturation - 1) * SATURATION_CONSTANT;
			} else if (saturation < -1) {
				return (saturation + 1) * SATURATION_CONSTANT;
			} else {
				return 0;
			}
		}

		public List<float> GetVisibleHistory(float allInDemand) {
			List<float> visibleHistory = new List<float>();

			for (int i = 0; i < demand.Count; i++) {
				visibleHistory.Add(demand[i] / (float)demandable.GetAdjustedSensitivity());
			}
			// The past entries are normalized stored snapshots; the current slot is replaced by
			// the all-in demand the caller passes in.
			visibleHistory[0] = allInDemand;
			return visibleHistory;
		}

		public void ShuffleSupplyHistoriesDown() {
			foreach (DemandChangeHistory demandChangeHistory in demandChangeHistories) {
				demandChangeHistory.ShuffleHistoryDown();
			}
			foreach (IngredientSales ingredientSale in ingredientSales) {
				ingredientSale.ShuffleSupplyHistoriesDown();
			}
		}

		public void AddIngredientSale(string player) {
			IngredientSales history;
			if (!ingredientSalesByPlayer.ContainsKey(player)) {
				history = new IngredientSales(player);
				ingredientSales.Add(history);
				ingredientSalesByPlayer[player] = history;
			} else {
				history = ingredientSalesByPlayer[player];
			}

			history.AddSale();
		}

		/// <summary>
		/// For effects the count never goes below 1: from 3, a change of -5 becomes -2. At 1, a
		/// fall becomes 0, and the method returns false with nothing recorded. The applied change
		/// is tallied under id in a DemandChangeHistory created on first use; a null id skips the
		/// tally.
		/// </summary>
		public bool ChangeSufferers(string id, int change) {
			if (demandable.GetType() == typeof(Effect)) {
				if (demand[0] + change <= 0) {
					change = -demand[0] + 1;
					if (change == 0) {
						return false;
					}
				}
			}
			demand[0] += change;
			if (id != null) {
				DemandChangeHistory dch;
				if (!demandChangeHistoryById.ContainsKey(id)) {
					dch = new DemandChangeHistory(id);
					demandChangeHistories.Add(dch);
					demandChangeHistoryById[id] = dch;
				} else {
					dch = demandChangeHistoryById[id];
				}
				dch.AddChange(change);
			}
			return true;
		}

		public int GetMonthSupply() {
			// Effects count the month sales of registered brand products; ingredients sum every
			// player's purchases over the rolling window.
			if (demandable.GetType() == typeof(Effect)) {
				int sales = 0;
				foreach (ProductData.BrandStory brandStory in brandStories) {
					sales += brandStory.GetProduct().GetMonthSales();
				}
				return sales;
			} else {
				int supply = 0;
				foreach (IngredientSales ingredientSale in ingredientSales) {
					supply += ingredientSale.GetMonthSupply();
				}
				return supply;
			}
		}

		public int GetMonthSupply(string player) {
			if (ingredientSalesByPlayer.ContainsKey(player)) {
				return ingredientSalesByPlayer[player].GetMonthSupply();
			} else {
				return 0;
			}
		}

		public int GetMonthCures() {
			int cures = 0;
			foreach (ProductData.BrandStory brandStory in brandStories) {
				cures += brandStory.GetMonthCures();
			}
			return cures;
		}

		public void AddEvent(PharmaEvent pharmaEvent) {
			events.Add(pharmaEvent);
		}

		public void RegisterBrandStory(ProductData.BrandStory bs) {
			if (!brandStories.Contains(bs)) {
				brandStories.Add(bs);
			}
		}

		/// <summary>
		/// The result is mag * cos(2π * offset / period) * 0.00024, which is added to the starting
		/// demand; mag 1000 and offset 0 add 0.24.
		/// </summary>
		static float GetStartingDemandAdjustment(ContractionRate contractionRate) {
			if (contractionRate == null || contractionRate.cyclic == null) {
				return 0;
			} else {
				Cyclic c = contractionRate.cyclic;
				return c.mag * Mathf.Cos(c.offset * 2 * Mathf.PI / c.period) * 0.00024f;
			}
		}

		/// <summary>
		/// Copies the other history's entries scaled by the ratio of sensitivities: for example,
		/// 300 at sensitivity 100 becomes 150 at sensitivity 50. This list must be at least as long
		/// as the other.
		/// </summary>
		public void SetStartingDemands(History otherHistory) {
			for (int i = 0; i < otherHistory.demand.Count; i++) {
				demand[i] = otherHistory.demand[i] * demandable.GetAdjustedSensitivity() / otherHistory.GetDemandableExternal().GetAdjustedSensitivity();
			}
		}

		public int GetIngredientSalesForPlayer(string aiName) {
			if (ingredientSalesByPlayer.ContainsKey(aiName)) {
				return ingredientSalesByPlayer[aiName].GetMonthSupply();
			} else {
				return 0;
			}
		}
		/// <summary>
		/// Scales the current count and all snapshots, rounding each one: a factor of 0.5 turns 300
		/// into 150.
		/// </summary>
		public void ChangeEntireHistoryByFactor(float f) {
			for (int i = 0; i < demand.Count; i++) {
				demand[i] = Mathf.RoundToInt(demand[i] * f);
			}
		}
	}
	#endregion
	#region pharmaEvent
	[Serializable]
	public class PharmaEvent {
		public string id;
		public int startTick;
		private EventSpec spec;

		public PharmaEvent() { }

		public PharmaEvent(EventSpec spec, int startTick) {
			this.id = spec.id;
			this.spec = spec;
			this.startTick = startTick;
		}

		public EventSpec GetSpec() {
			// The spec is resolved from the store by id whenever the reference is unset, as after
			// loading.
			if (spec == null) {
				spec = Backbone.instance.store.eventsById[id];
			}
			return spec;
		}

		public bool IsActive(int nextMarketTick) {
			// A duration of 0 means the event never ends. Starting at 100 with duration 50, it is
			// active while nextMarketTick is below 150.
			return GetSpec().duration == 0 || startTick + GetSpec().duration > nextMarketTick;
		}

		public bool IsVisible(int nextMarketTick) {
			// Visible only once the delay has passed and while the event is still active: with
			// start 100 and delay 10, it becomes visible after tick 110.
			return (startTick + GetSpec().delay < nextMarketTick && (GetSpec().duration == 0 || startTick + GetSpec().duration > nextMarketTick));
		}
	}
	#endregion

	#region LocalHistories
	[Serializable]
	public class IngredientSales {
		public List<int> supply;
		public string player;

		// Cached sum of the supply history, reset whenever the supply changes
		[NonSerialized] int cachedMonthSupply = -1;

		public IngredientSales() { }
		public IngredientSales(string player) {
			this.player = player;
		}

		public void AddSale() {
			// The first sale creates supply. AddIngredientSale calls this right after creating the
			// record, so the rolling shift always finds a list.
			if (supply == null) {
				supply = new List<int>();
				supply.Add(0);
			}
			supply[0]++;
			cachedMonthSupply = -1;
		}

		public void ShuffleSupplyHistoriesDown() {
			// Opens a fresh entry for the new tick and drops any entry beyond 30, so
			// GetMonthSupply sums the last 30 updates.
			supply.Insert(0, 0);
			if (supply.Count > SUPPLY_HISTORY) {
				supply.RemoveAt(SUPPLY_HISTORY);
			}
			cachedMonthSupply = -1;
		}

		public int GetMonthSupply() {
			if (cachedMonthSupply != -1) { return cachedMonthSupply; }
			int supplyOverTime = 0;
			foreach (int i in supply) {
				supplyOverTime += i;
			}
			cachedMonthSupply = supplyOverTime;
			return supplyOverTime;
		}
	}
	#endregion
	[Serializable]
	public class DemandChangeHistory {
		public string id;
		public List<int> history;

		public DemandChangeHistory() { }
		public DemandChangeHistory(string id) {
			this.id = id;
		}

		public void AddChange(int change) {
			if (history == null) {
				history = new List<int>();
				history.Add(0);
			}
			history[0] += change;
		}

		public void ShuffleHistoryDown() {
			history.Insert(0, 0);
			if (history.Count > SUPPLY_HISTORY) {
				history.RemoveAt(SUPPLY_HISTORY);
			}
		}

		public int GetMonthChange() {
			int changeOverTime = 0;
			foreach (int i in history) {
				changeOverTime += i;
			}
			return changeOverTime;
		}
	}
}
