/// <summary>
/// Header card for the selected company. SetCompany writes the display name, sets the face sprite
/// and tints four child elements. The name and divider line get the company's own colour. The crowd
/// sprite and the back panel get variants made with GetModifiedColor. Each child is found by name
/// on first access and cached. CompanySelectorGroup calls SetCompany on every selection change.
/// Each call overwrites every field it sets, so nothing from the previous company remains.
/// </summary>
public class CompanyInfo : BigPharmaBase {
    
    private tk2dSprite _sprite;
    public tk2dSprite sprite {
        get {
            if (_sprite== null) {
                _sprite = transform.Find("Face").GetComponent<tk2dSprite>();
            }
            return this._sprite;
        }
    }
    
    private tk2dSlicedSprite _line;
    public tk2dSlicedSprite line {
        get {
            if (_line == null) {
                _line = transform.Find("Line").GetComponent<tk2dSlicedSprite>();
            }
            return this._line;
        }
    }
    
    private tk2dSprite _peopleCrowd;
    public tk2dSprite peopleCrowd {
        get {
            if (_peopleCrowd == null) {
                _peopleCrowd = transform.Find("PeopleCrowd").GetComponent<tk2dSprite>();
            }
            return this._peopleCrowd;
        }
    }
    
    private tk2dTextMesh _approvalRating;
    public tk2dTextMesh approvalRating {
        get {
            if (_approvalRating == null) {
                _approvalRating = transform.Find("ApprovalRating").GetComponent<tk2dTextMesh>();
            }
            return this._approvalRating;
        }
    }
    
    private tk2dTextMesh _companyName;
    public tk2dTextMesh companyName {
        get {
            if (_companyName == null) {
                _companyName = transform.Find("CompanyName").GetComponent<tk2dTextMesh>();
            }
            return this._companyName;
        }
    }
    
    private tk2dSlicedSprite _companyBack;
    public tk2dSlicedSprite companyBack {
        get {
            if (_companyBack == null) {
                _companyBack = transform.Find("CompanyBack").GetComponent<tk2dSlicedSprite>();
            }
            return this._companyBack;
        }
    }
    
    private CompanyData companyData;
    public void SetCompany(CompanyData c) {
        companyData = c;
        companyName.text = companyData.GetDisplayName();
        // The company's face value is passed straight through as the sprite name.
        sprite.SetSprite(companyData.face);
        UnityEngine.Color defaultColor = companyData.GetColor();
        companyName.realColor = defaultColor;
        line.realColor = defaultColor;
        // Both derived tints start from the same base colour, so the whole card follows one
        // company hue.
        peopleCrowd.realColor = defaultColor.GetModifiedColor(-1F, 0.15F, 1F);
        companyBack.realColor = defaultColor.GetModifiedColor(-1F, 0.37F, 0.16F);
    }
}
