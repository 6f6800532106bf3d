/// <summary>
/// One button in the company selector row. SetCompanyData labels it with the company's name and
/// face and colours it with the company's colour. The selected, hover and down overlays use that
/// same colour at alpha 0.25, 0.5 and 0.75, so each interaction state looks stronger than the last.
/// The toggle button sits on this object itself, and CompanySelectorGroup collects it into a toggle
/// group.
/// </summary>
public class CompanySelector : BigPharmaBase {
    
    private tk2dSlicedSprite _line;
    public tk2dSlicedSprite line {
        get {
            if (_line == null) {
                _line = transform.Find("Line").GetComponent<tk2dSlicedSprite>();
            }
            return this._line;
        }
    }
    
    private tk2dSprite _advisorSprite;
    public tk2dSprite advisorSprite {
        get {
            if (_advisorSprite == null) {
                _advisorSprite = transform.Find("Advisor").GetComponent<tk2dSprite>();
            }
            return this._advisorSprite;
        }
    }
    
    private tk2dTextMesh _text;
    public tk2dTextMesh text {
        get {
            if (_text == null) {
                _text = transform.Find("Text").GetComponent<tk2dTextMesh>();
            }
            return this._text;
        }
    }
    
    private tk2dSlicedSprite _hover;
    public tk2dSlicedSprite hover {
        get {
            if (_hover == null) {
                _hover = transform.Find("Hover").GetComponent<tk2dSlicedSprite>();
            }
            return this._hover;
        }
    }
    
    private tk2dSlicedSprite _down;
    public tk2dSlicedSprite down {
        get {
            if (_down == null) {
                _down = transform.Find("Down").GetComponent<tk2dSlicedSprite>();
            }
            return this._down;
        }
    }
    
    private tk2dSlicedSprite _selected;
    public tk2dSlicedSprite selected {
        get {
            if (_selected == null) {
                _selected = transform.Find("Selected").GetComponent<tk2dSlicedSprite>();
            }
            return this._selected;
        }
    }
    
    private tk2dUIToggleButton _toggleButton;
    public tk2dUIToggleButton toggleButton {
        get {
            if (_toggleButton == null) {
                // Read from this object rather than a child, unlike the other lookups.
                _toggleButton = GetComponent<tk2dUIToggleButton>();
            }
            return this._toggleButton;
        }
    }
    
    private CompanyData companyData;
    public void SetCompanyData(CompanyData c) {
        companyData = c;
        text.text = companyData.GetDisplayName();
        advisorSprite.SetSprite(companyData.face);
        UnityEngine.Color defaultColor = companyData.GetColor();
        // Only alpha changes across the three overlay colours. For example, a base colour of (0.2,
        // 0.5, 0.8) gives overlays of (0.2, 0.5, 0.8, 0.25), (0.2, 0.5, 0.8, 0.5) and (0.2, 0.5,
        // 0.8, 0.75).
        UnityEngine.Color selectedColor = new UnityEngine.Color(defaultColor.r, defaultColor.g, defaultColor.b, 0.25F);
        UnityEngine.Color hoverColor = new UnityEngine.Color(defaultColor.r, defaultColor.g, defaultColor.b, 0.5F);
        UnityEngine.Color downColor = new UnityEngine.Color(defaultColor.r, defaultColor.g, defaultColor.b, 0.75F);
        text.realColor = defaultColor;
        line.realColor = defaultColor;
        selected.realColor = selectedColor;
        hover.realColor = hoverColor;
        down.realColor = downColor;
    }
}
