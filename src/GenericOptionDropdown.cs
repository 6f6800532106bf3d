/*
 * A drop-down driven by data set on the component: parallel values and texts arrays, and an id
 * naming a generic setting in the global save. When the OptionsDialog raises OnUpdateComponents,
 * Init builds the items once, shows the saved value or the default, and sizes the list. Picking an
 * item stores its value as pending, and the dialog's apply button writes it through ApplyChanges.
 */
using UnityEngine;
using System;

public class GenericOptionDropdown : BigPharmaBase
{
    private DropDownList _dropDownList;
    public DropDownList dropDownList
    {
        get{ 
            if(_dropDownList==null)
            {
                _dropDownList = backbone.CreateDropDownList();
                _dropDownList.gameObject.SwapForPlaceholder(transform.Find("DropDownPlaceholder").gameObject);
            }
            return _dropDownList;
        }
    }

    private tk2dTextMesh _disabledText;
    public tk2dTextMesh disabledText
    {
        get{ 
            if(_disabledText==null)
            {
                // The DisabledText child is optional here, and the property stays null without it.
                // Init still uses it directly when disabledInGame is set and the game is running.
                var d = transform.Find("DisabledText");
                if(d!=null)
                {
                    _disabledText = d.GetComponent<tk2dTextMesh>();
                }
            }
            return _disabledText;
        }
    }

    private string newValue;

    public string id;
    public string[] values;
    public string[] texts;
    public int defaultValueIndex;
    public int nVisibleItems;

    public OptionsDialog optionsDialog;

    public bool disabledInGame;

    private void Awake()
    {
        // Without an assigned dialog nothing is subscribed, so Init and ApplyChanges must be
        // called by other code.
        if(optionsDialog!=null)
        {
            optionsDialog.OnUpdateComponents += Init;
            optionsDialog.applyChanges.OnClick += ApplyChanges;
        }
    }

    public void Init(bool inGame)
    {
        // In that case only the disabled text is shown; the list and the pending value are left
        // untouched.
        if(disabledInGame && inGame)
        {
            disabledText.gameObject.SetActive(true);
            return;
        }

        if(disabledText!=null)
        {
            disabledText.gameObject.SetActive(false);
        }

        if(values.Length!=texts.Length)
        {
            Debug.LogError("Error: Options settings need same number of 'values' and 'texts'.");
            return;
        }
        // Items are built only on the first Init; later calls only reselect and resize.
        if(dropDownList.count==0)
        {
            for(int i=0; i < values.Length; i++)
            {
                // The closure captures a per-iteration copy, because the loop variable i would be
                // values.Length when the callback runs.
                int localIndex = i;
                dropDownList.AddItem(SS(texts[i]), ()=>{this.newValue = values[localIndex];});
            }
        }

        string currentValue = backbone.store.globalSave.GetGenericSetting<string>(id);
        // A null setting means nothing was saved yet, so the default entry is used.
        if(currentValue == null)
        {
            currentValue = values[defaultValueIndex];
        }

        int currentIndex = Array.IndexOf(values, currentValue);
        // A saved value that is not listed also falls back. For example, values a, b, c with
        // default 1 and a saved z give index 1.
        if(currentIndex==-1)
        {
            currentIndex = defaultValueIndex;
        }
        dropDownList.selectedText.text = SS(texts[currentIndex]);
        dropDownList.toggleGroup.SelectedIndex = currentIndex;

        // Zero or less shows every entry.
        if(nVisibleItems>0)
        {
            dropDownList.SetVisibleItems(nVisibleItems);
        }
        else
        {
            dropDownList.SetVisibleItems(values.Length);
        }

        dropDownList.Dismiss();

        newValue = null;
    }

    public void ApplyChanges()
    {
        if(newValue!=null)
        {
            backbone.store.globalSave.SetGenericSetting(id, newValue);
        }
    }
}
