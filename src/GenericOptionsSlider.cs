/*
 * Connects a Slider to a numeric generic setting. The saved value divided by multiplier becomes
 * the slider position p, and on apply p times multiplier is saved. For example, with multiplier 2,
 * a saved 1.0 shows as 0.5, and 0.5 is saved back as 1.0.
 */
using UnityEngine;

public class GenericOptionsSlider : BigPharmaBase
{
    private Slider _slider;
    public Slider slider
    {
        get
        {
            if(_slider==null)
            {
                _slider = GetComponent<Slider>();
            }
            return _slider;
        }
    }

    public string id;
    public OptionsDialog optionsDialog;
    public bool denyZeroValue;

    public float multiplier;

    void Awake()
    {
        if(optionsDialog!=null)
        {
            optionsDialog.OnUpdateComponents+=Init;
            optionsDialog.applyChanges.OnClick += ApplyChanges;
        }
    }

    private void Init(bool inGame)
    {
        // Runs on each dialog update, so slider moves that were not applied are replaced by the
        // saved value.
        double val = backbone.store.globalSave.GetGenericSetting<double>(id);
        slider.p = (float)val/multiplier;
        slider.UpdateProgressDisplay();
    }

    public void ApplyChanges()
    {
        double val = slider.p*multiplier;
        // With denyZeroValue, zero or negative results are saved as 0.01 instead.
        if(denyZeroValue && val<=0)
        {
            val = 0.01;
        }
        backbone.store.globalSave.SetGenericSetting(id, val);
    }
}
