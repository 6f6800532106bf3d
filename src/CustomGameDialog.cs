/*
 * Builds a custom-game setup dialog and keeps one GameSettings object in step with its controls.
 * Init fills a scrolling container with headings, sliders and four drop-down set lists, adding
 * each to `forms` in display order, and UpdatePositions stacks those forms down the page. Sliders
 * write their value into the GameSettings field named by their id through reflection, and the
 * drop-down lists write into per-row string tables. NewGame must run after Init and before any
 * edit, because every change callback dereferences gameSettings. SetMapSettings loads an existing
 * settings object back into the controls, and StartGame turns the current settings into a
 * SaveGame. AnimateIn and Dismiss play tweens and fades, and the visible and animating flags gate
 * the Escape key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CustomGameDialog : BigPharmaBase
{

	/// <summary>
	/// Z coordinate given to every form row when UpdatePositions places it.
	/// </summary>
	const float DEPTH = -0.01f;

	/// <summary>
	/// Layout origin for the first row; UpdatePositions multiplies it and LEFT_COLUMN by
	/// backbone.heightScale.
	/// </summary>
	const float START_Y = -0.3f;
	const float LEFT_COLUMN = 0.3f;
	const float RIGHT_COLUMN = 6.2f;

	/// <summary>
	/// Tweens shared by every instance, created lazily by the properties below.
	/// </summary>
	static Tweendle _MOVE_IN;
	static Tweendle _SCALE_IN;
	static Tweendle _MOVE_OUT;
	static Tweendle _SCALE_OUT;

	tk2dSlicedSprite _background;
	tk2dUIItem _dismissButton;
	tk2dUIItem _importButton;
	tk2dUIItem _exportButton;
	tk2dUIItem _startGameButton;
	tk2dUIScrollableArea _scroller;
	Transform _container;
	Fader _fader;

	/// <summary>
	/// Raised when the fade-out finishes, but only for Dismiss calls made with doOnDismiss true.
	/// </summary>
	public Action OnDismiss;

	/// <summary>
	/// Null until NewGame runs; every change callback writes into this object.
	/// </summary>
	GameSettings gameSettings;
	/// <summary>
	/// Together with animating, lets Update accept Escape only while the dialog is shown and not
	/// mid-animation.
	/// </summary>
	bool visible;
	bool animating;

	DropDownSetList competitors;
	DropDownSetList victoryConditions;
	DropDownSetList disabledResearch;
	DropDownSetList startingResearch;

	/// <summary>
	/// "random" at index 0, then ADVISOR_NAMES in order, so the advisor at position k sits at k + 1
	/// here.
	/// </summary>
	string[] aiIds;
	string[] difficultyIds;
	string[] conditionsIds;

	/// <summary>
	/// Kept so SettingChanged can re-run Setup on it when locationsIncluded changes.
	/// </summary>
	Slider numberOfIngredientsSlider;

	/// <summary>
	/// Research ids that CreateResearchLists leaves out of disableableList, so they can never be
	/// picked as disabled.
	/// </summary>
	public static List<string> NOT_DISABLABLE = new List<string>(new string[] {
		"research_start",
		"research_unlock_forest",
		"research_basic_auxiliary",
		"research_alternate_delivery_methods",
		"research_advanced_processing",
		"research_advanced_auxiliary",
		"research_advanced_delivery",
		"research_specialist_processing",
		"research_experimental_processing",
		"research_infrastructure1",
		"research_infrastructure2",
		"research_infrastructure3",
		"research_unlock_desert",
		"research_unlock_arctic",
		"research_unlock_ocean",
		"research_pill_maker",
		"research_evaporator",
		"research_dissolver"
	});

	/// <summary>
	/// Research ids that CreateResearchLists leaves out of startingResearchList, so they are never
	/// offered as extra starting research.
	/// </summary>
	public static List<string> ALWAYS_START_WITH = new List<string>(new string[] {
		"research_start",
		"research_unlock_forest",
		"research_pill_maker",
		"research_evaporator",
		"research_dissolver"
	});

	/// <summary>
	/// Both lists hold "random" at index 0 followed by research ids, and a list's position is also
	/// the drop-down item index. DisabledResearchValueChanged, StartingResearchValueChanged and
	/// SetMapSettings rely on this through IndexOf.
	/// </summary>
	List<string> disableableList;
	List<string> startingResearchList;

	/// <summary>
	/// Option strings for victory-condition parameters. The chosen string is stored as-is in
	/// victoryConditionTable, then parsed with int.Parse in
	/// GenerateChallengeFromVictoryConditionTable and matched back with Array.IndexOf in
	/// SetMapSettings; a stored value missing from its array gives index -1.
	/// </summary>
	static string[] REVENUE = { "500000", "1000000", "2500000", "5000000", "10000000", "15000000", "25000000", "50000000" };
	static string[] OPERATING_PROFIT = { "50000", "100000", "250000", "500000", "1000000", "1500000", "2500000", "5000000" };
	static string[] YEARS = { "1", "2", "3", "5", "8", "10", "12", "15" };

	static string[] PRODUCT_PROFIT = { "100", "200", "500", "750", "1000", "1500", "2500", "5000" };
	static string[] PRODUCT_HOW_MANY = { "1", "2", "3", "4", "6", "8", "10", "15" };
	static string[] PRODUCT_VALUE = { "100", "200", "500", "750", "1000", "1500", "2500", "5000" };
	static string[] PRODUCT_LEVEL = { "1", "2", "3", "4", "5" };

	/// <summary>
	/// Each entry is parsed as a Rating member name in VictoryConditionChanged, so every entry must
	/// match a Rating name or Enum.Parse throws.
	/// </summary>
	static string[] MIN_CURE_RATING = { "Splus", "S", "Aplus", "A", "Bplus", "B", "Cplus", "C", "D", "Dminus", "E", "Eminus", "F" };

	static string[] TOTAL_PRODUCTS = { "1", "2", "3", "5", "8", "10", "12", "15" };

	/// <summary>
	/// Label arrays are passed to Slider.Setup together with a boundary array. In each pair used in
	/// Init, the label array holds one more entry than its boundary array, for example three labels
	/// with the two THIRDS_BOUNDARIES.
	/// </summary>
	string[] LOW_NORMAL_HIGH = new string[] { "&low>", "&normal>", "&high>" };
	string[] SMALL_NORMAL_LARGE = new string[] { "&small>", "&normal>", "&large>" };
	string[] FEW_NORMAL_MANY = new string[] { "&few>", "&normal>", "&many>" };
	float[] THIRDS_BOUNDARIES = new float[] { .33f, .66f };

	string[] SMALL_NORMAL_LARGE_V_LARGE = new string[] { "&small>", "&normal>", "&large>", "&verylarge>" };
	float[] QUARTERS_BOUNDARIES = new float[] { .25f, .50f, .75f };

	string[] NONE_LOW_NORMAL_HIGH = new string[] { "&none>", "&low>", "&normal>", "&high>" };
	float[] THIRDS_BOUNDARIES_WITH_NONE = new float[] { 0, .33f, .66f };

	string[] NONE_LOW_NORMAL_HIGH_VERYH = new string[] { "&none>", "&low>", "&normal>", "&high>", "&veryhigh>" };
	float[] NONE_LOW_NORMAL_HIGH_VERYH_BOUNDARIES = new float[] { 0, .25f, .50f, .75f };

	string[] CURE_MARGIN = new string[] { "&verythin>", "&thin>", "&standard>", "&wide>", "&verywide>" };
	float[] CURE_MARGIN_BOUNDARIES = new float[] { .20f, .40f, .6f, .8f };

	string[] LOCATIONS = new string[] { "&forest>", "&uptodesert>", "&uptoarctic>", "&uptoocean>" };
	float[] LOCATIONS_BOUNDARIES = new float[] { 0, .35f, .70f };

	string[] CATALYST_LEVELS = new string[] {"&none>", "1", "2", "3", "4", "5" };
	float[] CATALYST_BOUNDARIES = new float[] {0, .20f, .4f, .6f, .8f };

	string[] MAP_SIZES = new string[] { "1x2", "2x2", "2x3", "2x4", "3x3", "3x4", "4x4" };
	float[] MAP_BOUNDARIES = new float[] { 0, .17f, .34f, .51f, .67f, .84f };

	/// <summary>
	/// Every heading, list and slider, in the order Init added them. That order is the on-screen
	/// order for UpdatePositions and the order NewGame reverts them.
	/// </summary>
	List<ICustomGameForm> forms = new List<ICustomGameForm>();

	/// <summary>
	/// This property and the ones below look up a named child or component once and cache it in the
	/// backing field.
	/// </summary>
	public tk2dSlicedSprite background
	{
		get
		{
			if (_background == null)
			{
				_background = transform.Find("Background").GetComponent<tk2dSlicedSprite>();
			}
			return _background;
		}
	}

	public tk2dUIItem dismissButton
	{
		get
		{
			if (_dismissButton == null)
			{
				_dismissButton = transform.Find("Exit").GetComponent<tk2dUIItem>();
			}
			return _dismissButton;
		}
	}

	public tk2dUIItem startGameButton
	{
		get
		{
			if (_startGameButton == null)
			{
				_startGameButton = transform.Find("StartGameButton").GetComponent<tk2dUIItem>();
			}
			return _startGameButton;
		}
	}

	public tk2dUIItem importButton
	{
		get
		{
			if (_importButton == null)
			{
				_importButton = transform.Find("ImportButton").GetComponent<tk2dUIItem>();
			}
			return _importButton;
		}
	}

	public tk2dUIItem exportButton
	{
		get
		{
			if (_exportButton == null)
			{
				_exportButton = transform.Find("ExportButton").GetComponent<tk2dUIItem>();
			}
			return _exportButton;
		}
	}

	public tk2dUIScrollableArea scroller
	{
		get
		{
			if (_scroller == null)
			{
				_scroller = transform.Find("List").GetComponent<tk2dUIScrollableArea>();
			}
			return _scroller;
		}
	}

	/// <summary>
	/// Every row is parented under this transform, which sits inside the scroller.
	/// </summary>
	public Transform container
	{
		get
		{
			if (_container == null)
			{
				_container = scroller.transform.Find("Container");
			}
			return _container;
		}
	}

	public Fader fader
	{
		get
		{
			if (_fader == null)
			{
				_fader = GetComponent<Fader>();
			}
			return _fader;
		}
	}

	/// <summary>
	/// With setIsFrom, the tween runs from a zero local position to wherever AnimateIn has just
	/// placed the transform.
	/// </summary>
	static Tweendle MOVE_IN
	{
		get
		{

			if (_MOVE_IN == null)
			{
				_MOVE_IN = new Tweendle(
					(new GoTweenConfig()).localPosition(Vector3.zero).setEaseType(GoEaseType.QuadInOut).setIsFrom()
				);
			}
			return _MOVE_IN;
		}
	}

	static Tweendle SCALE_IN
	{
		get
		{
			if (_SCALE_IN == null)
			{
				_SCALE_IN = new Tweendle(
					(new GoTweenConfig()).scale(Vector3.zero).setEaseType(GoEaseType.QuadInOut).setIsFrom()
				);
			}
			return _SCALE_IN;
		}
	}

	/// <summary>
	/// Without setIsFrom, the tween runs from the current position to zero; paired with SCALE_OUT,
	/// the dialog shrinks toward its parent's origin.
	/// </summary>
	static Tweendle MOVE_OUT
	{
		get
		{

			if (_MOVE_OUT == null)
			{
				_MOVE_OUT = new Tweendle(
					(new GoTweenConfig()).localPosition(Vector3.zero).setEaseType(GoEaseType.QuadInOut)
				);
			}
			return _MOVE_OUT;
		}
	}

	static Tweendle SCALE_OUT
	{
		get
		{
			if (_SCALE_OUT == null)
			{
				_SCALE_OUT = new Tweendle(
					(new GoTweenConfig()).scale(Vector3.zero).setEaseType(GoEaseType.QuadInOut)
				);
			}
			return _SCALE_OUT;
		}
	}

	/// <summary>
	/// Added to the start position that AnimateIn computes.
	/// </summary>
	public Vector3 offset { get; set; }

	/// <summary>
	/// The dismiss button goes through a lambda so Dismiss runs with doOnDismiss true; import and
	/// export call Dismiss(false) themselves.
	/// </summary>
	void Start()
	{
		dismissButton.OnClick += () => Dismiss();
		importButton.OnClick += BringUpImportMapDialog;
		exportButton.OnClick += BringUpExportMapDialog;
		startGameButton.OnClick += StartGame;
	}

	/// <summary>
	/// Order matters: CreateResearchLists must fill the research lists before
	/// AddStartingResearchList and AddDisabledResearchList read them, and the call order here sets
	/// the row order in forms.
	/// </summary>
	public void Init()
	{
		CreateResearchLists();

		AddCompetitorList();

		AddHeading(SS("&ingredientsettings>"));

		// SettingChanged compares this slider's value against 0 and 1 to pick the
		// number-of-ingredients range.
		AddSlider("locationsIncluded", LOCATIONS, LOCATIONS_BOUNDARIES, 1f, 3f, 0f, null, 1f);

		// Starts with the same parameters (.6, 10, 5) that SettingChanged uses when
		// locationsIncluded is 2 or more.
		numberOfIngredientsSlider = AddSlider("numberOfIngredients", null, null, .60f, 10f, 5f, "{0}", 1f);

		AddSlider("numberOfStartingIngredients", null, null, 0f, 3f, 2f, "{0}", 1f);

		AddSlider("maxCatalystLevel", CATALYST_LEVELS, CATALYST_BOUNDARIES, 1f, 5f, 0f, null, 1f);

		AddSlider("numberOfCatalysts", FEW_NORMAL_MANY, THIRDS_BOUNDARIES, .5f, 1f, .5f, null, 0f);
		AddSlider("numberOfSideEffects", FEW_NORMAL_MANY, THIRDS_BOUNDARIES, .5f, 1f, .5f, null, 0f);

		AddVictoryConditionList();

		AddStartingResearchList();

		AddDisabledResearchList();

		AddHeading(SS("&gamesettings>"));

		AddSlider("mapSize", MAP_SIZES, MAP_BOUNDARIES, 2f / 3f, 6f, 0f, null, 1f);

		AddSlider("eventFrequency", NONE_LOW_NORMAL_HIGH, THIRDS_BOUNDARIES_WITH_NONE, .5f, 2f, 0f, null, 0f);

		AddSlider("loanInterestFactor", LOW_NORMAL_HIGH, THIRDS_BOUNDARIES, .5f, 1f, .5f, null, 0f);

		AddSlider("plotCost", NONE_LOW_NORMAL_HIGH_VERYH, NONE_LOW_NORMAL_HIGH_VERYH_BOUNDARIES, 1f / 3f, 3f, 0f, null, 0f);

		AddSlider("researchSpeed", null, null, 1f / 3f, 1.5f, .5f, null, 0f);

		AddSlider("researchSalaries", null, null, .25f, 120, 0, "&$>{0}", 10f);
		AddSlider("researchHireCost", null, null, .25f, 12000, 0, "&$>{0}", 1000f);

		AddSlider("exploreSpeed", null, null, 1f / 3f, 1.5f, .5f, null, 0f);

		AddSlider("explorerSalaries", null, null, .25f, 200, 0, "&$>{0}", 10f);
		AddSlider("explorerHireCost", null, null, .25f, 20000, 0, "&$>{0}", 1000f);

		AddSlider("testingSpeed", null, null, 1f / 3f, 1.5f, .5f, null, 0f);

		AddSlider("patentSpeed", null, null, 1f / 3f, 1.5f, .5f, null, 0.01f);
		AddSlider("patentCost", null, null, 1f / 3f, 1.5f, .5f, null, 0.01f);

		AddSlider("cureMarketSize", null, null, 4f / 9f, 1.8f, .2f, null, 0f);
		AddSlider("cureMarginBonus", CURE_MARGIN, CURE_MARGIN_BOUNDARIES, .5f, .5f, -.15f, null, 0f);

		AddSlider("startingMoney", null, null, 0.1111111f, 225000, 25000, "&$>{0}", 5000f);
		AddSlider("startingLoan", null, null, 0.0f, 250000, 0f, "&$>{0}", 5000f);

		AddSlider("ingredientPrices", null, null, 1f / 3f, 1.5f, .5f, null, 0f);
		AddSlider("processCosts", null, null, 1f / 3f, 1.5f, .5f, null, 0f);
		AddSlider("buildCosts", null, null, 1f / 3f, 1.5f, .5f, null, 0f);

		AddSlider("researchAccrualSpeed", null, null, 1f / 3f, 1.5f, .5f, null, 0f);
		AddSlider("explorationAccrualSpeed", null, null, 1f / 3f, 1.5f, .5f, null, 0f);
		AddSlider("cureRate", null, null, 1f / 3f, 1.5f, .5f, null, 0f);
		AddSlider("infectionRate", null, null, 1f / 3f, 1.5f, .5f, null, 0f);
	}

	/// <summary>
	/// Headings join forms so they take part in layout and in NewGame's revert loop.
	/// </summary>
	void AddHeading(string heading)
	{
		CustomGameDialogLabel row = backbone.CreateCustomGameDialogLabel();
		row.transform.parent = container;
		row.textMesh.text = heading;
		forms.Add(row);
	}

	/// <summary>
	/// Each competitor row has two drop-downs: an AI id from aiIds and a difficulty id from
	/// difficultyIds. When a set is added or removed, UpdatePositions re-lays the page and
	/// RemoveRows trims competitorTable to the set count. A removed set's index is also removed
	/// from the table.
	/// </summary>
	void AddCompetitorList()
	{

		competitors = backbone.CreateDropDownSetList();
		competitors.nVisibleItems = 6;

		// "random" is inserted at 0, which shifts advisor indexes by one; CompetitorValueChanged
		// adds 1 to compensate.
		List<string> aiIds = new List<string>(CompanyIncorporationDialog.ADVISOR_NAMES.ToArray());
		aiIds.Insert(0, "random");
		this.aiIds = aiIds.ToArray();

		string[] aiNames = new string[this.aiIds.Length];
		for (var i = 0; i < this.aiIds.Length; i++)
		{
			aiNames[i] = SS("&" + this.aiIds[i] + ">");
		}

		string[] difficultySelectors = new string[] { SS("&veryeasy>"), SS("&easy>"), SS("&normal>"), SS("&hard>") };
		this.difficultyIds = new string[] { "veryeasy", "easy", "normal", "hard" };

		competitors.Init(scroller.backgroundUIItem, SS("&competitors>"), 3, new DropDownSetValues[] {
			new DropDownSetValues(0, this.aiIds, aiNames),
			new DropDownSetValues(2, this.difficultyIds, difficultySelectors)
			}, CompetitorValueChanged);
		competitors.transform.parent = container;
		competitors.OnSetAddedOrRemoved += UpdatePositions;

		competitors.OnSetAddedOrRemoved += () =>
		{
			RemoveRows(gameSettings.competitorTable, competitors);
		};
		competitors.OnSetRemoved += (index) => gameSettings.competitorTable.RemoveAt(index);

		forms.Add(competitors);
	}

	/// <summary>
	/// Drops trailing rows until the table is no longer than the set count, and never adds rows; a
	/// null table is ignored. Example: 4 rows and 3 sets removes only the last row.
	/// </summary>
	void RemoveRows<T>(List<T> dataTable, DropDownSetList dropDownSetList)
	{
		if (dataTable != null)
		{
			while (dataTable.Count > dropDownSetList.dropDownSets.Count)
				dataTable.RemoveAt(dataTable.Count - 1);
		}
	}

	/// <summary>
	/// The table grows lazily. Missing rows are padded with empty lists and missing columns with
	/// null, so writing item 2, column 1 into an empty table creates three rows, and row 2 becomes
	/// [null, value].
	/// </summary>
	void CompetitorValueChanged(int item, int column, string value)
	{
		if (gameSettings.competitorTable == null)
			gameSettings.competitorTable = new List<List<string>>();
		while (gameSettings.competitorTable.Count <= item)
			gameSettings.competitorTable.Add(new List<string>());
		while (gameSettings.competitorTable[item].Count <= column)
			gameSettings.competitorTable[item].Add(null);

		gameSettings.competitorTable[item][column] = value;
		// When an AI changes, all AI items are re-enabled first. Then the item for every advisor
		// picked in any row, including this one, is disabled; "random" and unset cells stay
		// enabled.
		if (column == 0)
		{
			competitors.SetDropDownItemsEnabledAtColumn(0, true);
			foreach (var competitor in gameSettings.competitorTable)
			{
				var ai = competitor[0];
				if (ai != null && ai != "random")
				{
					var aiIndex = CompanyIncorporationDialog.ADVISOR_NAMES.IndexOf(ai);
					competitors.SetDropDownItemsEnabledAtColumnAtIndex(0, aiIndex + 1, false);
				}
			}
		}
	}

	/// <summary>
	/// Each victory-condition row starts with one type drop-down. VictoryConditionChanged appends
	/// parameter drop-downs once a type is chosen. Table trimming and relayout work as in the
	/// competitor list.
	/// </summary>
	void AddVictoryConditionList()
	{
		victoryConditions = backbone.CreateDropDownSetList();
		victoryConditions.nVisibleItems = 6;

		conditionsIds = ChallengeCondition.CHALLENGE_CONDITION_TYPES.ToArray();
		string[] conditionsNames = new string[conditionsIds.Length];
		for (var i = 0; i < conditionsIds.Length; i++)
		{
			conditionsNames[i] = SS("&dropdown." + conditionsIds[i] + ">");
		}

		victoryConditions.Init(scroller.backgroundUIItem, SS("&victoryconditions>"), 8,
			new DropDownSetValues[] {
				new DropDownSetValues(0, conditionsIds, conditionsNames)
			}, VictoryConditionChanged);
		victoryConditions.transform.parent = container;
		victoryConditions.OnSetAddedOrRemoved += UpdatePositions;
		victoryConditions.OnSetAddedOrRemoved += () =>
		{
			RemoveRows(gameSettings.victoryConditionTable, victoryConditions);
		};
		victoryConditions.OnSetRemoved += (index) => gameSettings.victoryConditionTable.RemoveAt(index);

		forms.Add(victoryConditions);
	}

	/// <summary>
	/// Pads the table as CompetitorValueChanged does, then stores the value at [item][column].
	/// </summary>
	void VictoryConditionChanged(int item, int column, string value)
	{
		if (gameSettings.victoryConditionTable == null)
			gameSettings.victoryConditionTable = new List<List<string>>();
		while (gameSettings.victoryConditionTable.Count <= item)
			gameSettings.victoryConditionTable.Add(new List<string>());
		while (gameSettings.victoryConditionTable[item].Count <= column)
			gameSettings.victoryConditionTable[item].Add(null);

		gameSettings.victoryConditionTable[item][column] = value;

		// A new type first removes the row's drop-downs from column 1 onward, then adds the
		// parameter lists that type needs. Product types get a count at column 1 and a threshold
		// at column 2; a type matched by none of these branches gets no parameter columns.
		if (column == 0)
		{
			victoryConditions.RemoveListsFromExistingSet(item, 1);

			string[] selectors;
			string[] values;

			if (value == "totalRevenue")
			{
				selectors = REVENUE;
				values = new string[selectors.Length];
				for (var i = 0; i < selectors.Length; i++)
					values[i] = SS("&$>" + selectors[i]);
				victoryConditions.AddListToExistingSet(item, new DropDownSetValues(3, selectors, values));
			}
			else if (value == "operatingProfit")
			{
				selectors = OPERATING_PROFIT;
				values = new string[selectors.Length];
				for (var i = 0; i < selectors.Length; i++)
					values[i] = SS("&$>" + selectors[i]);
				victoryConditions.AddListToExistingSet(item, new DropDownSetValues(3, selectors, values));
			}
			else if (value == "beforeYears")
			{
				selectors = YEARS;
				// Year counts are shown exactly as stored, so the labels are just a copy of the
				// selectors.
				values = (string[])selectors.Clone();
				victoryConditions.AddListToExistingSet(item, new DropDownSetValues(5, selectors, values));
			}
			else if (value == "productProfit")
			{
				selectors = PRODUCT_HOW_MANY;
				values = new string[selectors.Length];
				for (var i = 0; i < selectors.Length; i++)
					values[i] = SS("&products>", selectors[i]);
				victoryConditions.AddListToExistingSet(item, new DropDownSetValues(2, selectors, values));

				selectors = PRODUCT_PROFIT;
				values = new string[selectors.Length];
				for (var i = 0; i < selectors.Length; i++)
					values[i] = SS("&$>" + selectors[i]);
				victoryConditions.AddListToExistingSet(item, new DropDownSetValues(3, selectors, values));
			}
			else if (value == "productValue")
			{
				selectors = PRODUCT_HOW_MANY;
				values = new string[selectors.Length];
				for (var i = 0; i < selectors.Length; i++)
					values[i] = SS("&products>", selectors[i]);
				victoryConditions.AddListToExistingSet(item, new DropDownSetValues(2, selectors, values));

				selectors = PRODUCT_VALUE;
				values = new string[selectors.Length];
				for (var i = 0; i < selectors.Length; i++)
					values[i] = SS("&$>" + selectors[i]);
				victoryConditions.AddListToExistingSet(item, new DropDownSetValues(3, selectors, values));
			}
			else if (value == "productLevel")
			{
				selectors = PRODUCT_HOW_MANY;
				values = new string[selectors.Length];
				for (var i = 0; i < selectors.Length; i++)
					values[i] = SS("&products>", selectors[i]);
				victoryConditions.AddListToExistingSet(item, new DropDownSetValues(2, selectors, values));

				selectors = PRODUCT_LEVEL;
				values = new string[selectors.Length];
				for (var i = 0; i < selectors.Length; i++)
					values[i] = SS("&level>", selectors[i]);
				victoryConditions.AddListToExistingSet(item, new DropDownSetValues(3, selectors, values));
			}
			else if (value == "minCureRating")
			{
				selectors = MIN_CURE_RATING;
				values = new string[selectors.Length];
				for (var i = 0; i < selectors.Length; i++)
					values[i] = ProductData.GetStringByRating((Rating)Enum.Parse(typeof(Rating), selectors[i]));
				victoryConditions.AddListToExistingSet(item, new DropDownSetValues(5, selectors, values));
			}
			else if (value == "totalProducts")
			{
				selectors = TOTAL_PRODUCTS;
				values = new string[selectors.Length];
				for (var i = 0; i < selectors.Length; i++)
					values[i] = SS("&products>", selectors[i]);
				victoryConditions.AddListToExistingSet(item, new DropDownSetValues(5, selectors, values));
			}
		}
	}

	/// <summary>
	/// disableableList is copied while startingResearchList holds only "random", so afterwards the
	/// two lists are independent. Each research id in the store joins each list unless the matching
	/// exclusion list names it, and ids follow the dictionary's enumeration order.
	/// </summary>
	void CreateResearchLists()
	{
		startingResearchList = new List<string>();
		startingResearchList.Add("random");
		disableableList = new List<string>(startingResearchList);
		foreach (var research in backbone.store.researchById.Values)
		{
			if (!ALWAYS_START_WITH.Contains(research.id))
			{
				startingResearchList.Add(research.id);
			}
			if (!NOT_DISABLABLE.Contains(research.id))
			{
				disableableList.Add(research.id);
			}
		}
	}

	/// <summary>
	/// A single-column list. Its selectors are disableableList in the same order, so list positions
	/// match drop-down item indexes.
	/// </summary>
	void AddDisabledResearchList()
	{
		disabledResearch = backbone.CreateDropDownSetList();
		disabledResearch.nVisibleItems = 6;

		string[] selectors = disableableList.ToArray();
		string[] values = new string[selectors.Length];
		for (var i = 0; i < selectors.Length; i++)
			values[i] = SS("&" + selectors[i] + ">");
		disabledResearch.Init(scroller.backgroundUIItem, SS("&disabledresearch>"), 25, new DropDownSetValues[] {
			new DropDownSetValues(0, selectors, values),
		}, DisabledResearchValueChanged);
		disabledResearch.transform.parent = container;
		disabledResearch.OnSetAddedOrRemoved += UpdatePositions;

		disabledResearch.OnSetAddedOrRemoved += () =>
		{
			RemoveRows(gameSettings.disabledResearch, disabledResearch);
		};
		disabledResearch.OnSetRemoved += (index) => gameSettings.disabledResearch.RemoveAt(index);

		forms.Add(disabledResearch);
	}

	/// <summary>
	/// The column argument is ignored because each row has one column. After storing the value,
	/// every item is re-enabled, and then each chosen non-random research is disabled at its
	/// disableableList index.
	/// </summary>
	void DisabledResearchValueChanged(int item, int column, string value)
	{
		if (gameSettings.disabledResearch == null)
			gameSettings.disabledResearch = new List<string>();
		while (gameSettings.disabledResearch.Count <= item)
			gameSettings.disabledResearch.Add(null);

		gameSettings.disabledResearch[item] = value;

		disabledResearch.SetDropDownItemsEnabledAtColumn(0, true);
		foreach (var research in gameSettings.disabledResearch)
		{
			if (research != null && research != "random")
			{
				var index = disableableList.IndexOf(research);
				disabledResearch.SetDropDownItemsEnabledAtColumnAtIndex(0, index, false);
			}
		}
	}

	/// <summary>
	/// Same structure as the disabled-research list, but built over startingResearchList.
	/// </summary>
	void AddStartingResearchList()
	{
		startingResearch = backbone.CreateDropDownSetList();
		startingResearch.nVisibleItems = 6;

		string[] selectors = startingResearchList.ToArray();
		string[] values = new string[selectors.Length];
		for (var i = 0; i < selectors.Length; i++)
			values[i] = SS("&" + selectors[i] + ">");
		startingResearch.Init(scroller.backgroundUIItem, SS("&startingresearch>"), 25, new DropDownSetValues[] {
			new DropDownSetValues(0, selectors, values),
		}, StartingResearchValueChanged);
		startingResearch.transform.parent = container;
		startingResearch.OnSetAddedOrRemoved += UpdatePositions;

		startingResearch.OnSetAddedOrRemoved += () =>
		{
			RemoveRows(gameSettings.startingResearch, startingResearch);
		};
		startingResearch.OnSetRemoved += (index) => gameSettings.startingResearch.RemoveAt(index);

		forms.Add(startingResearch);
	}

	/// <summary>
	/// Mirrors DisabledResearchValueChanged, using startingResearchList positions as item indexes.
	/// </summary>
	void StartingResearchValueChanged(int item, int column, string value)
	{
		if (gameSettings.startingResearch == null)
			gameSettings.startingResearch = new List<string>();
		while (gameSettings.startingResearch.Count <= item)
			gameSettings.startingResearch.Add(null);

		gameSettings.startingResearch[item] = value;

		startingResearch.SetDropDownItemsEnabledAtColumn(0, true);
		foreach (var research in gameSettings.startingResearch)
		{
			if (research != null && research != "random")
			{
				var index = startingResearchList.IndexOf(research);
				startingResearch.SetDropDownItemsEnabledAtColumnAtIndex(0, index, false);
			}
		}
	}

	/// <summary>
	/// The id must name a double field on GameSettings, because SettingChanged writes it and
	/// SetMapSettings reads it through reflection. The slider joins forms before Setup, and Setup
	/// hands it SettingChanged as its change callback.
	/// </summary>
	Slider AddSlider(string id,
		string[] valueStrings, float[] valueBoundaries,
		float startingValue, float multiplier, float addOn, string valueInsert,
		float roundTo)
	{
		Slider slider = backbone.CreateSlider();
		slider.transform.parent = container;
		forms.Add(slider);

		slider.Setup(id, SettingChanged, valueStrings, valueBoundaries, startingValue, multiplier, addOn, valueInsert, roundTo);
		slider.SetUIParent(scroller.backgroundUIItem);

		return slider;
	}

	/// <summary>
	/// Replaces the settings object before the reverts run, so any callbacks they trigger write
	/// into the fresh one; the page is then re-laid.
	/// </summary>
	public void NewGame()
	{
		gameSettings = new GameSettings();
		foreach (var form in forms)
		{
			form.RevertToDefaultValue();
		}
		UpdatePositions();
	}

	/// <summary>
	/// Walks a y cursor downward, subtracting each form's preSpacer before placing it and its
	/// height after. Example with heightScale 1 and two forms of preSpacer 0.1 and height 0.5: they
	/// sit at y -0.4 and -1.0, and ContentLength becomes 1.5.
	/// </summary>
	void UpdatePositions()
	{
		float y = START_Y * backbone.heightScale;
		float x = LEFT_COLUMN * backbone.heightScale;

		foreach (var form in forms)
		{
			y -= form.preSpacer;
			form.transform.localPosition = new Vector3(x, y, DEPTH);
			y -= form.height;
		}
		scroller.ContentLength = -y;
		// The wheel step is the visible length over the hidden length, divided by 8 and clamped at
		// 0. Example: visible 3 and content 9 give 3 / 6 / 8 = 0.0625; content shorter than the
		// visible area gives a negative value, which becomes 0.
		scroller.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = Mathf.Max(0f, scroller.VisibleAreaLength / (scroller.ContentLength - scroller.VisibleAreaLength) / 8f);
	}

	void SettingChanged(string id, float value)
	{
		// GetField returns null for an unknown id, so the call throws. A field that is not a
		// double makes SetValue throw.
		gameSettings.GetType().GetField(id).SetValue(gameSettings, (double)value);
		// The location count sets the ingredient slider's range: value 0 uses multiplier 2, value
		// 1 uses 8, and anything else uses 10 with start .6. Each branch re-runs Setup and then
		// refreshes the display.
		if (id == "locationsIncluded")
		{
			if (value == 0)
			{
				numberOfIngredientsSlider.Setup("numberOfIngredients", SettingChanged, null, null, .5f, 2f, 5f, "{0}", 1f);
				numberOfIngredientsSlider.UpdateProgressDisplay();
			}
			else if (value == 1)
			{
				numberOfIngredientsSlider.Setup("numberOfIngredients", SettingChanged, null, null, .5f, 8f, 5f, "{0}", 1f);
				numberOfIngredientsSlider.UpdateProgressDisplay();
			}
			else
			{
				numberOfIngredientsSlider.Setup("numberOfIngredients", SettingChanged, null, null, .6f, 10f, 5f, "{0}", 1f);
				numberOfIngredientsSlider.UpdateProgressDisplay();
			}
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && visible && !animating)
		{
			Dismiss();
		}
	}

	/// <summary>
	/// Scale is restored to one because Dismiss tweens it to zero. animating clears only when the
	/// 0.2 s fade-in completes, so Escape is ignored until then.
	/// </summary>
	public void AnimateIn()
	{
		transform.localScale = Vector3.one;
		visible = true;
		animating = true;

		fader.FadeIn(.2f, () => { animating = false; });

		// The dialog is first placed at its final position, the background dimensions divided by
		// 200 plus offset; the from-tweens then grow and slide it out from zero to that spot.
		transform.localPosition = new Vector3(-background.dimensions.x / 200f, background.dimensions.y / 200f, 0f) + offset;
		MOVE_IN.PlayTween(transform, .2f);
		SCALE_IN.PlayTween(transform, .2f);

		backbone.soundBox.PlaySound("menu_dialog_appear");
	}

	/// <summary>
	/// Dismiss(false) hides this dialog without raising OnDismiss before the import dialog animates
	/// in.
	/// </summary>
	void BringUpImportMapDialog()
	{
		Dismiss(false);
		backbone.mainMenu.importMapDialog.transform.gameObject.SetActive(false);
		backbone.mainMenu.importMapDialog.AnimateIn();
	}

	void BringUpExportMapDialog()
	{
		Dismiss(false);
		backbone.mainMenu.exportMapDialog.transform.gameObject.SetActive(false);
		// The export dialog receives the live settings object, not a copy made here.
		backbone.mainMenu.exportMapDialog.AnimateIn(gameSettings);
	}

	/// <summary>
	/// visible is cleared at once so Escape stops acting. animating stays set until the 0.2 s
	/// fade-out completes, and only then is OnDismiss raised, if it was requested.
	/// </summary>
	public void Dismiss(Boolean doOnDismiss = true)
	{
		visible = false;
		animating = true;

		MOVE_OUT.PlayTween(transform, .2f);
		SCALE_OUT.PlayTween(transform, .2f);

		fader.FadeOut(.2f, () =>
		{
			animating = false;
			if (OnDismiss != null && doOnDismiss)
				OnDismiss();
		});

		backbone.soundBox.PlaySound("menu_dialog_dismiss");
	}

	/// <summary>
	/// Clears every list, then restores sliders, competitors, victory conditions and both research
	/// lists from the given object. Only title and desc are copied directly into this.gameSettings,
	/// and the passed object itself is not kept.
	/// </summary>
	public void SetMapSettings(GameSettings gameSettings)
	{
		transform.localScale = Vector3.one;

		competitors.RemoveAllSets();
		victoryConditions.RemoveAllSets();
		startingResearch.RemoveAllSets();
		disabledResearch.RemoveAllSets();

		foreach (var f in forms)
		{
			// The exact type test skips headings and drop-down lists; a subclass of Slider would
			// be skipped as well.
			if (f.GetType() == typeof(Slider))
			{
				var slider = (Slider)f;
				// Reads the double field named by the slider id and narrows it to float.
				slider.SetValue((float)(double)gameSettings.GetType().GetField(slider.id).GetValue(gameSettings));
			}
		}

		if (gameSettings.competitorTable != null)
		{
			for (var i = 0; i < gameSettings.competitorTable.Count; i++)
			{
				if (competitors.dropDownSets.Count <= i)
					competitors.AddDropDownSet();
				// Sets are added only when the row index runs past the existing ones, and each
				// cell is selected by its id's position in aiIds or difficultyIds.
				competitors.SetValueIndex(i, 0, Array.IndexOf(aiIds, gameSettings.competitorTable[i][0]));
				competitors.SetValueIndex(i, 1, Array.IndexOf(difficultyIds, gameSettings.competitorTable[i][1]));
			}
		}

		if (gameSettings.victoryConditionTable != null)
		{
			for (var i = 0; i < gameSettings.victoryConditionTable.Count; i++)
			{
				if (victoryConditions.dropDownSets.Count <= i)
					victoryConditions.AddDropDownSet();
				victoryConditions.SetValueIndex(i, 0, Array.IndexOf(conditionsIds, gameSettings.victoryConditionTable[i][0]));

				// Column 1 and column 2 here match the parameter drop-downs that
				// VictoryConditionChanged adds for each type.
				string[] countTypes;

				var type = gameSettings.victoryConditionTable[i][0];
				if (type == "totalRevenue")
				{
					countTypes = REVENUE;
					victoryConditions.SetValueIndex(i, 1,
						Array.IndexOf(countTypes, gameSettings.victoryConditionTable[i][1]));
				}
				else if (type == "operatingProfit")
				{
					countTypes = OPERATING_PROFIT;
					victoryConditions.SetValueIndex(i, 1,
						Array.IndexOf(countTypes, gameSettings.victoryConditionTable[i][1]));
				}
				else if (type == "beforeYears")
				{
					countTypes = YEARS;
					victoryConditions.SetValueIndex(i, 1,
						Array.IndexOf(countTypes, gameSettings.victoryConditionTable[i][1]));
				}
				else if (type == "productProfit")
				{
					countTypes = PRODUCT_HOW_MANY;
					victoryConditions.SetValueIndex(i, 1,
						Array.IndexOf(countTypes, gameSettings.victoryConditionTable[i][1]));
					countTypes = PRODUCT_PROFIT;
					victoryConditions.SetValueIndex(i, 2,
						Array.IndexOf(countTypes, gameSettings.victoryConditionTable[i][2]));
				}
				else if (type == "productValue")
				{
					countTypes = PRODUCT_HOW_MANY;
					victoryConditions.SetValueIndex(i, 1,
						Array.IndexOf(countTypes, gameSettings.victoryConditionTable[i][1]));
					countTypes = PRODUCT_VALUE;
					victoryConditions.SetValueIndex(i, 2,
						Array.IndexOf(countTypes, gameSettings.victoryConditionTable[i][2]));
				}
				else if (type == "productLevel")
				{
					countTypes = PRODUCT_HOW_MANY;
					victoryConditions.SetValueIndex(i, 1,
						Array.IndexOf(countTypes, gameSettings.victoryConditionTable[i][1]));
					countTypes = PRODUCT_LEVEL;
					victoryConditions.SetValueIndex(i, 2,
						Array.IndexOf(countTypes, gameSettings.victoryConditionTable[i][2]));
				}
				else if (type == "minCureRating")
				{
					countTypes = MIN_CURE_RATING;
					victoryConditions.SetValueIndex(i, 1,
						Array.IndexOf(countTypes, gameSettings.victoryConditionTable[i][1]));
				}
				else if (type == "totalProducts")
				{
					countTypes = TOTAL_PRODUCTS;
					victoryConditions.SetValueIndex(i, 1,
						Array.IndexOf(countTypes, gameSettings.victoryConditionTable[i][1]));
				}
			}
		}

		if (gameSettings.startingResearch != null)
		{
			for (var i = 0; i < gameSettings.startingResearch.Count; i++)
			{
				if (startingResearch.dropDownSets.Count <= i)
					startingResearch.AddDropDownSet();
				// Item indexes come from positions in startingResearchList, which match the order
				// of this list's drop-down items.
				startingResearch.SetValueIndex(i, 0, startingResearchList.IndexOf(gameSettings.startingResearch[i]));
			}
		}

		if (gameSettings.disabledResearch != null)
		{
			for (var i = 0; i < gameSettings.disabledResearch.Count; i++)
			{
				if (disabledResearch.dropDownSets.Count <= i)
					disabledResearch.AddDropDownSet();
				disabledResearch.SetValueIndex(i, 0, disableableList.IndexOf(gameSettings.disabledResearch[i]));
			}
		}

		this.gameSettings.title = gameSettings.title;
		this.gameSettings.desc = gameSettings.desc;
	}

	void StartGame()
	{
		// BPSteamWorks.RollingTheDice is called only when both research lists exist and each holds
		// at least one "random" entry.
		if (gameSettings.disabledResearch != null && gameSettings.startingResearch != null)
		{
			var randomDisabledResearch = false;
			foreach (var research in gameSettings.disabledResearch)
			{
				if (research == "random")
				{
					randomDisabledResearch = true;
				}
			}
			var randomStartingResearch = false;
			foreach (var research in gameSettings.startingResearch)
			{
				if (research == "random")
				{
					randomStartingResearch = true;
				}
			}
			if (randomDisabledResearch && randomStartingResearch){
                BPSteamWorks.RollingTheDice();
            }
		}

		SaveGame newGame = new SaveGame();
		// The map generator reads this.gameSettings, and the challenge id is the settings title.
		newGame.generator = MapGenerator.CreateMapGeneratorFromSettings(this.gameSettings);
		newGame.scenarioId = "customgame";
		newGame.challengeId = gameSettings.title;

		// The new game starts after a 0.2 s delay run as a coroutine on this component.
		StartCoroutine(TWMath.DoWithDelay(0.2f, () =>
		{
			backbone.StartNewGame(newGame, true);
		}));

	}

	/// <summary>
	/// Builds one ChallengeCondition per table row, in row order, and each recognized type sets one
	/// field from the row's string columns. int.Parse throws on a missing or non-numeric value. A
	/// row whose type matches no branch still fills its slot, with an empty condition. Example:
	/// ["productProfit", "3", "500"] gives productProfit = ConditionHowManyValue([3], 500).
	/// </summary>
	public static Challenge GenerateChallengeFromVictoryConditionTable(
		List<List<string>> victoryConditionTable, int loan)
	{
		Challenge challenge = new Challenge();
		challenge.conditions = new ChallengeCondition[victoryConditionTable.Count];

		var i = 0;
		foreach (var condition in victoryConditionTable)
		{
			var newChallengeCondition = new ChallengeCondition();
			var type = condition[0];
			if (type == "totalRevenue")
			{
				newChallengeCondition.totalRevenue = new int[] { int.Parse(condition[1]) };
			}
			else if (type == "operatingProfit")
			{
				newChallengeCondition.operatingProfit = new int[] { int.Parse(condition[1]) };
			}
			else if (type == "beforeYears")
			{
				newChallengeCondition.beforeYears = new int[] { int.Parse(condition[1]) };
			}
			else if (type == "productProfit")
			{
				newChallengeCondition.productProfit = new ConditionHowManyValue(
					new int[] { int.Parse(condition[1]) }, int.Parse(condition[2]));
			}
			else if (type == "productValue")
			{
				newChallengeCondition.productValue = new ConditionHowManyValue(
					new int[] { int.Parse(condition[1]) }, int.Parse(condition[2]));
			}
			else if (type == "productLevel")
			{
				newChallengeCondition.productLevel = new ConditionHowManyValue(
					new int[] { int.Parse(condition[1]) }, int.Parse(condition[2]));
			}
			else if (type == "minCureRating")
			{
				newChallengeCondition.minCureRating = condition[1];
			}
			else if (type == "totalProducts")
			{
				newChallengeCondition.totalProducts = new int[] { int.Parse(condition[1]) };
			}
			else if (type == "noLoan")
			{
				// noLoan takes the given loan when it is positive and 100000 otherwise; example:
				// loan 0 gives 100000.
				if (loan > 0)
				{
					newChallengeCondition.noLoan = loan;
				}
				else
				{
					newChallengeCondition.noLoan = 100000;
				}
			}

			challenge.conditions[i] = newChallengeCondition;
			i++;
		}

		return challenge;
	}
}
