/// <summary>
/// Company screen that holds the product map and the company selector row on the upper left, and a
/// right panel with company info and cashflow. Init sets up the selector group, the product map and
/// the cashflow panel, in that order. SlideIn and SlideOut move the whole screen into view or
/// behind the camera. On those moves they tween only the right panel sideways and fade the product
/// map. When the global save asks for instant transitions, the tween is skipped and the screen
/// snaps straight to its place.
/// </summary>
public class CompanyGUI : BigPharmaBase, Slideable {
    
    private UnityEngine.Transform _rightPanel;
    public UnityEngine.Transform rightPanel {
        get {
            if (_rightPanel == null) {
                _rightPanel = transform.Find("UpperRight/RightPanel");
            }
            return this._rightPanel;
        }
    }
    
    private UnityEngine.Transform _rightPanelContainer;
    public UnityEngine.Transform rightPanelContainer {
        get {
            if (_rightPanelContainer == null) {
                _rightPanelContainer = rightPanel.Find("Container");
            }
            return this._rightPanelContainer;
        }
    }
    
    private tk2dSlicedSprite _rightPanelBackground;
    public tk2dSlicedSprite rightPanelBackground {
        get {
            if (_rightPanelBackground == null) {
                _rightPanelBackground = rightPanel.Find("Background").GetComponent<tk2dSlicedSprite>();
            }
            return this._rightPanelBackground;
        }
    }
    
    private ProductMap _productMap;
    public ProductMap productMap {
        get {
            if (_productMap == null) {
                _productMap = transform.Find("UpperLeft/ProductMap").GetComponent<ProductMap>();
            }
            return this._productMap;
        }
    }
    
    private CashflowInfo _cashflowInfo;
    public CashflowInfo cashflowInfo {
        get {
            if (_cashflowInfo == null) {
                _cashflowInfo = rightPanelContainer.Find("Cashflow").GetComponent<CashflowInfo>();
            }
            return this._cashflowInfo;
        }
    }
    
    private CompanyInfo _companyInfo;
    public CompanyInfo companyInfo {
        get {
            if (_companyInfo == null) {
                _companyInfo = rightPanelContainer.Find("CompanyInfo").GetComponent<CompanyInfo>();
            }
            return this._companyInfo;
        }
    }
    
    private CompanySelectorGroup _companySelectorGroup;
    public CompanySelectorGroup companySelectorGroup {
        get {
            if (_companySelectorGroup == null) {
                _companySelectorGroup = transform.Find("UpperLeft/CompanySelectorGroup").GetComponent<CompanySelectorGroup>();
            }
            return this._companySelectorGroup;
        }
    }
    
    /// <summary>
    /// Captured in Start and put back after SlideOut's tween, which leaves the panel shifted. The
    /// next SlideIn therefore starts from the resting spot.
    /// </summary>
    private UnityEngine.Vector3 rightPanelStartingPos;
    
    public bool isRenamingProduct;
    
    /// <summary>
    /// Relative offset used by both tweens. SlideIn animates from resting position plus this offset
    /// back to rest. SlideOut moves the panel by this offset.
    /// </summary>
    private UnityEngine.Vector3 rightPanelMoveAmount = new UnityEngine.Vector3(5.48F, 0F, 0F);
    
    private void Start() {
        rightPanelStartingPos = rightPanel.transform.localPosition;
        gameObject.name = "CompanyGUI";
    }
    
    public void Init() {
        // The selector group goes first. Its Init subscribes the handler that passes the chosen
        // company to the map, info and cashflow panels, and then selects the first company.
        companySelectorGroup.Init();
        productMap.Init();
        cashflowInfo.Init();
    }
    
    public void SlideIn(System.Action callback) {
        // The whole screen is placed in view before tweening, because the tween moves only the
        // right panel.
        transform.position = GameGUI.IN_VIEW;
        if (backbone.store.globalSave.IsInstantTransition()) {
            productMap.FadeIn(true);
            return;
        }
        GoTweenConfig config = new GoTweenConfig().position(rightPanelMoveAmount, true).setEaseType(GoEaseType.CubicOut);
        config.onComplete((t) => {
            if (callback != null) {
                callback();
            }
            });
        // Runs 0.35 seconds, easing out so the panel slows as it arrives. The product map fades in
        // over the same time.
        Go.from(rightPanel, 0.35F, config);
        productMap.FadeIn(false);
    }
    
    public void SlideOut(System.Action callback) {
        if (backbone.store.globalSave.IsInstantTransition()) {
            transform.position = GameGUI.BEHIND_CAMERA;
            productMap.FadeOut(true);
            return;
        }
        GoTweenConfig config = new GoTweenConfig().position(rightPanelMoveAmount, true).setEaseType(GoEaseType.CubicIn);
        config.onComplete((t) => {
            // Hides the screen and resets the panel only once the tween ends, so the slide stays
            // visible while it plays.
            transform.position = GameGUI.BEHIND_CAMERA;
            rightPanel.transform.localPosition = rightPanelStartingPos;
            if (callback != null) {
                callback();
            }
            });
        Go.to(rightPanel, 0.35F, config);
        productMap.FadeOut(false);
    }
    
    public void OnRemove() {
    }
}
