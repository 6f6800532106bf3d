/*
 * Central component that runs the game from startup to teardown and creates most scene and GUI
 * objects from prefabs. Start shows the logo screen. LoadGameAsync, started by LoadGame, indexes
 * Resources folders into lookup tables, loads the Store and control settings, then builds the main
 * menu. StartNewGame and the return-to-menu methods tear down the current scene and GUI behind the
 * fader before CreateGameplay builds a GameScene, a GameState and a GameGUI and registers the
 * production and movement passes with the TickManager. While unpaused, each Update drives that
 * tick pipeline, and the passes walk the sockets, machines and belts lists held by the current
 * GameState.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

/// <summary>
/// Scene-wide singleton. It owns the tick loop, creates UI from prefabs, and exposes lazily created
/// managers and panels. Properties that read gameScene or gameGUI fail when no scene or GUI exists,
/// but mainCamera, which callers test for null, is null then.
/// </summary>
public class Backbone : SingletonPrefab<Backbone> {

	/// <summary>
	/// Reference resolution. heightScale and widthScale divide the current screen size by these
	/// values and clamp at 1, so a screen larger than 1920x1080 never scales above 1.
	/// </summary>
	public const float NATIVE_SCREEN_HEIGHT = 1080f;
	public const float NATIVE_SCREEN_WIDTH = 1920f;

	/// <summary>
	/// Built from the OS Documents folder on every read rather than cached. It ends with a slash,
	/// so callers can append a file name directly.
	/// </summary>
	public static string USER_DATA_PATH {
		get {
			return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/My Games/Big Pharma/";
		}
	}

	/// <summary>
	/// Folder beside Application.dataPath. Like USER_DATA_PATH, it is rebuilt on each read and ends
	/// with a slash.
	/// </summary>
	public static string GAME_DATA_PATH {
		get {
			return Application.dataPath + "/GameData/";
		}
	}

	/// <summary>
	/// Set to MAINMENU after each menu build and to GAMEPLAY_RUNNING at the end of SetupGame. No
	/// other value is assigned within this class.
	/// </summary>
	public Backbone.Mode mode = Backbone.Mode.MAINMENU;
	/// <summary>
	/// Backing fields for the lazy properties below. Each getter fills its field on first read and
	/// returns the cached value afterwards. For Unity objects, the overloaded null test also treats
	/// a destroyed object as null, so a destroyed panel is created again on the next read.
	/// </summary>
	private tk2dCamera _guiCamera = null;
	private tk2dUICamera _guiCameraUI = null;
	private TickManager _tickManager = null;
	private MarketSimulator _marketSimulator = null;
	private UnityAnalyticsIntegration _unityAnalytics = null;
	private AIManager _aiManager = null;
	private Store _store = null;
	private Highlighter _highlighter = null;
	private Inspector _inspector = null;
	private HoverBox _hoverBox = null;
	private NotificationBox _notificationBox = null;
	private ReactionPanelTooltip _reactionPanelTooltip = null;
	private ActiveRangeTooltip _activeRangeTooltip = null;
	private EffectColumnHover _effectColumnHover = null;
	private BrandPanel _brandPanel = null;
	private CureInfoPanel _cureInfoPanel = null;
	private UpgradePanel _upgradePanel = null;
	private Control _control = null;
	private Fader _transitionScreen = null;
	private SoundBox _soundBox = null;

	private ResearchGUI _researchScreen = null;
	private ResolutionManager _resolutionManager = null;
	private CustomCursor _customCursor = null;
	private Logger _logger = null;

	/// <summary>
	/// sceneWidth and sceneHeight read through this property, so they need a live GameScene even
	/// though this getter itself tolerates its absence.
	/// </summary>
	public MainCamera mainCamera {
		get {
			return gameScene == null ? null : gameScene.mainCamera;
		}
	}
	/// <summary>
	/// Found by the GameObject name GUICamera on first read. guiCameraUI, guiWidth, guiHeight,
	/// UpdateGUIPosition and both camera-anchor loops all depend on it.
	/// </summary>
	public tk2dCamera guiCamera {
		get {
			if (_guiCamera == null) {
				_guiCamera = GameObject.Find("GUICamera").GetComponent<tk2dCamera>();
			}

			return _guiCamera;
		}
	}

	/// <summary>
	/// Read from the same GameObject as guiCamera, so the first read here also resolves guiCamera.
	/// </summary>
	public tk2dUICamera guiCameraUI {
		get {
			if (_guiCameraUI == null) {
				_guiCameraUI = guiCamera.GetComponent<tk2dUICamera>();
			}

			return _guiCameraUI;
		}
	}

	/// <summary>
	/// Plain C# managers like this one are created on first read and kept for the life of this
	/// component, across games. That is why DestroyGameScene clears the tick manager's events and
	/// UnloadAssetsAndResetStuff resets its speed.
	/// </summary>
	public TickManager tickManager {
		get {
			if (_tickManager == null) {
				_tickManager = new TickManager();
			}
			return _tickManager;
		}
		private set	{}
	}

	public MarketSimulator marketSimulator {
		get {
			if (_marketSimulator == null) {
				_marketSimulator = new MarketSimulator();
			}
			return _marketSimulator;
		}
	}

	/// <summary>
	/// Fetched from this same GameObject, so it stays null when that component is not attached.
	/// </summary>
	public UnityAnalyticsIntegration unityAnalytics {
		get {
			if (_unityAnalytics == null) {
				_unityAnalytics = GetComponent<UnityAnalyticsIntegration>();
			}
			return _unityAnalytics;
		}
	}
	
	/// <summary>
	/// SetupGame calls Init with the tick manager. Update calls ManualUpdate on every unpaused
	/// frame, and OnGUI calls DrawGUI on every GUI pass in any mode.
	/// </summary>
	public AIManager aiManager {
		get {
			if (_aiManager == null) {
				_aiManager = new AIManager();
			}
			return _aiManager;
		}
	}

	/// <summary>
	/// Passed straight through to the production GUI and never cached. For that reason
	/// UpdateEscapeKey checks gameGUI before each use of it.
	/// </summary>
	public ToolPicker toolPicker {
		get {
			return gameGUI.productionGUI.toolPicker;
		}
	}

	/// <summary>
	/// Read from the live scene on every call. DeleteEquipment and RemoveWall go through it.
	/// </summary>
	public Grid grid {
		get {
			return gameScene.grid;
		}
	}

	/// <summary>
	/// Built on first read. KillEverythingThenCreateSplashScreen sets the field back to null, so
	/// the next read builds a fresh Store, which LoadGameAsync then loads with LoadStore.
	/// </summary>
	public Store store {
		get {
			if (_store == null) {
				_store = new Store();
			}
			return _store;
		}
	}

	/// <summary>
	/// Cached from the production GUI on first read and not cleared during teardown. The getter
	/// fetches again only when the cached reference compares equal to null.
	/// </summary>
	public Highlighter highlighter {
		get {
			if (_highlighter == null) {
				_highlighter = gameGUI.productionGUI.highlighter;
			}
			return _highlighter;
		}
	}

	/// <summary>
	/// FindObjectOfType searches only active loaded objects and returns null when none matches. So
	/// this property, soundBox, researchScreen and logger can all come back null.
	/// </summary>
	public Inspector inspector {
		get {
			if (_inspector == null) {
				_inspector = FindObjectOfType<Inspector>();
			}
			return _inspector;
		}
	}

	public Money money {
		get {
			return gameScene.money;
		}
	}

	/// <summary>
	/// This panel and the five below are instantiated at the scene root on first read, not under
	/// the game scene or GUI, so scene teardown leaves them alive. DestroyAllPanels destroys six of
	/// the lazy panels explicitly.
	/// </summary>
	public HoverBox hoverBox {
		get {
			if (_hoverBox == null) {
				_hoverBox = CreateHoverBox();
			}
			return _hoverBox;
		}
	}

	public NotificationBox notificationBox {
		get {
			if (_notificationBox == null) {
				_notificationBox = CreateNotificationBox();
			}
			return _notificationBox;
		}
	}

	public ReactionPanelTooltip reactionPanelTooltip {
		get {
			if (_reactionPanelTooltip == null) {
				_reactionPanelTooltip = CreateReactionPanelTooltip();
			}
			return _reactionPanelTooltip;
		}
	}

	public ActiveRangeTooltip activeRangeTooltip {
		get {
			if (_activeRangeTooltip == null) {
				_activeRangeTooltip = CreateActiveRangeTooltip();
			}
			return _activeRangeTooltip;
		}
	}

	public EffectColumnHover effectColumnHover {
		get {
			if (_effectColumnHover == null) {
				_effectColumnHover = CreateEffectColumnHover();
			}
			return _effectColumnHover;
		}
	}

	public BrandPanel brandPanel {
		get {
			if (_brandPanel == null) {
				_brandPanel = CreateBrandPanel();
			}
			return _brandPanel;
		}
	}

	/// <summary>
	/// Unlike the other panels, this one and upgradePanel are hidden straight after creation, so a
	/// first read never shows them.
	/// </summary>
	public CureInfoPanel cureInfoPanel {
		get {
			if (_cureInfoPanel == null) {
				_cureInfoPanel = CreateCureInfoPanel();
				_cureInfoPanel.visible = false;
			}
			return _cureInfoPanel;
		}
	}

	public UpgradePanel upgradePanel {
		get {
			if (_upgradePanel == null) {
				_upgradePanel = CreateUpgradePanel();
				_upgradePanel.visible = false;
			}
			return _upgradePanel;
		}
	}
	public DrugButtonManager drugButtonManager {
		get {
			return gameScene.drugButtonManager;
		}
	}

	/// <summary>
	/// LoadGameAsync loads its settings, and LateUpdate forwards to it on every frame. The first
	/// LateUpdate can therefore create it before its settings are loaded.
	/// </summary>
	public Control control {
		get {
			if (_control == null) {
				_control = new Control();
			}
			return _control;
		}
	}

	/// <summary>
	/// Start activates this fader before anything else is shown. FadeInAndCreateMenu and
	/// RestartGame treat an active fader GameObject as already covering the screen and skip their
	/// own fade-in.
	/// </summary>
	public Fader transitionScreen {
		get {
			if (_transitionScreen == null) {
				_transitionScreen = CreateTransitionScreen();
			}
			return _transitionScreen;
		}
	}

	public Vector3 worldPos {get; set;}

	/// <summary>
	/// Mouse position projected onto the GUI camera's z = 0 plane. UpdateGUIPosition recomputes it
	/// every frame, including while paused.
	/// </summary>
	public Vector3 guiPos {get; private set;}

	public SoundBox soundBox {
		get {
			if (_soundBox == null) {
				_soundBox = FindObjectOfType<SoundBox>();
			}			
			return _soundBox;
		}
	}

	public GhostManager ghostManager {
		get {
			return gameGUI.productionGUI.ghostManager;
		}
	}

	public ResearchGUI researchScreen {
		get {
			if (_researchScreen == null) {
				_researchScreen = FindObjectOfType<ResearchGUI>();
			}			
			return _researchScreen;
		}
	}

	public ResolutionManager resolutionManager {
		get {
			if (_resolutionManager == null) {
				_resolutionManager = new ResolutionManager();
			}			
			return _resolutionManager;
		}
	}

	public CustomCursor customCursor {
		get {
			if (_customCursor == null) {
				_customCursor = GetComponent<CustomCursor>();
			}			
			return _customCursor;
		}
	}

	public Logger logger {
		get{
			if (_logger == null) {
				_logger = FindObjectOfType<Logger>();
			}
			return _logger;
		}
	}

	/// <summary>
	/// Pixel size of the game window, returned as floats so the divisions below use float
	/// arithmetic.
	/// </summary>
	public float screenWidth {
		get {
			return Screen.width;
		}
	}

	public float screenHeight {
		get {
			return Screen.height;
		}
	}

	/// <summary>
	/// Screen size in the main camera's world units. For example, a 1920-pixel-wide screen at 100
	/// pixels per meter gives 19.2.
	/// </summary>
	public float sceneWidth {
		get {
			return screenWidth / mainCamera.orthographicPixelsPerMeter;
		}
	}

	/// <summary>
	/// Example: a 720-pixel-high screen gives 720 / 1080 = 0.667. A 1440-pixel-high screen gives
	/// 1.333, which is clamped to 1.
	/// </summary>
	public float heightScale {
		get {
			return Mathf.Min(1f, screenHeight / NATIVE_SCREEN_HEIGHT);
		}
	}

	public float widthScale {
		get {
			return Mathf.Min(1f, screenWidth / NATIVE_SCREEN_WIDTH);
		}
	}

	public float sceneHeight {
		get {
			return screenHeight / mainCamera.orthographicPixelsPerMeter;
		}
	}

	/// <summary>
	/// Same conversion as sceneWidth but with the GUI camera's pixels per meter, so it works
	/// without a game scene.
	/// </summary>
	public float guiWidth {
		get {
			return screenWidth / guiCamera.CameraSettings.orthographicPixelsPerMeter;
		}
	}

	public float guiHeight {
		get {
			return screenHeight / guiCamera.CameraSettings.orthographicPixelsPerMeter;
		}
	}

	private bool _cheatMode = false;
	public bool cheatMode {
		get {
			return _cheatMode;
		}
		private set {
			_cheatMode = value;
		}
	}

	private bool _debugMenu = false;
	/// <summary>
	/// Toggled by F1 in Debugging and read by OnGUI to decide whether to draw the key list.
	/// </summary>
	public bool debugMenu {
		get {
			return _debugMenu;
		}
		private set {
			_debugMenu = value; 
		}
	}
	/// <summary>
	/// Read once in Start from the DEBUG/CHEATS setting. While false, Update never calls Debugging,
	/// so none of the function-key commands respond.
	/// </summary>
	private bool debugging;

	/// <summary>
	/// Screen references set by the Create methods of this class and destroyed or replaced during
	/// teardown. HideInInspector keeps the public ones out of the inspector.
	/// </summary>
	[HideInInspector]
	public MainMenu mainMenu;
	[HideInInspector]
	private SplashScreen splashScreen;
	[HideInInspector]
	private LogoScreen logoScreen;
	[HideInInspector]
	public GameScene gameScene;
	[HideInInspector]
	public GameGUI gameGUI;
	[HideInInspector]
	public MapEditor mapEditor;
	[HideInInspector]
	public CompanyIncorporationDialog companyIncorporationDialog;

	/// <summary>
	/// Tracks whether F7 has switched off the GUI camera's GameObject.
	/// </summary>
	private bool guiHidden = false;
	private bool tilesHidden = false;
	private bool wallsHidden = false;
	private bool equipmentHidden = false;
	private bool drugsHidden = false;
	private bool floatTextHidden = false;

	/// <summary>
	/// Set by ResetMenuAfterOptionChange so that repeated calls before its delegate runs schedule
	/// only one reset.
	/// </summary>
	[HideInInspector]
	public bool resettingMenu = false;

	/// <summary>
	/// Tick number CalculateMovement waits for before recomputing movement. It is set from
	/// tickManager.GetNextTick when a scene is created and after each recomputation.
	/// </summary>
	private int nextMoveTick;
	private int nextMarketTick;
	private int aiCounter;

	/// <summary>
	/// Replaced by a new GameState each time CreateGameScene loads a save, including the splash
	/// save loaded behind the main menu. The sockets, machines and belts properties read their
	/// lists from it.
	/// </summary>
	public GameState currentGame;
	public string architecture;
	public string versionNumber;
	public string revertedToVanilla {get; set;}

	public Color WHITE, POSITIVE_TEXT, NEGATIVE_TEXT, NEUTRAL_TEXT, POSITIVE_ON_DARK_TEXT, NEGATIVE_ON_DARK_TEXT, CAN_MOVE, CANNOT_MOVE, UNCHECKED_MOVE,
	TRANSPARENT_GREY, TRANSPARENT_GREEN, BLOCKED_GHOST, BLOCKED_HIGHLIGHT, VALID_GHOST, VALID_HIGHLIGHT, LOCKED_EQUIPMENT, SELECTED_EQUIPMENT_GREEN;
	public float TRANSPARENCY_EQUIPMENT, TRANSPARENCY_SHADOW;

	/// <summary>
	/// Prefabs assigned in the inspector, which the Create methods below instantiate. GUI-side
	/// prefabs are parented under gameGUI, gameplay ones under the game scene, and the rest are
	/// left at the scene root.
	/// </summary>
	public GameObject tilePrefab;
	public GameObject beltPrefab;
	public GameObject tBeltPrefab;
	public GameObject machinePrefab;
	public GameObject socketPrefab;
	public GameObject wallPrefab;
	public GameObject drugPrefab;
	public GameObject ghostPrefab;
	public GameObject floatTextPrefab;
	public GameObject drugListItemPrefab;
	public GameObject researchBoxPrefab;
	public GameObject propertySquarePrefab;
	public GameObject resolutionButtonPrefab;
	public GameObject popoutButtonPrefab;
	public GameObject mainMenuPrefab;
	public GameObject gameScenePrefab;
	public GameObject productionGUIPrefab;
	public GameObject ingredientsGUIPrefab;
	public GameObject curesGUIPrefab;
	public GameObject researchGUIPrefab;
	public GameObject companyGUIPrefab;
	public GameObject gameGUIPrefab;
	public GameObject transitionScreenPrefab;
	public GameObject inputOutputArrowPrefab;
	public GameObject ghostSpritePrefab;
	public GameObject equipmentLayerPrefab;
	public GameObject gridSoundPrefab;
	public GameObject reactionItemPrefab;
	public GameObject cureReactionItemPrefab;
	public GameObject mapEditorPrefab;
	public GameObject inputDialogPrefab;
	public GameObject plotButtonPrefab;
	public GameObject connectionTilePrefab;
	public GameObject cureBoxPrefab;
	public GameObject cureSetTitle;
	public GameObject graphPrefab;
	public GameObject dudePrefab;
	public GameObject messageBubblePrefab;
	public GameObject drugButtonPrefab;
	public GameObject socketButtonPrefab;
	public GameObject productListItemPrefab;
	public GameObject brandItemPrefab;
	public GameObject hoverTextPrefab;
	public GameObject steamPrefab;
	public GameObject saveDialogPrefab;
	public GameObject loadDialogPrefab;
	public GameObject saveItemPrefab;
	public GameObject yesNoDialogPrefab;
	public GameObject objectivesWindowPrefab;
	public GameObject objectiveItemPrefab;
	public GameObject objectiveQuestionPrefab;
	public GameObject buttonHighlightPrefab;
	public GameObject effectColumnPrefab;
	public GameObject effectItemPrefab;
	public GameObject squarePrefab;
	public GameObject cureFamilyPrefab;
	public GameObject optionsDialogPrefab;
	public GameObject dropDownListPrefab;
	public GameObject dropDownListWidthPrefab;
	public GameObject dropDownItemPrefab;
	public GameObject dropDownItemWidthPrefab;
	public GameObject activeRangeTooltipPrefab;
	public GameObject effectColumnHoverPrefab;
	public GameObject reactionPanelTooltipPrefab;
	public GameObject productCellPrefab;
	public GameObject productHeadingPrefab;
	public GameObject cureChangeItemPrefab;
	public GameObject brandPanelPrefab;
	public GameObject newGameDialogPrefab;
	public GameObject scenarioItemPrefab;
	public GameObject scenarioItemNoObjectivesPrefab;
	public GameObject scenarioObjectiveItemPrefab;
	public GameObject challengeWindowPrefab;
	public GameObject challengeConditionItemPrefab;
	public GameObject challengeConditionHoverPrefab;
	public GameObject splashScreenPrefab;
	public GameObject splashScreenComponentsPrefab;
	public GameObject companyIncorporationDialogPrefab;
	public GameObject companySelectorPrefab;
	public GameObject loanDialogPrefab;
	public GameObject loanItemPrefab;
	public GameObject cureInfoPanelPrefab;
	public GameObject cureInfoItemPrefab;
	public GameObject upgradePanelPrefab;
	public GameObject upgradeItemPrefab;
	public GameObject tutorialTextPrefab;
	public GameObject tutorialSpritePrefab;
	public GameObject tutorialWindowPrefab;
	public GameObject logoScreenPrefab;
	public GameObject hoverBoxPrefab;
	public GameObject notificationBoxPrefab;
	public GameObject rebindableButtonPrefab;
	public GameObject patentDialogPrefab;
	public GameObject dropDownButtonPrefab;
	public GameObject customGameDialogLabelPrefab;
	public GameObject customGameDialogPrefab;
	public GameObject customGameDialogSliderPrefab;
	public GameObject dropDownSetPrefab;
	public GameObject dropDownSetListPrefab;
	public GameObject modsDialogPrefab;
	public GameObject importMapDialogPrefab;
	public GameObject exportMapDialogPrefab;
	public GameObject tileHighlightPrefab;
	public GameObject trialDialogPrefab;
	public GameObject trialItemPrefab;

	/// <summary>
	/// Lookup tables filled by the Initialise methods and keyed by asset name. A later asset with
	/// the same name overwrites an earlier one.
	/// </summary>
	public Dictionary<string, tk2dSpriteCollectionData> spriteCollectionById;
	public Dictionary<string, tk2dSpriteAnimation> animCollectionById;
	public Dictionary<string, Material> materialsById;
	/// <summary>
	/// Keyed first by the number parsed from the font asset name and then by FontType; see
	/// InitialiseFontReferences.
	/// </summary>
	public Dictionary<int, Dictionary<FontType, tk2dFontData>> fonts;
	private Dictionary<string, GameObject> dialogsById;
	private tk2dSpriteCollectionData[] spriteCollections;
	private tk2dSpriteAnimation[] animCollections;
	private Material[] materials;

	/// <summary>
	/// Starts true, so Update skips the tick pipeline until CreateGameScene sets it false. Pause
	/// and Resume also set it.
	/// </summary>
	private bool paused = true;

	public bool DEBUG_MOVEMENT = true;

	/// <summary>
	/// Actions queued by DoOnceGUICreated while no GameGUI exists. CreateGameplay invokes and
	/// clears them, and DestroyGameScene drops them when it destroys a scene.
	/// </summary>
	public Action AfterGuiCreated;

	/// <summary>
	/// These three read through currentGame on every access, so they throw while it is null.
	/// DestroyGameScene checks currentGame before clearing them.
	/// </summary>
	public List<Equipment> sockets {
		get {
			return currentGame.sockets;
		}
	}

	public List<Equipment> machines {
		get {
			return currentGame.machines;
		}
	}

	public List<Equipment> belts {
		get {
			return currentGame.belts;
		}
	}

	/// <summary>
	/// Runs before Start. It creates a GameObject carrying a SteamManager component and calls
	/// BPSteamWorks.Start before any settings are read.
	/// </summary>
	private void Awake() {
		GameObject go = new GameObject ();
		go.name = "SteamworksManager";
		go.AddComponent<SteamManager>();

		BPSteamWorks.Start();
	}

	/// <summary>
	/// Reading the debugging setting first creates the Store through the store property, and the
	/// following calls reuse it. The logo screen method is handed to TWMath.DoInOneFrame as a
	/// coroutine rather than called directly.
	/// </summary>
	private void Start() {
		debugging = store.GetBoolSetting("DEBUG", "CHEATS", false);
		
		Application.targetFrameRate = 60;
		QualitySettings.SetQualityLevel(0, true);
		store.LoadResolutionFromIni();
		Application.runInBackground = store.GetBoolSetting("OTHER", "RUN_IN_BACKGROUND", false);
		transitionScreen.gameObject.SetActive(true);
		StartCoroutine(TWMath.DoInOneFrame(CreateZalsaRixLogoScreen));
	}

	public void LoadGame() {
		StartCoroutine(LoadGameAsync());
	}

	/// <summary>
	/// Each step yields with a short wait so the splash screen can redraw its bar. Progress rises
	/// by 0.05 and then by 0.12 for each of six steps, reaching 0.77, before jumping to 1 once the
	/// menu exists. If LoadStore returns false, the coroutine ends there with the splash still up
	/// and no menu built.
	/// </summary>
	IEnumerator LoadGameAsync() {
		float p = 0;
		splashScreen.SetProgress(p);
		yield return null;

		p += 0.05f;
		splashScreen.SetProgress(p);
		yield return new WaitForSeconds(0.1f);

		InitialiseSpriteCollectionReferences();
		p += 0.12f;
		splashScreen.SetProgress(p);
		yield return new WaitForSeconds(0.15f);

		InitialiseAnimCollectionReferences();
		p += 0.12f;
		splashScreen.SetProgress(p);
		yield return new WaitForSeconds(0.15f);

		InitialiseMaterialReferences();
		p += 0.12f;
		splashScreen.SetProgress(p);
		yield return new WaitForSeconds(0.15f);

		// Must run before any CreateMessageDialog call, since that method indexes dialogsById by
		// the DialogType name.
		InitialiseDialogReferences();
		p += 0.12f;
		splashScreen.SetProgress(p);
		yield return new WaitForSeconds(0.15f);

		if (!store.LoadStore()) {
			yield break;
		}
		p += 0.12f;
		splashScreen.SetProgress(p);
		yield return new WaitForSeconds(0.15f);

		control.LoadControlSettings();
		p += 0.12f;
		splashScreen.SetProgress(p);
		yield return new WaitForSeconds(0.15f);

		// The menu is built behind the splash. The fader then covers the screen, the splash is
		// destroyed under it, and after 0.1 seconds the fade out begins. The fade-out callback
		// starts the title music, brings the menu in and calls CheckForRevert.
		CreateMainMenu();
		mode = Backbone.Mode.MAINMENU;
		splashScreen.SetProgress(1f);
		yield return new WaitForSeconds(1.5f);
		transitionScreen.FadeIn(delegate {
			Destroy(splashScreen.gameObject);
			splashScreen = null;
			StartCoroutine(WaitAndFadeOut(0.1f, delegate {
				soundBox.PlayTitleMusic();
				mainMenu.MenuIn(false);
				
				store.CheckForRevert();
			}));
		});
	}

	/// <summary>
	/// Order inside the unpaused block: advance time, run pre-move actions, recompute movement for
	/// the current tick, run tick actions, then update the AI. GUI position, the Escape key,
	/// autosave and debug keys are handled even while paused.
	/// </summary>
	private void Update() {
		if(!paused) {
			tickManager.UpdateTime();
			tickManager.DoPreMoveActions();
			CalculateMovement();
			tickManager.DoActions();
			aiManager.ManualUpdate();
		}
		
		UpdateGUIPosition();

		UpdateEscapeKey();
		
		if(gameGUI != null) {
			gameGUI.autosaveManager.Update();
		}

		if(debugging) {
			Debugging();
		}       

	}

	/// <summary>
	/// Forwards to Control after every Update of this frame has run.
	/// </summary>
	private void LateUpdate() {
		control.LateUpdate();
	}

	/// <summary>
	/// Each Escape release does one thing, in this priority order. Nothing happens while a message
	/// dialog is open. Otherwise it closes the loan dialog, closes the in-game menu from its FRONT
	/// state, deselects the current tool, pushes the popout sidebar back in, or opens the in-game
	/// menu from its IN state. With no gameGUI, nothing happens.
	/// </summary>
	private void UpdateEscapeKey() {
		if (Input.GetKeyUp(KeyCode.Escape)) {
			if (gameGUI != null && gameGUI.messageDialog != null) {
				return;
			}
			if (gameGUI != null && gameGUI.loanDialog.gameObject.activeSelf) {
				gameGUI.loanDialog.Dismiss(false);
			} else if(gameGUI != null && gameGUI.inGameMenu.state == InGameMenu.State.FRONT) {
				gameGUI.inGameMenu.Dismiss(false);
			} else if(gameGUI != null && toolPicker.selectedToolButton != null) {
				toolPicker.DeselectTool();
			} else if (gameGUI != null && toolPicker.popoutSidebar.isOut) {
				toolPicker.popoutSidebar.Popin();
				// Index -1 leaves no button of the toggle group selected.
				toolPicker.toggleGroup.SelectedIndex = -1;
			} else if (gameGUI != null && gameGUI.inGameMenu.state == InGameMenu.State.IN) {
				gameGUI.inGameMenu.MenuStart();
			}
		}
	}

	/// <summary>
	/// Loads every tk2dSpriteCollectionData under Resources/SpriteCollections and indexes it by
	/// asset name. The next three methods do the same for animations, materials and dialog prefabs.
	/// </summary>
	private void InitialiseSpriteCollectionReferences() {
		Object[] collections = Resources.LoadAll("SpriteCollections/", typeof(tk2dSpriteCollectionData));

		spriteCollectionById = new Dictionary<string, tk2dSpriteCollectionData>();

		foreach(Object o in collections) {
			tk2dSpriteCollectionData collection = (tk2dSpriteCollectionData)o;
			spriteCollectionById[collection.name] = collection;
		}
	}

	private void InitialiseAnimCollectionReferences() {
		Object[] collections = Resources.LoadAll("Animations/", typeof(tk2dSpriteAnimation));
		
		animCollectionById = new Dictionary<string, tk2dSpriteAnimation>();
		
		foreach(Object o in collections) {
			tk2dSpriteAnimation collection = (tk2dSpriteAnimation)o;
			animCollectionById[collection.name] = collection;
		}
	}

	private void InitialiseMaterialReferences() {
		Object[] collections = Resources.LoadAll("Materials/", typeof(Material));

		materialsById = new Dictionary<string, Material>();

		foreach (Object o in collections) {
			Material material = (Material)o;
			materialsById[material.name] = material;
		}
	}

	private void InitialiseDialogReferences() {
		Object[] collections = Resources.LoadAll("Dialogs/", typeof(GameObject));
		
		dialogsById = new Dictionary<string, GameObject>();
		
		foreach(Object o in collections) {
			GameObject dialog = (GameObject)o;
			dialogsById[dialog.name] = dialog;
		}
	}

	/// <summary>
	/// Public and not called by LoadGameAsync. It takes the first four characters of each font
	/// name, splits them on '-', parses the first token as an int key and the second as a FontType
	/// member name. For example, a name starting "8-Ab" gives tokens "8" and "Ab". Names must be at
	/// least four characters, since Substring runs outside the try. Parse failures and names
	/// without a '-' are caught and logged, and that font is skipped.
	/// </summary>
	public void InitialiseFontReferences() {
		Object[] collections = Resources.LoadAll("Fonts/", typeof(tk2dFontData));

		fonts = new Dictionary<int, Dictionary<FontType, tk2dFontData>>();

		foreach (Object o in collections) {
			tk2dFontData font = (tk2dFontData)o;
			string[] tokens = font.name.Substring(0, 4).Split(new char[]{'-'});
			try {
				if (!fonts.ContainsKey(int.Parse(tokens[0]))) {
					fonts[int.Parse(tokens[0])] = new Dictionary<FontType, tk2dFontData>();
				}
				fonts[int.Parse(tokens[0])][(FontType)Enum.Parse(typeof(FontType), tokens[1])] = font;
			} catch (Exception e) {
				Debug.LogWarning("Cannot load font file: " + e.Message);
			}
		}
	}

	/// <summary>
	/// Throws before any teardown when saveGame is null. Otherwise the title music stops, and under
	/// the fader the menu, GUI and scene are destroyed and assets unloaded. Only then is either the
	/// incorporation dialog or the gameplay built. The GUI's OnRemove runs before its GameObject is
	/// destroyed.
	/// </summary>
	public void StartNewGame(SaveGame saveGame, bool companyIncorporation) {
		if (saveGame == null) {
			throw new SaveGameException("Error: Save game does not exist.");
		}
		soundBox.StopTitleMusic();

		transitionScreen.FadeIn(0.5f, delegate {
			if (mainMenu != null) {
				Destroy(mainMenu.gameObject);
			}

			if (gameGUI != null) {
				gameGUI.OnRemove();
				Destroy(gameGUI.gameObject);
				Destroy(gameGUI);
				gameGUI = null;
			}

			DestroyGameScene();	

			UnloadAssetsAndResetStuff();

			if (companyIncorporation) {
				GotoCompanyIncorporation(saveGame);
			} else {
				CreateGameplayAndFadeOut(saveGame);
			}
		}, 0);
	}

	/// <summary>
	/// Reuses the incorporation dialog if one is still alive and animates it in with the save.
	/// Gameplay is not built on this path.
	/// </summary>
	private void GotoCompanyIncorporation(SaveGame saveGame) {
		if (companyIncorporationDialog == null) {
			companyIncorporationDialog = CreateCompanyIncorporationDialog();
		}

		companyIncorporationDialog.AnimateIn(saveGame);
	}

	/// <summary>
	/// A SaveGameException while building sends the player back to the new-game menu with a
	/// localized message and skips SetupGame. After setup, the fade out waits 0.3 seconds. When the
	/// global save has not yet recorded patent use and patents research is not disabled, the speed
	/// toggle is set to index 0, a patent warning dialog opens, and the global save records it so
	/// later games skip the warning.
	/// </summary>
	public void CreateGameplayAndFadeOut(SaveGame saveGame) {
		try {
			CreateGameplay(saveGame);
		} catch (SaveGameException e) {
			Debug.Log ("Error loading save game: " + e.ToString());
			logger.Log(SS ("&errorloadingsavegame>"));
			ReturnToNewGameMenu();
			return;
		}
		SetupGame();

		StartCoroutine(WaitAndFadeOut(0.3f, delegate {
			soundBox.OnGameplayStart();
			if (!store.globalSave.usedPatents && !currentGame.disabledResearch.Contains("research_patents")) {
				gameGUI.speedControls.toggleGroup.SelectedIndex = 0;
				MessageDialog dialog = CreateMessageDialog(DialogType.PATENT_WARNING);
				dialog.SetPatentWarningDialog();
				gameGUI.messageDialog = dialog;
				store.globalSave.SetUsedPatents();
			}
		}));
	}

	/// <summary>
	/// Tick events are cleared first because CreateGameScene registers the production and movement
	/// passes anew for each scene. Running tweens on float texts, plot buttons, bubbles and drug
	/// buttons are stopped before the scene GameObject is destroyed. With no scene, only the events
	/// and any existing GameState lists are cleared.
	/// </summary>
	private void DestroyGameScene() {
		tickManager.ClearEvents();
		if (gameScene != null) {
			soundBox.OnGameplayExit();
			FloatText[] floatTexts = FindObjectsOfType<FloatText>();
			foreach (FloatText floatText in floatTexts) {
				floatText.StopTweenAndDestroy();
			}
			PlotButton[] plotButtons = FindObjectsOfType<PlotButton>();
			foreach (PlotButton plotButton in plotButtons) {
				plotButton.RemoveTween();
			}
			MessageBubble[] bubbles = FindObjectsOfType<MessageBubble>();
			foreach (MessageBubble bubble in bubbles) {
				bubble.RemoveTweens();
			}
			DrugButton[] buttons = FindObjectsOfType<DrugButton>();
			foreach (DrugButton button in buttons) {
				button.RemoveTweens();
			}
			Destroy(gameScene.gameObject);
			AfterGuiCreated = null;
		}
		// Unity defers Destroy to the end of the frame, but the lists empty immediately, so no
		// pass can reach equipment that is being destroyed.
		if(currentGame != null) {
			sockets.Clear();
			machines.Clear();
			belts.Clear();
		}
	}

	/// <summary>
	/// Map-editor games skip all simulation setup and only get their mode set. The challenge window
	/// is initialised by priority. A tutorial comes first. For the customgame scenario, the custom
	/// challenge is used if there is one. Otherwise a store challenge is looked up, and challengeId
	/// must then be a key of store.challengeById.
	/// </summary>
	private void SetupGame() {
		if (!currentGame.isMapEditor) {
			marketSimulator.Init();
			gameGUI.researchGUI.Init();
			gameGUI.curesGUI.Init();
			gameGUI.ingredientsGUI.Init();
			gameGUI.workforceManager.Init(tickManager);
			money.Init();
			gameGUI.companyGUI.Init();
			if (currentGame.tutorial != null) {
				gameGUI.tutorialWindow.Init(currentGame.tutorial, currentGame.challengeId);
			} else if (currentGame.scenarioId == "customgame") {
				if (currentGame.customChallenge != null) {
					gameGUI.challengeWindow.Init(currentGame.customChallenge);
				}
			} else if (currentGame.challengeId != null) {
				gameGUI.challengeWindow.Init(store.challengeById[currentGame.challengeId]);
			}
			gameGUI.productionGUI.Init();
			aiManager.Init(tickManager);

			BPSteamWorks.OnGameStart();
		}

		mode = Backbone.Mode.GAMEPLAY_RUNNING;
	}

	/// <summary>
	/// The menu comes in with MenuIn(true) after the fade out, unlike the startup path in
	/// LoadGameAsync, which passes false.
	/// </summary>
	public void ReturnToMainMenu() {
		FadeInAndCreateMenu(null, delegate {
			soundBox.PlayTitleMusic();
			mainMenu.MenuIn(true);
		});
	}

	/// <summary>
	/// GotoNewGameMenu runs right after the menu is built, while the screen is still covered. The
	/// medal check runs after the fade out.
	/// </summary>
	public void ReturnToNewGameMenu() {
		FadeInAndCreateMenu(delegate {
			mainMenu.GotoNewGameMenu(true);
		}, delegate {
			soundBox.PlayTitleMusic();
			mainMenu.newGameDialog.CheckForMedals();
		});
	}

	/// <summary>
	/// An active fader is treated as already covering the screen, so the rebuild runs at once;
	/// otherwise it runs in the fade-in callback. Either way, preFade runs right after the menu is
	/// built and postFade after the fade out.
	/// </summary>
	private void FadeInAndCreateMenu(Callback preFade, Callback postFade) {
		if (transitionScreen.gameObject.activeSelf) {
			CleanUpAndCreateMainMenu(postFade);
			if (preFade != null) {preFade.Invoke();}
		} else {
			transitionScreen.FadeIn(delegate {
				CleanUpAndCreateMainMenu(postFade);
				if (preFade != null) {preFade.Invoke();}
			});
		}
	}

	/// <summary>
	/// Teardown runs in this order: GUI, scene, old menu, then asset unload. CreateMainMenu may
	/// then build a background scene from the splash save, which unpauses the tick loop again.
	/// </summary>
	private void CleanUpAndCreateMainMenu(Callback callback) {
		if (gameGUI != null) {
			gameGUI.OnRemove();
			Destroy(gameGUI.gameObject);
			Destroy(gameGUI);
			gameGUI = null;
		}

		DestroyGameScene();
		
		if (mainMenu != null) {
			Destroy(mainMenu.gameObject);
		}
		
		UnloadAssetsAndResetStuff();

		CreateMainMenu();
		mode = Backbone.Mode.MAINMENU;

		StartCoroutine(WaitAndFadeOut(0.1f, callback));
	}

	/// <summary>
	/// UnloadUnusedAssets is started but not awaited. HoverOutTooltips reads four lazy panels, so
	/// this creates any that do not exist yet. Game speed returns to 1 so a sped-up game does not
	/// carry over.
	/// </summary>
	private void UnloadAssetsAndResetStuff() {
		Resources.UnloadUnusedAssets();
		
		HoverOutTooltips();
		
		tickManager.gameSpeed = 1f;
	}

	/// <summary>
	/// Each read goes through a lazy getter, so a panel is instantiated here if it is missing.
	/// </summary>
	public void HoverOutTooltips() {
		hoverBox.HoverOut();
		upgradePanel.HoverOut();
		reactionPanelTooltip.HoverOut();
		activeRangeTooltip.HoverOut();
	}

	/// <summary>
	/// Stops only the tick block in Update; GUI position, Escape handling and autosave keep
	/// running.
	/// </summary>
	public void Pause() {
		paused = true;
	}

	public void Resume() {
		paused = false;
	}

	/// <summary>
	/// BeltReset on the sound box runs before the early return, so it happens on every unpaused
	/// frame.
	/// </summary>
	private void CalculateMovement() {

		soundBox.BeltReset();
		// Get out early if there's nothing to do with CalculateMovement
		if(nextMoveTick > tickManager.tickNumber || tickManager.state == TickManager.State.production) {
			return;
		}

		// All three lists are cleared before any recalculation, because the machine pass below
		// skips machines whose canMove was already filled during this call.
		foreach(Equipment item in sockets) {
			item.canMove.Clear();
			item.canAccept.Clear();
		}
		foreach(Equipment item in machines) {
			item.canMove.Clear();
			item.canAccept.Clear();
		}
		foreach(Equipment item in belts) {
			item.canMove.Clear();
			item.canAccept.Clear();
		}

		// Set canMoves for all sockets
		foreach(Socket item in sockets) {
			// GetOutputDrug is called with null. A socket with neither a drug spec nor an output
			// drug keeps the empty lists set above.
			if (item.drugSpec != null || item.GetOutputDrug(null) != null) {
				item.CalculateMovement();
			}
		}

		foreach (Equipment item in machines) {
			// A machine whose canMove was filled earlier in this call, for example by the socket
			// pass, is neither recalculated nor given a reverse pass.
			if (item.canMove.Count == 0) {
				item.CalculateMovement();
				item.CalculateMovementReverse();
			}
		}

		// Schedules the next recomputation. Frames before that tick return at the early check
		// above.
		nextMoveTick = tickManager.GetNextTick();
	}

	/// <summary>
	/// Registered with Order.LAST in CreateGameScene. Every socket, belt and machine finishes its
	/// first phase before any starts the main phase, and belts alone get a last phase.
	/// </summary>
	private void DoAllMovement() {
      	DoMovementFirst();
		DoMovement();
		DoMovementLast();
	}

	private void DoAllPreMovement() {
		// Registered with Order.PRE. Each list must hold only the matching subclass, because
		// foreach casts every element to the loop type.
		foreach(Belt belt in belts) {
			belt.DoPreMovement();
		}
	}

	/// <summary>
	/// Within each phase, sockets run before belts and belts before machines.
	/// </summary>
	private void DoMovementFirst() {
		foreach(Socket socket in sockets) {
			socket.DoMovementFirst();
		}

		foreach(Belt belt in belts) {
			belt.DoMovementFirst();
		}

		foreach(Machine machine in machines) {
			machine.DoMovementFirst();
		}
	}

	private void DoMovement() {
		foreach(Socket socket in sockets) {
			socket.DoMovement();
		}
		
		foreach(Belt belt in belts) {
			belt.DoMovement();
		}
		
		foreach(Machine machine in machines) {
			machine.DoMovement();
		}
	}

	private void DoMovementLast() {
		foreach(Belt belt in belts) {
			belt.DoMovementLast();
		}
	}

	/// <summary>
	/// Registered through AddActionOnProduction in CreateGameScene. Machines produce before
	/// sockets.
	/// </summary>
	private void DoProduction() {
		foreach(Machine machine in machines) {
			machine.DoProduction();
		}

		foreach(Socket socket in sockets) {
			socket.DoProduction();
		}
	}

	/// <summary>
	/// Divides the pixel mouse position by screen size to get viewport coordinates, casts a ray
	/// from the GUI camera and intersects the z = 0 plane. For example, a mouse at (960, 540) on a
	/// 1920x1080 screen becomes viewport (0.5, 0.5). The z is forced to 0 afterwards.
	/// </summary>
	private void UpdateGUIPosition(){
		Vector3 mouse = Input.mousePosition;
		
		mouse.x = mouse.x / screenWidth;
		mouse.y = mouse.y / screenHeight;
		
		Ray ray = guiCamera.camera.ViewportPointToRay(mouse);
		
		Plane plane = new Plane(Vector3.forward, Vector3.zero);
		float rayDistance;
		
		plane.Raycast(ray, out rayDistance);
		guiPos = ray.GetPoint(rayDistance);
		guiPos = new Vector3(guiPos.x, guiPos.y, 0);
	}

	/// <summary>
	/// Runs the action at once if a GameGUI exists; otherwise it waits for the next CreateGameplay
	/// that builds one. A queue still pending when a scene is destroyed is discarded.
	/// </summary>
	public void DoOnceGUICreated(Action action) {
		if (gameGUI != null) {
			action();
		} else {
			AfterGuiCreated += action;
		}
	}

	/// <summary>
	/// True when neither shift key and neither ctrl key is held.
	/// </summary>
	private bool NoShift() {
		return !Input.GetKey("left shift") && !Input.GetKey("right shift") && !Input.GetKey("left ctrl") && !Input.GetKey("right ctrl");
	}

    /// <summary>
    /// Only reached when the DEBUG/CHEATS setting was true at Start. Ctrl+Shift+E loads the save
    /// named editor into a new game without incorporation.
    /// </summary>
    private void Debugging() {
		if(Input.GetKey("left ctrl") && Input.GetKey("left shift") && Input.GetKeyDown("e")) {
			soundBox.OnGameplayExit();
			StartNewGame(SaveGame.Load("editor"), false);
		}

		if(Input.GetKeyDown("f1") && NoShift()) {  // Cheat menu
            debugMenu = !debugMenu;
		}

		if(Input.GetKeyDown("f2") && NoShift()) {
			if  (gameGUI != null) {
				gameGUI.productionGUI.debug.SetActive(!gameGUI.productionGUI.debug.activeSelf);
			}
		}

		if(Input.GetKeyDown("f3") && NoShift()) {
			aiManager.showDebugPanel = !aiManager.showDebugPanel;
		}

		// Paging works only while the AI panel is shown. The page stays between 0 and
		// NUMBER_OF_PAGES times the AI count minus 1; for example, with 3 pages and 2 AIs, the
		// last page is 5.
		if (aiManager.showDebugPanel) { 
			if (Input.GetKeyDown(KeyCode.RightArrow) && aiManager.page < AIManager.NUMBER_OF_PAGES * aiManager.GetNumberOfAis() - 1) {
				aiManager.page += 1;
			} else if (Input.GetKeyDown(KeyCode.LeftArrow) && aiManager.page > 0) {
				aiManager.page -= 1;
			}
		}


		// F4 uses GetKey, so without modifiers it adds 5000 money and revenue on every frame it is
		// held. With shift or ctrl held, it jumps the tick manager forward by 365 once per press.
		if(Input.GetKey("f4") && NoShift()) {
			money.AddMoney(5000);
			currentGame.AddRevenue(5000);
		}else if(Input.GetKeyDown("f4")) {
			tickManager.JumpForward(365);
		}

		if(Input.GetKeyDown("f5") && NoShift()) {
			gameGUI.ingredientsGUI.drugList.DiscoverNextIngredient();
		}
		
		if(Input.GetKeyDown("f6") && NoShift()) {
			currentGame.UnlockNextResearch();
		}

		// Turning off the GUI camera's GameObject hides every GUI element it draws; a second press
		// turns it back on.
		if(Input.GetKeyDown("f7") && NoShift()) {  // Hide GUI
			if  (gameGUI != null) {
				guiHidden = !guiHidden;
				if(guiHidden) {
					guiCamera.gameObject.SetActive(false);
				}else{
					guiCamera.gameObject.SetActive(true);
				}
			}
		}

		if(Input.GetKeyDown("f8") && NoShift()) {  // Add product
			if  (gameGUI != null) {
				// Builds a player product from a drug with four empty effect slots and records one
				// sale with a random value from 5 to 9, since the integer Random.Range excludes
				// its upper bound.
				ProductData product = currentGame.AddProduct(new DrugData(new Effect[4], Drug.Type.PILL, 5, 5, 5, 0), GameState.PLAYER);
				product.name = "Test Product";
				product.Sale(0, UnityEngine.Random.Range(5, 10), 1);
				gameGUI.companyGUI.productMap.UpdateValues();
			}
		}

		// Acts only when a challenge id is set. Plain F9 completes the challenge, and F9 with
		// shift or ctrl fails it.
		if(Input.GetKeyDown("f9") && currentGame.challengeId != null) {  // Complete challenge
			if (NoShift()) {
				gameGUI.challengeWindow.ForceCompleteChallenge();
			} else {
				gameGUI.challengeWindow.ForceFailChallenge();
			}
		}

		// Adds a test of 500 for the first untested effect found across the drug list, then leaves
		// both loops.
		if(Input.GetKeyDown("f10") && NoShift()) {  // Force testing story
			if  (gameGUI != null) {
				bool found = false;
				foreach (DrugListItem item in gameGUI.ingredientsGUI.drugList.drugList) {
					foreach (Effect effect in item.drugSpec.effects) {
						if (effect != null && !currentGame.playerData.HasTestedEffect(effect)) {
							currentGame.playerData.AddTest(effect, 500);
							found = true;
							break;
						}
					}
					if (found) {break;}
				}
			}
		}

		if(Input.GetKeyDown("f11") && NoShift()) {  // Force event
			marketSimulator.ForceEvent();
		}

		// = and - step game speed by whole units. The log shows the speed as a percentage, so a
		// speed of 2 logs 200%.
		if(Input.GetKeyDown("=")) {
			tickManager.gameSpeed++;
			logger.Log("Game speed = " + ((int)(tickManager.gameSpeed * 100)) + "%");
		}

		if(Input.GetKeyDown("-")) {
			tickManager.gameSpeed--;
			logger.Log("Game speed = " + ((int)(tickManager.gameSpeed * 100)) + "%");
		}
    }

	/// <summary>
	/// Gameplay objects are rotated to match the main camera and parented under the game scene, so
	/// they need a scene and are destroyed with it.
	/// </summary>
	public Tile CreateTile() {
		return AddToGameplay(FaceCamera(Instantiate(tilePrefab) as GameObject)).GetComponent<Tile>();
	}

	public TileHighlight CreateTileHighlight() {
		return FaceCamera(Instantiate(tileHighlightPrefab) as GameObject).GetComponent<TileHighlight>();
	}

	public Wall CreateWall() {
		return AddToGameplay(FaceCamera(Instantiate(wallPrefab) as GameObject)).GetComponent<Wall>();
	}

	/// <summary>
	/// Adding belts and machines to the current game's lists here puts them into the movement and
	/// production passes. DeleteEquipment takes them out again.
	/// </summary>
	public Belt CreateBelt() {
		Belt belt = AddToGameplay(FaceCamera(Instantiate(beltPrefab) as GameObject)).GetComponent<Belt>();
		belts.Add(belt);
		return belt;
	}

	public TBelt CreateTBelt() {
		TBelt tBelt = AddToGameplay(FaceCamera(Instantiate(tBeltPrefab) as GameObject)).GetComponent<TBelt>();
		belts.Add(tBelt);
		return tBelt;
	}

	public Machine CreateMachine() {
		Machine machine = AddToGameplay(FaceCamera(Instantiate(machinePrefab) as GameObject)).GetComponent<Machine>();
		machines.Add(machine);
		return machine;
	}

	/// <summary>
	/// Unlike most gameplay objects, this one is not rotated to the camera and is not added to the
	/// sockets list.
	/// </summary>
	public SocketTile CreateSocket() {
		return AddToGameplay(Instantiate(socketPrefab) as GameObject).GetComponent<SocketTile>();
	}
	
	/// <summary>
	/// Also stores this instance in the drug's backbone field.
	/// </summary>
	public Drug CreateDrug() {
		Drug drug = AddToGameplay(FaceCamera(Instantiate(drugPrefab) as GameObject)).GetComponent<Drug>();
		drug.backbone = this;
		return drug;
	}
	
	public Ghost CreateGhost() {
		return AddToGameplay(FaceCamera(Instantiate(ghostPrefab) as GameObject)).GetComponent<Ghost>();
	}

	public FloatText CreateFloatText() {
		return AddToGameplay(FaceCamera(Instantiate(floatTextPrefab) as GameObject)).GetComponent<FloatText>();
	}

	public InputOutputArrow CreateInputOutputArrow() {
		return AddToGameplay(FaceCamera(Instantiate(inputOutputArrowPrefab) as GameObject)).GetComponent<InputOutputArrow>();
	}

	public GhostSprite CreateGhostSprite() {
		return AddToGameplay(FaceCamera(Instantiate(ghostSpritePrefab) as GameObject)).GetComponent<GhostSprite>();
	}

	public EquipmentLayer CreateEquipmentLayer() {
		return AddToGameplay(FaceCamera(Instantiate(equipmentLayerPrefab) as GameObject)).GetComponent<EquipmentLayer>();
	}

	public AudioSource CreateGridSound() {
		return AddToGameplay(Instantiate(gridSoundPrefab) as GameObject).GetComponent<AudioSource>();
	}
	
	/// <summary>
	/// GUI children are parented under gameGUI, so they need a GameGUI to exist and are destroyed
	/// along with it.
	/// </summary>
	public GameObject CreateProductionGUI() {
		return AddToGameGUI(Instantiate(productionGUIPrefab) as GameObject);
	}
	
	public GameObject CreateIngredientsGUI() {
		return AddToGameGUI(Instantiate(ingredientsGUIPrefab) as GameObject);
	}

	public GameObject CreateCuresGUI() {
		return AddToGameGUI(Instantiate(curesGUIPrefab) as GameObject);
	}
	
	public GameObject CreateResearchGUI() {
		return AddToGameGUI(Instantiate(researchGUIPrefab) as GameObject);
	}

	public GameObject CreateCompanyGUI() {
		return AddToGameGUI(Instantiate(companyGUIPrefab) as GameObject);
	}

	/// <summary>
	/// Objects created without a parent sit at the scene root until the caller reparents them.
	/// </summary>
	public DrugListItem CreateDrugListItem() {
		return (Instantiate(drugListItemPrefab) as GameObject).GetComponent<DrugListItem>();
	}

	public ResearchBox CreateResearchBox() {
		return (Instantiate(researchBoxPrefab) as GameObject).GetComponent<ResearchBox>();
	}

	public EffectColumn CreateEffectColumn() {
		return (Instantiate(effectColumnPrefab) as GameObject).GetComponent<EffectColumn>();
	}

	public EffectItem CreateEffectItem() {
		return (Instantiate(effectItemPrefab) as GameObject).GetComponent<EffectItem>();
	}

	public PopoutButton CreatePopoutButton() {
		return (Instantiate(popoutButtonPrefab) as GameObject).GetComponent<PopoutButton>();
	}

	public ReactionItem CreateReactionItem() {
		return (Instantiate(reactionItemPrefab) as GameObject).GetComponent<ReactionItem>();
	}	

	public CureReactionItem CreateCureReactionItem() {
		return (Instantiate(cureReactionItemPrefab) as GameObject).GetComponent<CureReactionItem>();
	}	
	
	/// <summary>
	/// Also stores the editor in mapEditor, which CreateGameplay sets up for editor saves.
	/// </summary>
	public MapEditor CreateMapEditor() {
		mapEditor = AddToGameplay(Instantiate(mapEditorPrefab) as GameObject).GetComponent<MapEditor>();
		return mapEditor;
	}

	public InputDialog CreateInputDialog() {
		return (Instantiate(inputDialogPrefab) as GameObject).GetComponent<InputDialog>();
	}

	public CureBox CreateCureBox() {
		return (Instantiate(cureBoxPrefab) as GameObject).GetComponent<CureBox>();
	}
	
	public CureFamily CreateCureFamily() {
		return (Instantiate(cureFamilyPrefab) as GameObject).GetComponent<CureFamily>();
	}
	
	public GameObject CreateCureSetTitle() {
		return AddToGameGUI(Instantiate(cureSetTitle) as GameObject);
	}

	public CureChangeItem CreateCureChangeItem() {
		return (Instantiate(cureChangeItemPrefab) as GameObject).GetComponent<CureChangeItem>();
	}
	
	public tk2dTextMesh CreateGraphLabel() {
		return AddToGameGUI(Instantiate(graphPrefab) as GameObject).GetComponent<tk2dTextMesh>();
	}
	
	public tk2dTextMesh CreateHoverText() {
		return (Instantiate(hoverTextPrefab) as GameObject).GetComponent<tk2dTextMesh>();
	}
	
	public Dude CreateDude() {
		return AddToGameGUI(Instantiate(dudePrefab) as GameObject).GetComponent<Dude>();
	}
	
	public MessageBubble CreateMessageBubble() {
		return AddToGameGUI(Instantiate(messageBubblePrefab) as GameObject).GetComponent<MessageBubble>();
	}
	
	/// <summary>
	/// Finds the prefab under the enum value's name in dialogsById, which LoadGameAsync fills from
	/// Resources/Dialogs. A DialogType with no prefab of that name throws KeyNotFoundException.
	/// </summary>
	public MessageDialog CreateMessageDialog(DialogType type) {
		MessageDialog dialog = AddToGameGUI(Instantiate(dialogsById[type.ToString()]) as GameObject).GetComponent<MessageDialog>();
		dialog.dialogType = type;
		return dialog;
	}

	public TutorialWindow CreateTutorialWindow() {
		return AddToGameGUI(Instantiate(tutorialWindowPrefab) as GameObject).GetComponent<TutorialWindow>();
	}

	public ChallengeWindow CreateChallengeWindow() {
		return AddToGameGUI(Instantiate(challengeWindowPrefab) as GameObject).GetComponent<ChallengeWindow>();
	}	
	
	public ChallengeConditionItem CreateChallengeConditionItem() {
		return (Instantiate(challengeConditionItemPrefab) as GameObject).GetComponent<ChallengeConditionItem>();
	}	
	
	public ChallengeConditionHover CreateChallengeConditionHover() {
		return (Instantiate(challengeConditionHoverPrefab) as GameObject).GetComponent<ChallengeConditionHover>();
	}

	public Fader CreateSplashScreenComponents() {
		return (Instantiate(splashScreenComponentsPrefab) as GameObject).GetComponent<Fader>();
	}
	
	public ObjectiveItem CreateObjectiveItem() {
		return (Instantiate(objectiveItemPrefab) as GameObject).GetComponent<ObjectiveItem>();
	}
	
	public ObjectiveQuestion CreateObjectiveQuestion() {
		return (Instantiate(objectiveQuestionPrefab) as GameObject).GetComponent<ObjectiveQuestion>();
	}
	
	public tk2dSlicedSprite CreateButtonHighlight() {
		return AddToGameGUI(Instantiate(buttonHighlightPrefab) as GameObject).GetComponent<tk2dSlicedSprite>();
	}

	public ProductListItem CreateProductListItem() {
		return (Instantiate(productListItemPrefab) as GameObject).GetComponent<ProductListItem>();
	}

	public BrandPanel CreateBrandPanel() {
		return (Instantiate(brandPanelPrefab) as GameObject).GetComponent<BrandPanel>();
	}

	public BrandItem CreateBrandItem() {
		return (Instantiate(brandItemPrefab) as GameObject).GetComponent<BrandItem>();
	}

	public SaveDialog CreateSaveDialog() {
		return (Instantiate(saveDialogPrefab) as GameObject).GetComponent<SaveDialog>();
	}

	public LoadDialog CreateLoadDialog() {
		return (Instantiate(loadDialogPrefab) as GameObject).GetComponent<LoadDialog>();
	}
	
	public NewGameDialog CreateNewGameDialog() {
		return (Instantiate(newGameDialogPrefab) as GameObject).GetComponent<NewGameDialog>();
	}

	public ScenarioItem CreateScenarioItem() {
		return (Instantiate(scenarioItemPrefab) as GameObject).GetComponent<ScenarioItem>();
	}

	public ScenarioItem CreateScenarioItemNoObjectives() {
		return (Instantiate(scenarioItemNoObjectivesPrefab) as GameObject).GetComponent<ScenarioItem>();
	}

	public ScenarioObjectiveItem CreateScenarioObjectiveItem() {
		return (Instantiate(scenarioObjectiveItemPrefab) as GameObject).GetComponent<ScenarioObjectiveItem>();
	}

	public OptionsDialog CreateOptionsDialog() {
		return (Instantiate(optionsDialogPrefab) as GameObject).GetComponent<OptionsDialog>();
	}

	public ModsDialog CreateModsDialog() {
		return (Instantiate(modsDialogPrefab) as GameObject).GetComponent<ModsDialog>();
	}

	public ImportMapDialog CreateImportMapDialog() {
		return (Instantiate(importMapDialogPrefab) as GameObject).GetComponent<ImportMapDialog>();
	}
	
	public ExportMapDialog CreateExportMapDialog() {
		return (Instantiate(exportMapDialogPrefab) as GameObject).GetComponent<ExportMapDialog>();
	}

	public CompanyIncorporationDialog CreateCompanyIncorporationDialog() {
		return (Instantiate(companyIncorporationDialogPrefab) as GameObject).GetComponent<CompanyIncorporationDialog>();
	}

	public LoanDialog CreateLoanDialog() {
		return (Instantiate(loanDialogPrefab) as GameObject).GetComponent<LoanDialog>();
	}

	public DropDownButton CreateDropDownButton() {
		return (Instantiate(dropDownButtonPrefab) as GameObject).GetComponent<DropDownButton>();
	}

	public CustomGameDialogLabel CreateCustomGameDialogLabel() {
		return (Instantiate(customGameDialogLabelPrefab) as GameObject).GetComponent<CustomGameDialogLabel>();
	}

	public Slider CreateSlider() {
		return (Instantiate(customGameDialogSliderPrefab) as GameObject).GetComponent<Slider>();
	}

	public CustomGameDialog CreateCustomGameDialog() {
		return (Instantiate(customGameDialogPrefab) as GameObject).GetComponent<CustomGameDialog>();
	}
	
	public DropDownSet CreateDropDownSet() {
		return (Instantiate(dropDownSetPrefab) as GameObject).GetComponent<DropDownSet>();
	}
	
	public DropDownSetList CreateDropDownSetList() {
		return (Instantiate(dropDownSetListPrefab) as GameObject).GetComponent<DropDownSetList>();
	}

	public PatentDialog CreatePatentDialog() {
		return (Instantiate(patentDialogPrefab) as GameObject).GetComponent<PatentDialog>();
	}
	
	public TrialDialog CreateTrialDialog() {
		return (Instantiate(trialDialogPrefab) as GameObject).GetComponent<TrialDialog>();
	}
	
	public TrialItem CreateTrialItem() {
		return (Instantiate(trialItemPrefab) as GameObject).GetComponent<TrialItem>();
	}
	
	public LoanItem CreateLoanItem() {
		return (Instantiate(loanItemPrefab) as GameObject).GetComponent<LoanItem>();
	}

	public CompanySelector CreateCompanySelector() {
		return (Instantiate(companySelectorPrefab) as GameObject).GetComponent<CompanySelector>();
	}

	public CureInfoPanel CreateCureInfoPanel() {
		return (Instantiate(cureInfoPanelPrefab) as GameObject).GetComponent<CureInfoPanel>();
	}

	public CureInfoItem CreateCureInfoItem() {
		return (Instantiate(cureInfoItemPrefab) as GameObject).GetComponent<CureInfoItem>();
	}

	public UpgradePanel CreateUpgradePanel() {
		return (Instantiate(upgradePanelPrefab) as GameObject).GetComponent<UpgradePanel>();
	}

	public UpgradeItem CreateUpgradeItem() {
		return (Instantiate(upgradeItemPrefab) as GameObject).GetComponent<UpgradeItem>();
	}

	public tk2dTextMesh CreateTutorialText() {
		return (Instantiate(tutorialTextPrefab) as GameObject).GetComponent<tk2dTextMesh>();
	}

	public tk2dSprite CreateTutorialSprite() {
		return (Instantiate(tutorialSpritePrefab) as GameObject).GetComponent<tk2dSprite>();
	}

	public SaveItem CreateSaveItem() {
		return (Instantiate(saveItemPrefab) as GameObject).GetComponent<SaveItem>();
	}

	public YesNoDialog CreateYesNoDialog() {
		return (Instantiate(yesNoDialogPrefab) as GameObject).GetComponent<YesNoDialog>();
	}

	public tk2dSlicedSprite CreateSquare() {
		return (Instantiate(squarePrefab) as GameObject).GetComponent<tk2dSlicedSprite>();
	}

	public DropDownList CreateDropDownList() {
		return (Instantiate(dropDownListPrefab) as GameObject).GetComponent<DropDownList>();
	}

	public DropDownList CreateDropDownListWidth() {
		return (Instantiate(dropDownListWidthPrefab) as GameObject).GetComponent<DropDownList>();
	}

	public ActiveRangeTooltip CreateActiveRangeTooltip() {
		return (Instantiate(activeRangeTooltipPrefab) as GameObject).GetComponent<ActiveRangeTooltip>();
	}

	public EffectColumnHover CreateEffectColumnHover() {
		return (Instantiate(effectColumnHoverPrefab) as GameObject).GetComponent<EffectColumnHover>();
	}

	public ReactionPanelTooltip CreateReactionPanelTooltip() {
		return (Instantiate(reactionPanelTooltipPrefab) as GameObject).GetComponent<ReactionPanelTooltip>();
	}

	public HoverBox CreateHoverBox() {
		return (Instantiate(hoverBoxPrefab) as GameObject).GetComponent<HoverBox>();
	}

	public NotificationBox CreateNotificationBox() {
		return (Instantiate(notificationBoxPrefab) as GameObject).GetComponent<NotificationBox>();
	}

	public TableBox CreateProductHeading() {
		return (Instantiate(productHeadingPrefab) as GameObject).GetComponent<TableBox>();
	}

	public TableBox CreateProductCell() {
		return (Instantiate(productCellPrefab) as GameObject).GetComponent<TableBox>();
	}

	public DropDownItem CreateWidthDropDownItem() {
		return (Instantiate(dropDownItemWidthPrefab) as GameObject).GetComponent<DropDownItem>();
	}

	public DropDownItem CreateDropDownItem() {
		return (Instantiate(dropDownItemPrefab) as GameObject).GetComponent<DropDownItem>();
	}

	public PlotButton CreatePlotButton() {
		return AddToGameplay(Instantiate(plotButtonPrefab) as GameObject).GetComponent<PlotButton>();
	}

	public DrugButton CreateDrugButton() {
		return AddToGameplay(Instantiate(drugButtonPrefab) as GameObject).GetComponent<DrugButton>();
	}

	public DrugButton CreateSocketButton() {
		return AddToGameplay(Instantiate(socketButtonPrefab) as GameObject).GetComponent<DrugButton>();
	}

	public ConnectionTile CreateConnectionTile() {
		return AddToGameplay(Instantiate(connectionTilePrefab) as GameObject).GetComponent<ConnectionTile>();
	}

	public Steam CreateSteam() {
		return AddToGameplay(FaceCamera(Instantiate(steamPrefab) as GameObject)).GetComponent<Steam>();
	}

	public RebindableButton CreateRebindableButton() {
		return (Instantiate(rebindableButtonPrefab) as GameObject).GetComponent<RebindableButton>();
	}

	/// <summary>
	/// When the splash save loads, a full GameScene and GameState are built behind the menu and the
	/// main camera's GUI is disabled. Because CreateGameScene unpauses, Update runs that scene's
	/// tick pipeline while the menu is shown.
	/// </summary>
	private void CreateMainMenu() {
		mainMenu = (Instantiate(mainMenuPrefab) as GameObject).GetComponent<MainMenu>();
		
		SaveGame splash = SaveGame.Load("splash");
		if (splash != null) {
			CreateGameScene(splash);
			mainCamera.DisableGUI();
		}

		// FindObjectsOfType returns only active objects, so anchors on inactive objects keep their
		// previous camera.
		tk2dCameraAnchor[] unityAnchors = FindObjectsOfType<tk2dCameraAnchor>();
		foreach(tk2dCameraAnchor anchor in unityAnchors) {
			anchor.AnchorCamera = guiCamera.camera;
		}
	}

	/// <summary>
	/// An active fader counts as already covering the screen, so teardown starts immediately;
	/// otherwise it waits for the fade in.
	/// </summary>
	public void RestartGame() {
		if (!transitionScreen.gameObject.activeSelf) {
			transitionScreen.FadeIn(0.5f, KillEverythingThenCreateSplashScreen);
		} else {
			KillEverythingThenCreateSplashScreen();
		}
	}

	/// <summary>
	/// Dropping the Store forces a fresh one to be built and loaded. The other lazy managers
	/// survive. Every tracked screen is destroyed before the new splash screen is created.
	/// </summary>
	private void KillEverythingThenCreateSplashScreen() {
		_store = null;

		if (logoScreen != null) {
			Destroy(logoScreen.gameObject);
			logoScreen = null;
		}

		if (splashScreen != null) {
			Destroy(splashScreen.gameObject);
			splashScreen = null;
		}

		if (mainMenu != null) {
			Destroy(mainMenu.gameObject);
			mainMenu = null;
		}

		DestroyGameScene();	

		if (gameGUI != null) {
			gameGUI.OnRemove();
			Destroy(gameGUI.gameObject);
			gameGUI = null;
		}

		if (companyIncorporationDialog != null) {
			Destroy(companyIncorporationDialog.gameObject);
			companyIncorporationDialog = null;
		}

		CreateSplashScreen();
	}

	public void CreateSplashScreen() {
		splashScreen = (Instantiate(splashScreenPrefab) as GameObject).GetComponent<SplashScreen>();

		// StartLoadProcess is passed as the fade-out callback, so loading begins only once the new
		// splash is uncovered.
		transitionScreen.FadeOut(0.5f, splashScreen.StartLoadProcess);
	}

	private void CreateZalsaRixLogoScreen() {
		logoScreen = (Instantiate(logoScreenPrefab) as GameObject).GetComponent<LogoScreen>();
		logoScreen.Init();
	}

	/// <summary>
	/// The scene must exist before the camera is centred and before any AddToGameplay call. gameGUI
	/// is assigned before its sub GUIs are instantiated, so the queued AfterGuiCreated actions run
	/// against a complete GUI. Editor saves get a MapEditor and no GameGUI.
	/// </summary>
	private void CreateGameplay(SaveGame saveGame) {
		CreateGameScene(saveGame);

		mainCamera.FindCenterPosition();

		soundBox.OnGameplayCreated();

		if (!saveGame.editor) {
			gameGUI = (Instantiate(gameGUIPrefab) as GameObject).GetComponent<GameGUI>();
			gameGUI.InstantiateSubGuis();

			if (AfterGuiCreated != null) {
				AfterGuiCreated();
				AfterGuiCreated = null;
			}
		} else {
			CreateMapEditor().Setup();
		}

		// Anchors created with this scene and GUI are pointed at the GUI camera, as CreateMainMenu
		// does for the menu.
		tk2dCameraAnchor[] unityAnchors = FindObjectsOfType<tk2dCameraAnchor>();
		foreach(tk2dCameraAnchor anchor in unityAnchors) {
			anchor.AnchorCamera = guiCamera.camera;
		}
	}

	private void CreateGameScene(SaveGame saveGame) {
		// A null save leaves everything untouched and the tick loop paused.
		if (saveGame != null) {
			gameScene = (Instantiate(gameScenePrefab) as GameObject).GetComponent<GameScene>();
			gameScene.mainCamera.Init();
			currentGame = new GameState(this);

			currentGame.Load(saveGame);
			
			// Three passes are registered: production, pre-movement with Order.PRE and movement
			// with Order.LAST. Setting nextMoveTick makes the first CalculateMovement wait for the
			// next tick, and unpausing starts the tick block in Update.
			tickManager.AddActionOnProduction(DoProduction);
			tickManager.AddActionOnMovement(DoAllPreMovement, TickManager.Order.PRE);
			tickManager.AddActionOnMovement(DoAllMovement, TickManager.Order.LAST);
			
			nextMoveTick = tickManager.GetNextTick();

			paused = false;
		}
	}

	/// <summary>
	/// Explicit values; this class assigns only GAMEPLAY_RUNNING and MAINMENU.
	/// </summary>
	public enum Mode {
		GAMEPLAY_RUNNING = 1,
		GAMEPLAY_PAUSED = 2,
		GAMEPLAY = 3,
		MAINMENU = 4
	}

	// Coroutine
	private IEnumerator WaitAndFadeOut(float delay, Callback callback = null) {
		// The callback is wrapped so that callers may pass null.
		yield return new WaitForSeconds(delay);
		transitionScreen.FadeOut(delegate {
			if (callback != null) {
				callback();
			}
		});
	}

	/// <summary>
	/// The flag is set once the coroutine is started and cleared inside its delegate after the
	/// panels are destroyed and the return to the menu begins. Calls in between are ignored.
	/// </summary>
	public void ResetMenuAfterOptionChange() {
		if (!resettingMenu) {
			StartCoroutine(TWMath.DoInOneFrame(delegate {
				DestroyAllPanels();
				ReturnToMainMenu();
				resettingMenu = false;
			}));
			resettingMenu = true;
		}
	}

	/// <summary>
	/// The fields keep their references, but once Unity finishes destroying the objects, the lazy
	/// getters see them as null and build fresh panels. The brand panel and effect column hover are
	/// not destroyed here.
	/// </summary>
	public void DestroyAllPanels() {
		if (_reactionPanelTooltip != null) {
			Destroy(_reactionPanelTooltip.gameObject);
		}
		if (_cureInfoPanel != null) {
			Destroy(_cureInfoPanel.gameObject);
		}
		if (_upgradePanel != null) {
			Destroy(_upgradePanel.gameObject);
		}
		if (_activeRangeTooltip != null) {
			Destroy(_activeRangeTooltip.gameObject);
		}
		if (_hoverBox != null) {
			Destroy(_hoverBox.gameObject);
		}
		if (_notificationBox != null) {
			Destroy(_notificationBox.gameObject);
		}
	}

	public Fader CreateTransitionScreen() {
		return (Instantiate(transitionScreenPrefab) as GameObject).GetComponent<Fader>();
	}

	/// <summary>
	/// Removes the equipment from the grid, then from the first of the three lists that holds it,
	/// then from the relayering set, and finally destroys its GameObject. Equipment in none of the
	/// lists is still removed from the grid and destroyed.
	/// </summary>
	public void DeleteEquipment(Equipment e) {
		grid.DeleteEquipment(e);
		
		if(sockets.Contains(e)) {
			sockets.Remove(e);
		} else if (machines.Contains(e)) {
			machines.Remove(e);
		} else if (belts.Contains(e)) {
			belts.Remove(e);
		}

		grid.RemoveFromRelayered(e);
		Destroy(e.gameObject);
	}
	
	public void RemoveWall(Wall wall) {
		grid.RemoveFromRelayered(wall);
		grid.walls.Remove(wall);
		// The wall's m and n must lie within wallMatrix.
		grid.wallMatrix[wall.m, wall.n] = null;
		Destroy(wall.gameObject);
	}
	
	/// <summary>
	/// Reads the main camera, so it works only while a game scene exists.
	/// </summary>
	public GameObject FaceCamera(GameObject go) {
		go.transform.rotation = mainCamera.transform.rotation;
		return go;
	}
	
	public GameObject AddToGameplay(GameObject go) {
		go.transform.parent = gameScene.transform;
		return go;
	}
	
	public GameObject AddToGameGUI(GameObject go) {
		go.transform.parent = gameGUI.transform;
		return go;
	}

	/// <summary>
	/// Both overloads forward to the current Store's stringSafe, so they create the Store on first
	/// use.
	/// </summary>
	public string SS(string s) {
		return store.stringSafe.SS(s);
	}

	public string SS(string s, params string[] inserts) {
		return store.stringSafe.SS(s, inserts);
	}
	
	/// <summary>
	/// Immediate-mode GUI, which Unity may call several times per frame. The box is 300x400, placed
	/// 10 pixels from the right and top edges. Labels start 5 pixels in and 30 down and step 22
	/// down each, so on a 1920-wide screen they start at x 1615 and y 40. aiManager.DrawGUI runs on
	/// every pass.
	/// </summary>
	private void OnGUI() {
		if(debugMenu) {
			int width = 300;
			int height = 400;
			int x = Screen.width - width - 10;
			int y = 10;

			
			GUI.Box(new Rect(x, y, width, height), "Debug Commands:");
			GUI.Label(new Rect(x += 5, y += 30, width, 30), "F1 - Toggle this menu");
			
			GUI.Label(new Rect(x, y += 22, width, 30), "F2 - Toggle FPS, mouse position, version number");
			
			GUI.Label(new Rect(x, y += 22, width, 30), "F3 - Toggle AI panel");

			GUI.Label(new Rect(x, y += 22, width, 30), "F4 - Get loan");
			
			GUI.Label(new Rect(x, y += 22, width, 30), "F5 - Discover Ingredient");
			
			GUI.Label(new Rect(x, y += 22, width, 30), "F6 - Unlock Research");

			GUI.Label(new Rect(x, y += 22, width, 30), "F7 - Toggle GUI");

			GUI.Label(new Rect(x, y += 22, width, 30), "F8 - Add product");

			GUI.Label(new Rect(x, y += 22, width, 30), "F9 - Win challenge");
			GUI.Label(new Rect(x, y += 22, width, 30), "Shift F9 - Fail challenge");

			GUI.Label(new Rect(x, y += 22, width, 30), "F10 - Force testing story");

			GUI.Label(new Rect(x, y += 22, width, 30), "F11 - Force event");
			
			GUI.Label(new Rect(x, y += 22, width, 30), "F12 - Take screenshot");
		}

		aiManager.DrawGUI();
	}
}
