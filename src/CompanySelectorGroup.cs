/// <summary>
/// Builds one CompanySelector per company in the current game and lays them out in a row. It
/// registers them with a toggle group. A button's position in the group matches its company's index
/// in companyDatas, and that index is what HandleOnChange relies on.
/// </summary>
public class CompanySelectorGroup : BigPharmaBase {
    
    private const float DEPTH = -0.01F;
    
    private const float SPACER = 0.01F;
    
    private System.Collections.Generic.List<CompanyData> companyDatas = new System.Collections.Generic.List<CompanyData>();
    
    private tk2dUIToggleButtonGroup _toggleGroup;
    public tk2dUIToggleButtonGroup toggleGroup {
        get {
            if (_toggleGroup == null) {
                _toggleGroup = GetComponent<tk2dUIToggleButtonGroup>();
            }
            return this._toggleGroup;
        }
    }
    
    public void Init() {
        CompanySelector cs;
        float xPos = 0F;
        float yPos = 0F;
        System.Collections.Generic.List<tk2dUIToggleButton> buttons = new System.Collections.Generic.List<tk2dUIToggleButton>();
        // Button order follows this list, so the toggle index maps directly to the company index.
        companyDatas = backbone.currentGame.companyDatas;
        foreach (CompanyData c in companyDatas) {
            cs = backbone.CreateCompanySelector();
            cs.SetCompanyData(c);
            cs.transform.parent = this.transform;
            cs.transform.localPosition = new UnityEngine.Vector3(xPos, yPos, DEPTH);
            xPos += cs.line.dimensions.x / 100F + SPACER;
            buttons.Add(cs.toggleButton);
        }
        toggleGroup.AddNewToggleButtons(buttons.ToArray());
        toggleGroup.OnChange += HandleOnChange;
        // Set after subscribing, so the handler fires for the first company as well.
        toggleGroup.SelectedIndex = 0;
    }
    
    private void HandleOnChange(tk2dUIToggleButtonGroup obj) {
        CompanyData selectedCompany = companyDatas[toggleGroup.SelectedIndex];
        backbone.gameGUI.companyGUI.productMap.SetProductList(selectedCompany);
        backbone.gameGUI.companyGUI.companyInfo.SetCompany(selectedCompany);
        backbone.gameGUI.companyGUI.cashflowInfo.SetCompany(selectedCompany);
    }
}
