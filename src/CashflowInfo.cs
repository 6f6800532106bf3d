/// <summary>
/// Shows a rolling financial summary for one company in a set of text labels, each found by child
/// name on first use and then cached. Init registers UpdateValues to run on every production tick
/// and runs it once at once, and SetCompany swaps the company and refreshes. UpdateValues reads one
/// aggregated MonthData for the last twelve periods and fills the labels. It also derives totals
/// and profits from that data. Costs-only lines use SetIfPositive, which has no colour. Signed
/// lines use SetIfPositiveOrNegative, which prints the absolute value and shows the sign through
/// green or red. UpdateValues dereferences selectedCompany, so SetCompany must have been called
/// before Init or any production tick.
/// </summary>
public class CashflowInfo : BigPharmaBase {
    
    /// <summary>
    /// Used by SetIfPositiveOrNegative: green marks a favourable figure and red an unfavourable
    /// one.
    /// </summary>
    private static UnityEngine.Color RED_COLOR = TWMath.ColorFromHex(0xA31B00FF);
    private static UnityEngine.Color GREEN_COLOR = TWMath.ColorFromHex(0x3D7D17FF);
    private static UnityEngine.Color NEUTRAL_COLOR = TWMath.ColorFromHex(0x2B3133FF);
    
    /// <summary>
    /// Every label property below works the same way. Transform.Find looks the child up by name on
    /// first access and the component is cached. Unity's overloaded null check makes a destroyed
    /// component look null, so it is looked up again. If a child name is missing, Find returns null
    /// and GetComponent throws.
    /// </summary>
    private tk2dTextMesh _totalRevenue;
    public tk2dTextMesh totalRevenue {
        get {
            if (_totalRevenue == null) {
                _totalRevenue = transform.Find("TotalRevenueValue").GetComponent<tk2dTextMesh>();
            }
            return this._totalRevenue;
        }
    }
    
    private tk2dTextMesh _productionCosts;
    public tk2dTextMesh productionCosts {
        get {
            if (_productionCosts == null) {
                _productionCosts = transform.Find("ProductionCostsValue").GetComponent<tk2dTextMesh>();
            }
            return this._productionCosts;
        }
    }
    
    private tk2dTextMesh _ingredientsCosts;
    public tk2dTextMesh ingredientsCosts {
        get {
            if (_ingredientsCosts == null) {
                _ingredientsCosts = transform.Find("IngredientsValue").GetComponent<tk2dTextMesh>();
            }
            return this._ingredientsCosts;
        }
    }
    
    private tk2dTextMesh _processingCosts;
    public tk2dTextMesh processingCosts {
        get {
            if (_processingCosts == null) {
                _processingCosts = transform.Find("ProcessingValue").GetComponent<tk2dTextMesh>();
            }
            return this._processingCosts;
        }
    }
    
    private tk2dTextMesh _workforceCosts;
    public tk2dTextMesh workforceCosts {
        get {
            if (_workforceCosts == null) {
                _workforceCosts = transform.Find("WorkforceCostsValue").GetComponent<tk2dTextMesh>();
            }
            return this._workforceCosts;
        }
    }
    
    private tk2dTextMesh _explorerCosts;
    public tk2dTextMesh explorerCosts {
        get {
            if (_explorerCosts == null) {
                _explorerCosts = transform.Find("ExplorersValue").GetComponent<tk2dTextMesh>();
            }
            return this._explorerCosts;
        }
    }
    
    private tk2dTextMesh _researcherCosts;
    public tk2dTextMesh researcherCosts {
        get {
            if (_researcherCosts == null) {
                _researcherCosts = transform.Find("ResearchersValue").GetComponent<tk2dTextMesh>();
            }
            return this._researcherCosts;
        }
    }
    
    private tk2dTextMesh _interest;
    public tk2dTextMesh interest {
        get {
            if (_interest == null) {
                _interest = transform.Find("InterestValue").GetComponent<tk2dTextMesh>();
            }
            return this._interest;
        }
    }
    
    private tk2dTextMesh _patentCosts;
    public tk2dTextMesh patentCosts {
        get {
            if (_patentCosts == null) {
                _patentCosts = transform.Find("PatentValue").GetComponent<tk2dTextMesh>();
            }
            return this._patentCosts;
        }
    }
    
    private tk2dTextMesh _waste;
    public tk2dTextMesh waste {
        get {
            if (_waste == null) {
                _waste = transform.Find("WasteValue").GetComponent<tk2dTextMesh>();
            }
            return this._waste;
        }
    }
    
    private tk2dTextMesh _operatingProfit;
    public tk2dTextMesh operatingProfit {
        get {
            if (_operatingProfit == null) {
                _operatingProfit = transform.Find("OperatingProfitValue").GetComponent<tk2dTextMesh>();
            }
            return this._operatingProfit;
        }
    }
    
    private tk2dTextMesh _operatingMargin;
    public tk2dTextMesh operatingMargin {
        get {
            if (_operatingMargin == null) {
                _operatingMargin = transform.Find("OperatingMarginValue").GetComponent<tk2dTextMesh>();
            }
            return this._operatingMargin;
        }
    }
    
    private tk2dTextMesh _capitalExpenditure;
    public tk2dTextMesh capitalExpenditure {
        get {
            if (_capitalExpenditure == null) {
                _capitalExpenditure = transform.Find("CapitalValue").GetComponent<tk2dTextMesh>();
            }
            return this._capitalExpenditure;
        }
    }
    
    private tk2dTextMesh _cashChange;
    public tk2dTextMesh cashChange {
        get {
            if (_cashChange == null) {
                _cashChange = transform.Find("CashValue").GetComponent<tk2dTextMesh>();
            }
            return this._cashChange;
        }
    }
    
    private tk2dTextMesh _profitValue;
    public tk2dTextMesh profitValue {
        get {
            if (_profitValue == null) {
                _profitValue = transform.Find("ProfitValue").GetComponent<tk2dTextMesh>();
            }
            return this._profitValue;
        }
    }
    
    /// <summary>
    /// Set only through SetCompany; UpdateValues reads it on each call.
    /// </summary>
    private CompanyData selectedCompany;
    public void Init() {
        // Order.LAST puts this refresh after production actions registered at earlier orders in
        // the same tick, so it reads their results.
        backbone.tickManager.AddActionOnProduction(UpdateValues, TickManager.Order.LAST);
        UpdateValues();
    }
    
    public void UpdateValues() {
        int period = backbone.tickManager.GetPeriodNumber();
        // The window ends at the current period and begins eleven before it. For example, period
        // 30 asks for 19 to 30.
        CompanyData.MonthData stats = selectedCompany.GetDataBetween(period - 11, period);
        SetIfPositive(totalRevenue, stats.totalRevenue);
        // Production costs are the sum of processing and ingredient costs. Each part is also shown
        // on its own line below.
        SetIfPositive(productionCosts, stats.processCosts + stats.ingredientCosts);
        SetIfPositive(ingredientsCosts, stats.ingredientCosts);
        SetIfPositive(processingCosts, stats.processCosts);
        // Workforce costs are explorer plus researcher costs.
        SetIfPositive(workforceCosts, stats.explorerCosts + stats.researcherCosts);
        SetIfPositive(explorerCosts, stats.explorerCosts);
        SetIfPositive(researcherCosts, stats.researcherCosts);
        SetIfPositive(interest, stats.interestCosts);
        SetIfPositive(patentCosts, stats.patentCosts);
        // Change in cash over the window is money now minus cash at the window's start. For
        // example, 5000 now against 3200 at the start shows 1800 in green.
        int cashFlow = selectedCompany.money - stats.startingCash;
        // Operating profit takes off only production costs.
        int operatingProfitInt = stats.totalRevenue - (stats.processCosts + stats.ingredientCosts);
        // Net profit takes off production, workforce, interest and patent costs, but not capital
        // expenditure. For example, revenue 1000, processing 200, ingredients 150, explorers 100,
        // researchers 100, interest 50 and patents 0 give 400.
        int profitInt = stats.totalRevenue 
                    - stats.processCosts - stats.ingredientCosts 
                    - stats.explorerCosts - stats.researcherCosts - stats.interestCosts - stats.patentCosts;
        SetIfPositiveOrNegative(profitValue, profitInt, false);
        SetIfPositiveOrNegative(operatingProfit, operatingProfitInt, false);
        // Guards the division against zero revenue. Integer division truncates: revenue 800 and
        // operating profit 150 give 15000 / 800 = 18%. A zero or negative margin leaves the label
        // blank. 100 * operatingProfitInt is a long, as it leaves int range once operating profit
        // passes 21,474,836.
        if (stats.totalRevenue > 0) {
            int calc = (int)(100L * operatingProfitInt 
                        / stats.totalRevenue);
            if (calc > 0) {
                operatingMargin.text = (calc + "%");
            }
            else {
                operatingMargin.text = string.Empty;
            }
        }
        else {
            operatingMargin.text = string.Empty;
        }
        // Flipped, so a positive outlay is shown in red and a negative one in green.
        SetIfPositiveOrNegative(capitalExpenditure, stats.capitalExpenditure, true);
        SetIfPositiveOrNegative(cashChange, cashFlow, false);
    }
    
    /// <summary>
    /// Only values above zero are printed. Zero or negative values blank the label. The label
    /// colour is never changed here.
    /// </summary>
    private void SetIfPositive(tk2dTextMesh t, int value) {
        if (value > 0) {
            t.text = SS("&$>" + value);
        }
        else {
            t.text = string.Empty;
        }
    }
    
    /// <summary>
    /// Prints the absolute value and lets colour carry the sign. flip swaps which sign counts as
    /// good. For example, -250 with flip false prints 250 in red, and with flip true prints it in
    /// green. Zero blanks the text but keeps the label's last colour.
    /// </summary>
    private void SetIfPositiveOrNegative(tk2dTextMesh t, int value, bool flip) {
        if ((value > 0 && !flip) || (value < 0 && flip)) {
            t.text = SS("&$>" + UnityEngine.Mathf.Abs(value));
            t.color = GREEN_COLOR;
        }
        else if ((value < 0 && !flip) || (value > 0 && flip)) {
            t.text = SS("&$>" + UnityEngine.Mathf.Abs(value));
            t.color = RED_COLOR;
        }
        else {
            t.text = string.Empty;
        }
    }
    
    /// <summary>
    /// Refreshes at once, so the labels never show the old company's figures after a switch.
    /// </summary>
    public void SetCompany(CompanyData d) {
        selectedCompany = d;
        UpdateValues();
    }
}
