/*
 * Runs the in-game screen: it builds five tab views, switches between them through a toggle button
 * group, and hands child components and dialogs to the rest of the game. Most properties find a
 * child by transform path, or create an object through backbone, on first read and then cache it,
 * so a first read can create an object. InstantiateSubGuis must run before Update, tab switching
 * or OnRemove, since those use the views and handlers it sets up. Tab changes start by setting
 * toggleGroup.SelectedIndex. Its OnChange handler calls SwitchTo, or, while a slide animation
 * runs, stores one pending tab that DoubleSwitch applies when the slide ends.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameGUI : BigPharmaBase {
    /// <summary>
    /// A non-null value counts as a message on screen for IsMessageOrDialogFrontAndCenter.
    /// </summary>
    public MessageDialog messageDialog;

    /// <summary>
    /// Filled by InstantiateSubGuis; GetTab maps each Tab value to one of these five views.
    /// </summary>
    public ProductionGUI productionGUI;
    public IngredientsGUI ingredientsGUI;
    public CuresGUI curesGUI;
    public ResearchGUI researchGUI;
    public CompanyGUI companyGUI;

    /// <summary>
    /// Its button indexes match the Tab values 0 to 4, which lets the code cast between
    /// SelectedIndex and Tab in both directions.
    /// </summary>
    public tk2dUIToggleButtonGroup toggleGroup;

    /// <summary>
    /// Set by InstantiateSubGuis when game settings disable the ingredients tab; Update checks this
    /// flag for the ingredients key, while the cures, research and company keys check their tab's
    /// collider instead.
    /// </summary>
    [HideInInspector]
    public bool ingredientsTabDisabled;

    /// <summary>
    /// Found by path on first read and cached; most properties below follow the same lazy pattern.
    /// </summary>
    private GridLines _gridLines;
    public GridLines gridLines {
        get {
            if(_gridLines == null) {
                _gridLines = transform.Find("GridLines").GetComponent<GridLines>();
            }

            return _gridLines;
        }
    }

    private tk2dSlicedSprite _background;
    public tk2dSlicedSprite background {
        get {
            if(_background == null) {
                _background = transform.Find("Background").GetComponent<tk2dSlicedSprite>();
            }

            return _background;
        }
    }

    WorkforceManager _workforceManager;
    public WorkforceManager workforceManager {
        get {
            if(_workforceManager == null) {
                _workforceManager = GetComponent<WorkforceManager>();
            }

            return _workforceManager;
        }
    }

    MessageQueue _messageQueue;
    public MessageQueue messageQueue {
        get {
            if(_messageQueue == null) {
                _messageQueue = transform.Find("TopLeft/MessageQueue").GetComponent<MessageQueue>();
            }

            return _messageQueue;
        }
    }

    InGameMenu _inGameMenu;
    public InGameMenu inGameMenu {
        get {
            if(_inGameMenu == null) {
                _inGameMenu = transform.Find("InGameMenu").GetComponent<InGameMenu>();
            }

            return _inGameMenu;
        }
    }

    TutorialWindow _tutorialWindow;
    public TutorialWindow tutorialWindow {
        get {
            if(_tutorialWindow == null) {
                // Created through backbone on first read; unlike the loan, patent and trial
                // dialogs, it is not reparented or deactivated here.
                _tutorialWindow = backbone.CreateTutorialWindow();
            }

            return _tutorialWindow;
        }
    }

    ChallengeWindow _challengeWindow;
    public ChallengeWindow challengeWindow {
        get {
            if(_challengeWindow == null) {
                _challengeWindow = backbone.CreateChallengeWindow();
            }

            return _challengeWindow;
        }
    }

    tk2dSlicedSprite _productionTabSprite;
    private tk2dSlicedSprite productionTabSprite {
        get {
            if(_productionTabSprite == null) {
                _productionTabSprite = transform.Find("GameBar/BottomLeft/Tabs/Production/Up").GetComponent<tk2dSlicedSprite>();
            }

            return _productionTabSprite;
        }
    }

    /// <summary>
    /// The production tab sprite's height divided by 100, so a height of 60 gives 0.6.
    /// </summary>
    public float tabHeight {
        get {
            return productionTabSprite.dimensions.y / 100;
        }
    }

    MoneyIndicator _moneyIndicator;
    public MoneyIndicator moneyIndicator {
        get {
            if(_moneyIndicator == null) {
                _moneyIndicator = transform.Find("GameBar/BottomLeft/Money").GetComponent<MoneyIndicator>();
            }

            return _moneyIndicator;
        }
    }

    DudeManager _dudeManager;
    public DudeManager dudeManager {
        get {
            if(_dudeManager == null) {
                _dudeManager = transform.Find("DudeManager").GetComponent<DudeManager>();
            }

            return _dudeManager;
        }
    }

    LoanDialog _loanDialog;
    public LoanDialog loanDialog {
        get {
            if(_loanDialog == null) {
                // Created on first read, parented under this object and deactivated so it starts
                // hidden; IsMessageOrDialogFrontAndCenter reads this property, so that check can
                // be what creates the dialog.
                _loanDialog = backbone.CreateLoanDialog();
                _loanDialog.transform.parent = transform;
                _loanDialog.gameObject.SetActive(false);
            }

            return _loanDialog;
        }
    }
    
    PatentDialog _patentDialog;
    public PatentDialog patentDialog {
        get {
            if(_patentDialog == null) {
                _patentDialog = backbone.CreatePatentDialog();
                _patentDialog.transform.parent = transform;
                _patentDialog.gameObject.SetActive(false);
            }

            return _patentDialog;
        }
    }

    TrialDialog _trialDialog;
    public TrialDialog trialDialog { 
        get {
            if(_trialDialog == null) {
                _trialDialog = backbone.CreateTrialDialog();
                _trialDialog.transform.parent = transform;
                _trialDialog.gameObject.SetActive(false);
            }

            return _trialDialog;
        }
    }

    #region Tabs

    GameObject _ingredientsTab;
    public GameObject ingredientsTab {
        get {
            if(_ingredientsTab == null) {
                _ingredientsTab = transform.Find("GameBar/BottomLeft/Tabs/Ingredients").gameObject;
            }

            return _ingredientsTab;
        }
    }

    GameObject _researchTab;
    public GameObject researchTab {
        get {
            if(_researchTab == null) {
                _researchTab = transform.Find("GameBar/BottomLeft/Tabs/Research").gameObject;
            }

            return _researchTab;
        }
    }

    GameObject _curesTab;
    public GameObject curesTab {
        get {
            if(_curesTab == null) {
                _curesTab = transform.Find("GameBar/BottomLeft/Tabs/Cures").gameObject;
            }

            return _curesTab;
        }
    }

    GameObject _companyTab;
    public GameObject companyTab {
        get {
            if(_companyTab == null) {
                _companyTab = transform.Find("GameBar/BottomLeft/Tabs/Company").gameObject;
            }

            return _companyTab;
        }
    }
    #endregion

    SpeedControls _speedControls;
    public SpeedControls speedControls {
        get {
            if(_speedControls == null) {
                _speedControls = transform.Find("GameBar/BottomLeft/SpeedControls").GetComponent<SpeedControls>();
            }

            return _speedControls;
        }
    }

    UpgradePointCircle _ingredientPointCircle;
    public UpgradePointCircle ingredientPointCircle {
        get {
            if(_ingredientPointCircle == null) {
                _ingredientPointCircle = transform.Find("GameBar/BottomLeft/Tabs/Ingredients/UpgradePointCircle").GetComponent<UpgradePointCircle>();
            }

            return _ingredientPointCircle;
        }
    }

    UpgradePointCircle _researchPointCircle;
    public UpgradePointCircle researchPointCircle {
        get {
            if(_researchPointCircle == null) {
                _researchPointCircle = transform.Find("GameBar/BottomLeft/Tabs/Research/UpgradePointCircle").GetComponent<UpgradePointCircle>();
            }

            return _researchPointCircle;
        }
    }

    AutosaveManager _autosaveManager;
    public AutosaveManager autosaveManager {
        get {
            if(_autosaveManager == null) {
                // A plain object, not a component; InstantiateSubGuis calls Init on it after the
                // tabs are wired.
                _autosaveManager = new AutosaveManager();
            }

            return _autosaveManager;
        }
    }

    /// <summary>
    /// The else-if chain allows at most one tab switch per frame, and the key of a disabled tab
    /// does nothing.
    /// </summary>
    void Update() {
        if(backbone.control.IsKeyUp(Control.Key.SWITCH_PRODUCTION)) {
            SwitchToTab(0);
        } else if(backbone.control.IsKeyUp(Control.Key.SWITCH_INGREDIENTS) && !ingredientsTabDisabled) {
            SwitchToTab(1);
        } else if(backbone.control.IsKeyUp(Control.Key.SWITCH_CURES) && curesTab.GetComponent<Collider>().enabled) {
            SwitchToTab(2);
        } else if(backbone.control.IsKeyUp(Control.Key.SWITCH_RESEARCH) && researchTab.GetComponent<Collider>().enabled) {
            SwitchToTab(3);
        } else if(backbone.control.IsKeyUp(Control.Key.SWITCH_COMPANY) && companyTab.GetComponent<Collider>().enabled) {
            SwitchToTab(4);
        }
    }

    /// <summary>
    /// Builds the five sub-GUIs, leaves only production in place, wires the toggle group, applies
    /// disabled tabs from the game settings and hooks up the upgrade point circles.
    /// </summary>
    public void InstantiateSubGuis() {
        this.name = "GameGui";

        productionGUI = backbone.CreateProductionGUI().GetComponent<ProductionGUI>();
        ingredientsGUI = backbone.CreateIngredientsGUI().GetComponent<IngredientsGUI>();
        curesGUI = backbone.CreateCuresGUI().GetComponent<CuresGUI>();
        researchGUI = backbone.CreateResearchGUI().GetComponent<ResearchGUI>();
        companyGUI = backbone.CreateCompanyGUI().GetComponent<CompanyGUI>();

        // Matches the production view, the only one not parked below.
        currentTab = Tab.PRODUCTION_TAB;

        // Parks the four other views at BEHIND_CAMERA, (0, 0, -50), until their SlideIn runs.
        ingredientsGUI.transform.position = BEHIND_CAMERA;
        curesGUI.transform.position = BEHIND_CAMERA;
        researchGUI.transform.position = BEHIND_CAMERA;
        companyGUI.transform.position = BEHIND_CAMERA;

        // During a slide, a click is not applied at once. Clicking the tab being switched to
        // clears any queued tab, and any other tab replaces the queued one, so only the last click
        // waits. Example: from Production, clicking Cures and then Research during the slide
        // queues Research, and DoubleSwitch moves on to it after Cures has slid in.
        toggleGroup.OnChange += (tk2dUIToggleButtonGroup obj) => {
            if(!switching) {
                SwitchTo((Tab)toggleGroup.SelectedIndex);
            } else if(toggleGroup.SelectedIndex == (int)currentTab)
                switchTo = Tab.NONE;
            else {
                switchTo = (Tab)toggleGroup.SelectedIndex;
            }
        };

        // Names are matched exactly in lower case and other names are ignored; production has no
        // entry here.
        if(backbone.currentGame.gameSettings.disabledTabs != null) {
            foreach(string tab in backbone.currentGame.gameSettings.disabledTabs) {
                if(tab == "ingredients") {
                    SetTabDisabled(ingredientsTab);
                    ingredientsTabDisabled = true;
                } else if(tab == "cures") {
                    SetTabDisabled(curesTab);
                } else if(tab == "company") {
                    SetTabDisabled(companyTab);
                } else if(tab == "research") {
                    SetTabDisabled(researchTab);
                }
            }
        }

        // Refreshes the point circles on every production tick, ordered last among that tick's
        // actions.
        backbone.tickManager.AddActionOnProduction(() => UpdateUpgradePointIndicators(), TickManager.Order.LAST);

        // Design hack because we need two separate buttons here used as one, to afford different mouse cursor shapes.  
        // Normally, we'd use the UI objects that already exist on the Tab toggle group buttons, but they are straying
        // from where we need them to be for this circle design.  Since I don't have time to revisit the menu art, we can
        // simply create some nice click boundaries that make sense visually
        ingredientPointCircle.uiItem.ManuallySetParent(toggleGroup.ToggleBtns[1].GetComponent<tk2dUIItem>());
        // Setting SelectedIndex sends the click through the toggle group's OnChange handler, so it
        // is queued the same way as a tab click.
        ingredientPointCircle.uiItem.OnClick += () => {
            toggleGroup.SelectedIndex = 1; // Switch to Ingredients Tab
        };

        researchPointCircle.uiItem.ManuallySetParent(toggleGroup.ToggleBtns[3].GetComponent<tk2dUIItem>());
        researchPointCircle.uiItem.OnClick += () => {
            toggleGroup.SelectedIndex = 3; // Switch to Research Tab
        };

        // Default both upgrade indicator circles to off
        ingredientPointCircle.gameObject.SetActive(false);
        researchPointCircle.gameObject.SetActive(false);

        autosaveManager.Init();
    }

    // Update both indicators to reflect they have points to spend upon upgrades
    public void UpdateUpgradePointIndicators() {
        // The ingredients circle shows exploration upgrade points; the research circle shows
        // research upgrade points.
        ingredientPointCircle.UpdatePoints(backbone.currentGame.playerData.explorationUpgrades.availableUpgradePoints);
        researchPointCircle.UpdatePoints(backbone.currentGame.playerData.researchUpgrades.availableUpgradePoints);
    }
    
    /// <summary>
    /// Turning off the collider is what Update checks before acting on the cures, research and
    /// company keys; the Up sprite is also greyed, and the tab's text and icon are hidden.
    /// </summary>
    private void SetTabDisabled(GameObject gameObject) {
        gameObject.GetComponent<Collider>().enabled = false;
        gameObject.transform.Find("Up").GetComponent<tk2dSlicedSprite>().color = TWMath.ColorFromHex(0xE2E2E2FF);
        gameObject.transform.Find("Up/Text").gameObject.SetActive(false);
        gameObject.transform.Find("Icon").gameObject.SetActive(false);
    }

    /// <summary>
    /// guiNumber is a Tab value as an int, 0 for production up to 4 for company; the switch itself
    /// happens in the OnChange handler.
    /// </summary>
    public void SwitchToTab(int guiNumber) {
        toggleGroup.SelectedIndex = guiNumber;
    }

    /// <summary>
    /// Tooltips, listeners and tools are reset before any animation, and OnTabChange fires while
    /// currentTab still holds the old tab. switching stays true until the new view has slid in, so
    /// clicks in that time are queued rather than starting a second switch. The sound and colour
    /// dictionaries have no NONE key, so switchingTo must be a real tab.
    /// </summary>
    private void SwitchTo(Tab switchingTo) {
        backbone.HoverOutTooltips();

        if(OnTabChange != null)
            OnTabChange(switchingTo);

        backbone.toolPicker.importSocket = null;
        // A selected tool is kept only when the target is the production tab.
        if(switchingTo != Tab.PRODUCTION_TAB)
            backbone.toolPicker.DeselectTool();

        if(!backbone.store.globalSave.IsInstantTransition()) {
            backbone.soundBox.PlaySound(TRANSITION_SOUND_BY_TAB[switchingTo], delay: TRANSITION_SOUND_DELAY_BY_TAB[switchingTo]);
        }

        backbone.soundBox.OnTabSwitch(switchingTo);

        switching = true;
        Tab from = currentTab;
        currentTab = switchingTo;

        // Instant mode swaps views and colours in one call, with no callbacks, and clears
        // switching straight away.
        if(backbone.store.globalSave.IsInstantTransition()) {
            GetTab(from).SlideOut(null);
            background.color = BACKGROUND_COLOR_BY_TAB[currentTab];
            gridLines.sprite.color = GRID_COLOR_BY_TAB[currentTab];

            GetTab(currentTab).SlideIn(null);
            switching = false;
        } else {
            // The animated path is chained. The old view slides out. Then the background and grid
            // colours tween over SLIDE_TIME after SLIDE_DELAY while the grid lines slide from the
            // old index to the new one. When the grid lines finish, the new view slides in, and
            // only then is switching cleared and any queued tab applied.
            GetTab(from).SlideOut(() => {
                Go.to(background, SLIDE_TIME, new GoTweenConfig().colorProp("color", BACKGROUND_COLOR_BY_TAB[currentTab], false).setEaseType(GoEaseType.QuadInOut).setDelay(SLIDE_DELAY));
                Go.to(gridLines.sprite, SLIDE_TIME, new GoTweenConfig().colorProp("color", GRID_COLOR_BY_TAB[currentTab], false).setEaseType(GoEaseType.QuadInOut).setDelay(SLIDE_DELAY));
                gridLines.SlideFromTo((int)from, (int)switchingTo, () => {
                    GetTab(currentTab).SlideIn(() => {
                        switching = false;
                        DoubleSwitch();
                    });
                });
            });
        }
    }

    /// <summary>
    /// A switchTo of NONE (-1), or one equal to currentTab, does nothing. switchTo is reset after
    /// SwitchTo returns, and SwitchTo sets switching again, so clicks during the new slide are
    /// queued against it.
    /// </summary>
    private void DoubleSwitch() {
        if((int)switchTo > -1 && switchTo != currentTab) {
            SwitchTo(switchTo);
            switchTo = Tab.NONE;
        }
    }

    /// <summary>
    /// NONE, or any value outside the five tabs, gives null.
    /// </summary>
    private Slideable GetTab(Tab tab) {
        switch(tab) {
            case Tab.PRODUCTION_TAB:
                return productionGUI;
            case Tab.INGREDIENTS_TAB:
                return ingredientsGUI;
            case Tab.CURES_TAB:
                return curesGUI;
            case Tab.RESEARCH_TAB:
                return researchGUI;
            case Tab.COMPANY_TAB:
                return companyGUI;
        }

        return null;
    }

    /// <summary>
    /// Passes removal on to all five sub-GUIs, so InstantiateSubGuis must have created them.
    /// </summary>
    public void OnRemove() {
        productionGUI.OnRemove();
        ingredientsGUI.OnRemove();
        curesGUI.OnRemove();
        researchGUI.OnRemove();
        companyGUI.OnRemove();
    }

    // Takes the Research Chart tab, to whatever therapeutic area is provided and highlights a specific node
    public void SelectCure(Effect effect) {
        curesGUI.cureMap.SelectCure(effect);
        // Index 2 is CURES_TAB; the node is selected first, then the tab switch runs through the
        // toggle group.
        toggleGroup.SelectedIndex = 2;
    }

    public bool IsMessageOrDialogFrontAndCenter() {
        // True when messageDialog is set, when the loan or patent dialog is visible, or when any
        // YesNoDialog exists in the scene.
        if(messageDialog != null || loanDialog.visible || patentDialog.visible || FindObjectOfType<YesNoDialog>() != null) {
            return true;
        } return false;
    }

    /// <summary>
    /// Reads companyGUI, so InstantiateSubGuis must have run.
    /// </summary>
    public bool IsRenamingProduct() {
        return companyGUI.isRenamingProduct;
    }

    /// <summary>
    /// True from the start of SwitchTo until the new view has slid in.
    /// </summary>
    private bool switching;
    /// <summary>
    /// The tab views; each value is the view's index in the toggle group, and NONE is no tab.
    /// </summary>
    public enum Tab { NONE = -1, PRODUCTION_TAB, INGREDIENTS_TAB, CURES_TAB, RESEARCH_TAB, COMPANY_TAB }
    public Tab currentTab;
    /// <summary>
    /// The tab clicked during a slide, waiting for DoubleSwitch; NONE when nothing is queued.
    /// </summary>
    private Tab switchTo = Tab.NONE;

    /// <summary>
    /// Delay and duration, in seconds, of the background and grid colour tweens in animated
    /// switches.
    /// </summary>
    public static float SLIDE_DELAY = .1f;
    public static float SLIDE_TIME = .5f;
    
    public static Vector3 IN_VIEW = new Vector3(0, 0, 0);
    /// <summary>
    /// Where InstantiateSubGuis places the non-production views.
    /// </summary>
    public static Vector3 BEHIND_CAMERA = new Vector3(0, 0, -50);

    /// <summary>
    /// Every delay is 0, so each transition sound starts at once.
    /// </summary>
    private static Dictionary<Tab, float> TRANSITION_SOUND_DELAY_BY_TAB = new Dictionary<Tab, float>() {
        { Tab.PRODUCTION_TAB, 0 },
        { Tab.INGREDIENTS_TAB, 0 },
        { Tab.CURES_TAB, 0 },
        { Tab.RESEARCH_TAB, 0 },
        { Tab.COMPANY_TAB, 0}
    };

    /// <summary>
    /// Raised by SwitchTo with the target tab, before currentTab changes.
    /// </summary>
    public Action<Tab> OnTabChange;

    /// <summary>
    /// The sound played when a switch to that tab starts; it is skipped in instant transition mode.
    /// </summary>
    private static Dictionary<Tab, string> TRANSITION_SOUND_BY_TAB = new Dictionary<Tab, string>() {
        { Tab.PRODUCTION_TAB, "production_tab_transition" },
        { Tab.INGREDIENTS_TAB, "ingredients_tab_transition" },
        { Tab.CURES_TAB, "cures_tab_transition" },
        { Tab.RESEARCH_TAB, "research_tab_transition" },
        { Tab.COMPANY_TAB, "company_tab_transition" }
    };

    private static Color PRODUCTION_COLOR = TWMath.ColorFromHex(0xCCF0FFFF);
    private static Color INGREDIENTS_COLOR = TWMath.ColorFromHex(0x515F65FF);
    private static Color CURES_COLOR = TWMath.ColorFromHex(0x516365FF);
    private static Color RESEARCH_COLOR = TWMath.ColorFromHex(0x49525EFF);
    private static Color COMPANY_COLOR = TWMath.ColorFromHex(0x525A60FF);

    /// <summary>
    /// The background colour tweened to, or set directly in instant mode, when a tab becomes
    /// current.
    /// </summary>
    private static Dictionary<Tab, Color> BACKGROUND_COLOR_BY_TAB = new Dictionary<Tab, Color>() {
        { Tab.PRODUCTION_TAB, PRODUCTION_COLOR },
        { Tab.INGREDIENTS_TAB, INGREDIENTS_COLOR },
        { Tab.CURES_TAB, CURES_COLOR },
        { Tab.RESEARCH_TAB, RESEARCH_COLOR },
        { Tab.COMPANY_TAB, COMPANY_COLOR }
    };

    /// <summary>
    /// Research uses white at 0.3 alpha; the other tabs use solid white.
    /// </summary>
    private static Dictionary<Tab, Color> GRID_COLOR_BY_TAB = new Dictionary<Tab, Color>() {
        { Tab.PRODUCTION_TAB, Color.white },
        { Tab.INGREDIENTS_TAB, Color.white },
        { Tab.CURES_TAB, Color.white },
        { Tab.RESEARCH_TAB, new Color(1, 1, 1, .3f) },
        { Tab.COMPANY_TAB, Color.white }
    };
}
