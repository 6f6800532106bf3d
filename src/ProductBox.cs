/// <summary>
/// Card for one product. It shows the product's name, drug sprite, effect column, brand panel and
/// money figures. SetProductData stores the product and fills the static parts. UpdateValues
/// redraws the figures from the stored data, so it must run after SetProductData. Child parts are
/// found by name and cached. The effect column is the exception: it is created on first access and
/// put in place of a placeholder child.
/// </summary>
public class ProductBox : BigPharmaBase {
    
    private tk2dTextMesh _productName;
    public tk2dTextMesh productName {
        get {
            if (_productName == null) {
                _productName = transform.Find("ProductName").GetComponent<tk2dTextMesh>();
            }
            return this._productName;
        }
    }
    
    private BrandPanel _brandPanel;
    public BrandPanel brandPanel {
        get {
            if (_brandPanel == null) {
                _brandPanel = transform.Find("BrandPanel").GetComponent<BrandPanel>();
            }
            return this._brandPanel;
        }
    }
    
    private EffectColumn _effectColumn;
    public EffectColumn effectColumn {
        get {
            // The first access builds a new column and swaps it in for the placeholder. Later
            // accesses reuse it. SetProductData or SetUIParent, whichever runs first, triggers the
            // creation.
            if (_effectColumn== null) {
                _effectColumn = backbone.CreateEffectColumn();
                _effectColumn.gameObject.SwapForPlaceholder(transform.FindChild("PropertySquarePlaceholder").gameObject);
            }
            return this._effectColumn;
        }
    }
    
    private tk2dUIItem _importButton;
    public tk2dUIItem importButton {
        get {
            if (_importButton == null) {
                _importButton = transform.Find("ImportButton").GetComponent<tk2dUIItem>();
            }
            return this._importButton;
        }
    }
    
    private tk2dSprite _drugColor;
    public tk2dSprite drugColor {
        get {
            if (_drugColor == null) {
                _drugColor = transform.Find("DrugColor").GetComponent<tk2dSprite>();
            }
            return this._drugColor;
        }
    }
    
    private tk2dSprite _drugBase;
    public tk2dSprite drugBase {
        get {
            if (_drugBase == null) {
                _drugBase = transform.Find("DrugBase").GetComponent<tk2dSprite>();
            }
            return this._drugBase;
        }
    }
    
    private tk2dTextMesh _revenue;
    public tk2dTextMesh revenue {
        get {
            if (_revenue == null) {
                _revenue = transform.Find("Revenue").GetComponent<tk2dTextMesh>();
            }
            return this._revenue;
        }
    }
    
    private tk2dTextMesh _averageProfit;
    public tk2dTextMesh averageProfit {
        get {
            if (_averageProfit == null) {
                _averageProfit = transform.Find("AverageProfit").GetComponent<tk2dTextMesh>();
            }
            return this._averageProfit;
        }
    }
    
    private tk2dTextMesh _currentValue;
    public tk2dTextMesh currentValue {
        get {
            if (_currentValue == null) {
                _currentValue = transform.Find("CurrentValue").GetComponent<tk2dTextMesh>();
            }
            return this._currentValue;
        }
    }
    
    private tk2dTextMesh _currentCost;
    public tk2dTextMesh currentCost {
        get {
            if (_currentCost == null) {
                _currentCost = transform.Find("CurrentCost").GetComponent<tk2dTextMesh>();
            }
            return this._currentCost;
        }
    }
    
    private tk2dTextMesh _currentProfit;
    public tk2dTextMesh currentProfit {
        get {
            if (_currentProfit == null) {
                _currentProfit = transform.Find("CurrentProfit").GetComponent<tk2dTextMesh>();
            }
            return this._currentProfit;
        }
    }
    
    private tk2dSlicedSprite _firstBack;
    public tk2dSlicedSprite firstBack {
        get {
            if (_firstBack== null) {
                _firstBack = transform.Find("BackDrug").GetComponent<tk2dSlicedSprite>();
            }
            return this._firstBack;
        }
    }
    
    private tk2dSlicedSprite _topLeftBar;
    public tk2dSlicedSprite topLeftBar {
        get {
            if (_topLeftBar == null) {
                _topLeftBar = transform.Find("TopLeftBar").GetComponent<tk2dSlicedSprite>();
            }
            return this._topLeftBar;
        }
    }
    
    /// <summary>
    /// Zero means not yet computed. For example, a bar 20 high and a back 180 high give (20 + 180 +
    /// 1) / 100 = 2.01, which is then cached.
    /// </summary>
    private float _height;
    public float height {
        get {
            if (_height == 0) {
                _height = (topLeftBar.dimensions.y + firstBack.dimensions.y + 1) / 100F;
            }
            return this._height;
        }
    }
    
    private ProductData data;
    public void SetProductData(ProductData data) {
        this.data = data;
        productName.text = data.name;
        effectColumn.SetEffects(data.GetEffects(), data.concentration, data.type, true, true);
        // The drug type picks a base name. The base and colour sprites are then named by adding
        // fixed suffixes to it.
        string baseName = Drug.NAME_FROM_TYPE[data.type];
        drugBase.SetSprite(baseName + "_base_highres_0000");
        drugColor.SetSprite(baseName + "_colour_highres_0000");
        // Only the colour layer is tinted. The base layer keeps its own colours.
        drugColor.color = data.GetColor();
        brandPanel.SetProductData(data);
    }
    
    /// <summary>
    /// Forwards to the effect column, creating it if needed.
    /// </summary>
    public void SetUIParent(tk2dUIItem parent) {
        effectColumn.SetUIParent(parent);
    }
    
    public void UpdateValues() {
        revenue.text = SS("&$>" + data.revenue);
        averageProfit.text = SS("&$>" + data.GetAverageProfit());
        int lastCost = data.lastCost;
        int lastValue = data.GetCurrentValue();
        // A last cost of zero counts as no current figures, and all three lines show dashes.
        // Otherwise profit is value minus cost. For example, value 65 and cost 40 give 25, and
        // value 30 and cost 40 print -10.
        if (lastCost != 0) {
            currentCost.text = SS("&$>" + lastCost);
            currentValue.text = SS("&$>" + lastValue);
            currentProfit.text = SS("&$>" + (lastValue - lastCost));
        }
        else {
            currentCost.text = SS("&$>--");
            currentValue.text = SS("&$>--");
            currentProfit.text = SS("&$>--");
        }
        // The brand panel refreshes together with this card.
        brandPanel.UpdateValues();
    }
}
