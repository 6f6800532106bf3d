/*
 * Runs a modal dialog where the player chooses a patent duration for a product, sees its cost and
 * drafting period, and pays to start the patent. AnimateIn stores the product, resets the dialog's
 * transform, plays the shared move and scale tweens with a fade, and fills the texts through
 * UpdateValues. The arrow handlers step durationNumber within the bounds of the duration table and
 * refresh the texts, and the draft handler charges the cost that UpdateValues cached. AnimateIn
 * and Dismiss set the visible and animating flags, and the fade callbacks clear animating. The
 * static helpers turn a duration index into a cost or drafting period using game settings and
 * company research values.
 */
using UnityEngine;
using System;

public class PatentDialog : BigPharmaBase {
    	
    /// <summary>
    /// Z value shared by the dialog's root position and the move tweens' target, so the tweens only
    /// slide in x and y toward or away from the origin.
    /// </summary>
    private const float DEPTH = -1;
    
	/// <summary>
	/// Tweens are static and built lazily on first use, so every instance of this dialog shares one
	/// configuration per tween.
	/// </summary>
	private static Tweendle _MOVE_IN;
	private static Tweendle _SCALE_IN;
	private static Tweendle _MOVE_OUT;
	private static Tweendle _SCALE_OUT;

	private static Tweendle MOVE_IN
	{
		get{
			// setIsFrom makes the tween run from the given position to wherever the dialog was
			// placed, so it slides in from the origin.
			if(_MOVE_IN == null) _MOVE_IN = new Tweendle (new GoTweenConfig ()
				.localPosition (new Vector3 (0, 0, DEPTH))
				.setIsFrom()
				.setEaseType(GoEaseType.QuadOut),
				1
			);
			return _MOVE_IN;
		}
	}
	private static Tweendle SCALE_IN
	{
		get{
			// From a flat scale of (0,0,1) back to the scale AnimateIn set, which is Vector3.one.
			if(_SCALE_IN == null) _SCALE_IN = new Tweendle (new GoTweenConfig ()
				.scale (new Vector3 (0, 0, 1))
				.setIsFrom()
				.setEaseType(GoEaseType.QuadOut),
				1f
			);
			return _SCALE_IN;
		}
	}
	
	private static Tweendle MOVE_OUT
	{
		get{
			// No setIsFrom here, so the dialog moves toward the origin and QuadIn accelerates it
			// out.
			if(_MOVE_OUT == null) _MOVE_OUT = new Tweendle (new GoTweenConfig ()
				.localPosition (new Vector3 (0, 0, DEPTH))
				.setEaseType(GoEaseType.QuadIn),
				1
			);
			return _MOVE_OUT;
		}
	}
	private static Tweendle SCALE_OUT
	{
		get{
			if(_SCALE_OUT == null) _SCALE_OUT = new Tweendle (new GoTweenConfig ()
				.scale (new Vector3 (0, 0, 1))
				.setEaseType(GoEaseType.QuadIn),
				1f
			);
			return _SCALE_OUT;
		}
	}
	
    /// <summary>
    /// Each child lookup is cached after the first call, so the hierarchy names must match the
    /// prefab or GetComponent fails on a missing child.
    /// </summary>
    private Transform _dialog;
    public Transform dialog { get {
        if(_dialog == null) _dialog = transform.Find("Dialog");
        return _dialog;
    }}
    
    private tk2dSlicedSprite _background;
    public tk2dSlicedSprite background { get {
        if(_background == null) _background = transform.Find("Dialog/Background").GetComponent<tk2dSlicedSprite>();
        return _background;
    }}
    
    private tk2dUIItem _dismissUIItem;
    public tk2dUIItem dismissUIItem { get {
        if(_dismissUIItem == null) _dismissUIItem = transform.Find("Dialog/Exit").GetComponent<tk2dUIItem>();
        return _dismissUIItem;
    }}
    
    private tk2dUIItem _uiBlocker;
    public tk2dUIItem uiBlocker { get {
        if(_uiBlocker == null) _uiBlocker = transform.Find("UIBlocker").GetComponent<tk2dUIItem>();
        return _uiBlocker;
    }}
    
    private Fader _fader;
    public Fader fader { get {
        if(_fader == null) _fader = GetComponent<Fader>();
        return _fader;
    }}
    
    private tk2dUIItem _draftButton;
    public tk2dUIItem draftButton { get {
	    if(_draftButton == null) _draftButton = dialog.Find("DraftButton").GetComponent<tk2dUIItem>();
	    return _draftButton;
    }}
    
    private tk2dUIItem _leftButton;
    public tk2dUIItem leftButton { get {
	    if(_leftButton == null) _leftButton = dialog.Find("LeftArrow").GetComponent<tk2dUIItem>();
	    return _leftButton;
    }}
    
    private tk2dUIItem _rightButton;
    public tk2dUIItem rightButton { get {
	    if(_rightButton == null) _rightButton = dialog.Find("RightArrow").GetComponent<tk2dUIItem>();
	    return _rightButton;
    }}
    
    private tk2dTextMesh _durationValue;
    public tk2dTextMesh durationValue { get {
	    if(_durationValue == null) _durationValue = dialog.Find("DurationValue").GetComponent<tk2dTextMesh>();
	    return _durationValue;
    }}
    
    private tk2dTextMesh _costValue;
    public tk2dTextMesh costValue { get {
	    if(_costValue == null) _costValue = dialog.Find("CostValue").GetComponent<tk2dTextMesh>();
	    return _costValue;
    }}
    
    private tk2dTextMesh _draftingPeriodValue;
    public tk2dTextMesh draftingPeriodValue { get {
	    if(_draftingPeriodValue == null) _draftingPeriodValue = dialog.Find("DraftingPeriodValue").GetComponent<tk2dTextMesh>();
	    return _draftingPeriodValue;
    }}
    
    private tk2dTextMesh _patentInfo;
    public tk2dTextMesh patentInfo { get {
	    if(_patentInfo == null) _patentInfo = dialog.Find("PatentInfo").GetComponent<tk2dTextMesh>();
	    return _patentInfo;
    }}
    
    /// <summary>
    /// The three tables are parallel and indexed by durationNumber: index 0 is 1 year, 20000 base
    /// cost and 91 drafting days, and index 5 is 6 years, 150000 and 547 days.
    /// </summary>
    public static int[] PATENT_DURATIONS = new int[]{1,2,3,4,5,6};
    private static int[] PATENT_COSTS = new int[]{20000, 35000, 55000, 80000, 110000, 150000};
    private static int[] DRAFTING_PERIODS = new int[]{91,182,274,365,456,547};
    public bool visible = false;
    public bool animating = false;
    private ProductData data;
    /// <summary>
    /// Not reset by AnimateIn, so the dialog reopens on the last duration chosen.
    /// </summary>
    private int durationNumber = 0;
    /// <summary>
    /// Cost and drafting period are cached by UpdateValues and read by the draft handler, so every
    /// change to durationNumber must be followed by UpdateValues.
    /// </summary>
    private int cost;
    private int draftingPeriod;

	void Start() {
	    dismissUIItem.OnClick += delegate() {
	       Dismiss(); 
	    };
	    // Only a click id of 1 on the blocker dismisses; other ids are ignored.
	    uiBlocker.OnClickWithId += delegate(int i) {
	       if(i == 1) Dismiss(); 
	    };
	    
        draftButton.OnClick += delegate() {
            if(backbone.money.IsHaveEnoughMoney(cost)) {
                backbone.money.SubtractMoneyGUI(cost);
                backbone.currentGame.AddPatentCost(cost);
                // Passes the duration in years from the table, plus the cached drafting period and
                // cost.
                backbone.currentGame.playerData.StartPatent(this.data, PATENT_DURATIONS[durationNumber], draftingPeriod, cost);
                backbone.gameGUI.companyGUI.productMap.UpdateValues();
                Dismiss();
            } else {
                backbone.notificationBox.SetText(SS("&insufficientfunds>"));
    	        backbone.soundBox.PlaySound("cannot_afford");
    	        backbone.soundBox.PlaySound("VO.insufficient_funds");
            }
        };
        
        leftButton.OnClick += delegate() {
            durationNumber = Math.Max(0, durationNumber - 1);
            UpdateValues();
        };
        
        rightButton.OnClick += delegate() {
            // Clamped to the last index, 5, so repeated right clicks stop at 6 years; the left
            // arrow likewise stops at index 0.
            durationNumber = Math.Min(PATENT_DURATIONS.Length - 1, durationNumber + 1);
            UpdateValues();
        };
	}
	
	void Update() {
	   if(Input.GetKeyDown(KeyCode.Return)) {
	       
	   }
	}
	
	public void AnimateIn(ProductData data) {
	    this.data = data;
	    animating = true; visible = true;
	    transform.position = new Vector3(0, 0, DEPTH);
	    dialog.localScale = Vector3.one;
	    // Places the dialog by half the background size scaled by 1/100, raised by 0.35: a 400x300
	    // background gives (-2, 1.85).
	    dialog.localPosition = new Vector3(-background.dimensions.x/200f, background.dimensions.y/200f + 0.35f);
	    MOVE_IN.PlayTween(dialog, 0.3f);
	    SCALE_IN.PlayTween(dialog, 0.3f);
	    fader.FadeIn(0.3f, delegate() {
	        animating = false; 
	    });
	    backbone.soundBox.PlaySound("message_dialog_appear");
	    UpdateValues();
	}
	
	private void UpdateValues() {
	    // Years are converted to days before formatting, for example index 2 gives 3 × 365 = 1095.
	    durationValue.text = TWMath.GetDurationValue(PATENT_DURATIONS[durationNumber] * 365);
	    cost = GetCostForDurationAndCompany(backbone.currentGame.playerData, durationNumber);
        costValue.text = SS("&$>" + cost);
        draftingPeriod = GetDraftingPeriodForDurationAndCompany(backbone.currentGame.playerData, durationNumber);
        draftingPeriodValue.text = TWMath.GetDurationValue(draftingPeriod);
        
        string effectsString = string.Empty;
	    foreach(Effect effect in data.GetActiveEffects()) {
	        // The first effect starts the string, later non-negative levels are prepended and
	        // negative levels appended. For effects A(2), B(-1), C(1) the order builds as A, then
	        // A, B, then C, A, B.
	        if(effectsString.Equals(string.Empty)) effectsString = CureBox.GetColorCodeByLevel(effect.level, Drug.Type.PILL) + "&"+ effect.id +">";
	        else if(effect.level >= 0) effectsString = CureBox.GetColorCodeByLevel(effect.level, Drug.Type.PILL) + "&"+ effect.id + ">, " + effectsString;
	        else effectsString += ", " + CureBox.GetColorCodeByLevel(effect.level, Drug.Type.PILL) + "&"+ effect.id +">";
	    }
	    
        patentInfo.text = SS("&patentinfo>", new String[]{"&"+Drug.NAME_FROM_TYPE[data.type]+">", effectsString});
	}
	
	public void Dismiss(bool forced = false) {
	    animating = true;
	    // The out tweens are started with play() here.
	    MOVE_OUT.PlayTween(dialog, 0.3f).play();
	    SCALE_OUT.PlayTween(dialog, 0.3f).play();
	    fader.FadeOut(0.3f, delegate() {
	        visible = false; animating = false;
	    });
	    backbone.soundBox.PlaySound("message_dialog_dismiss");
	}
	
	public static int GetCostForDurationAndCompany(CompanyData companyData, int durationNumber) {
	    // Base cost scaled by the game's patent cost setting and the company's "patentCost"
	    // research factor, then rounded: index 1 with factors 1 and 0.8 gives 35000 × 0.8 = 28000.
	    // The setting comes from the current game, not from companyData.
	    return Mathf.RoundToInt(PATENT_COSTS[durationNumber] * (float)backbone.currentGame.gameSettings.patentCost * companyData.research.GetFloatValuesById("patentCost"));
	}
	
	public static int GetDraftingPeriodForDurationAndCompany(CompanyData companyData, int durationNumber) {
	    // Base days divided by both speed factors and rounded: 182 days with factors 1 and 1.5
	    // gives 121.
	    return Mathf.RoundToInt(DRAFTING_PERIODS[durationNumber] / (float)backbone.currentGame.gameSettings.patentSpeed / companyData.research.GetFloatValuesById("patentSpeed"));
	}
	
	/// <summary>
	/// Takes the highest level among non-null effects active at this concentration, starting from 0
	/// so negative levels count as 0, and allows a patent only when the company's
	/// "patentMaxCureLevel" is strictly greater. A top level of 2 therefore needs at least 3, and
	/// with Init's default of 0 nothing qualifies until research raises it.
	/// </summary>
	public static bool CanCompanyPatentProduct(CompanyData companyData, Effect[] effects, int concentration) {
	    int maxLevel = 0;
	    foreach(Effect effect in effects) {
	        if(effect != null && effect.IsInRegion(concentration)) maxLevel = Mathf.Max(maxLevel, effect.level);
	    }
	    return companyData.research.GetIntValuesById("patentMaxCureLevel") > maxLevel;
	}
	
}
