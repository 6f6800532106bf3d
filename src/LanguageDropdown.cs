/*
 * An options drop-down for the game language. It lists the codes in stringSafe's languageList,
 * each labelled by that language's own "thislanguage" string, and drops codes without one. The
 * chosen code stays pending until ApplyChanges saves it and resets the menu. While in game only
 * the disabled text is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LanguageDropdown : BigPharmaBase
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

    private string newValue;

    public OptionsDialog optionsDialog;

    private string id = "language";
    private int nVisibleItems = 5;

    private tk2dTextMesh _disabledText;
    public tk2dTextMesh disabledText
    {
        get{ 
            if(_disabledText==null)
            {
                // Requires a DisabledText child, which Init uses without a null check.
                _disabledText = transform.Find("DisabledText").GetComponent<tk2dTextMesh>();
            }
            return _disabledText;
        }
    }

    private void Awake()
    {
        if(optionsDialog!=null)
        {
            optionsDialog.OnUpdateComponents += Init;
            optionsDialog.applyChanges.OnClick += ApplyChanges;
        }
    }

    public void Init(bool inGame)
    {
        if(inGame)
        {
            disabledText.gameObject.SetActive(true);
            return;
        }

        disabledText.gameObject.SetActive(false);

        var languageCodes = backbone.store.stringSafe.languageList;

        List<string> languageTexts = new List<string>();

        // values is kept parallel to languageTexts by removing codes that have no label. index
        // counts only the kept entries, so RemoveAt hits the right slot. For example, codes en,
        // xx, fr with xx unlabelled leave en and fr.
        var values = new List<string>(languageCodes);

        string thisTranslation;
        int index = 0;
        foreach(var languageCode in languageCodes)
        {
            thisTranslation = backbone.store.stringSafe.GetStringFromCode(languageCode, "thislanguage");
            if(thisTranslation!=null)
            {
                languageTexts.Add(thisTranslation);
                index++;
            }
            else
            {
                values.RemoveAt(index);
            }
        }

        // Items are built on the first Init only; later calls only reselect.
        if(dropDownList.count==0)
        {
            for(int i=0; i < values.Count; i++)
            {
                int localIndex = i;
                dropDownList.AddItem(languageTexts[i], ()=>{this.newValue = values[localIndex];});
            }
        }

        string currentValue = backbone.store.globalSave.GetLanguageCode();

        int currentIndex = values.IndexOf(currentValue);
        // A saved code that is not listed selects the first language.
        if(currentIndex==-1)
        {
            currentIndex=0;
        }
        dropDownList.selectedText.text = languageTexts[currentIndex];
        dropDownList.toggleGroup.SelectedIndex = currentIndex;

        // SetVisibleItems clamps the fixed 5 to the number of languages, so fewer than five
        // languages all show at once.
        if(nVisibleItems>0)
        {
            dropDownList.SetVisibleItems(nVisibleItems);
        }
        else
        {
            dropDownList.SetVisibleItems(values.Count);
        }

        dropDownList.Dismiss();

        newValue = null;
    }

    public void ApplyChanges()
    {
        // The save and the backbone's menu reset happen only after a language was picked.
        if(newValue!=null)
        {
            backbone.store.globalSave.SetLanguageCode(newValue);
            backbone.ResetMenuAfterOptionChange();
        }
    }
}
