/*
 * Builds one horizontal row of dropdown lists for a DropDownSetList. Each AddDropdown call creates
 * a list through backbone and places it at a running x offset. It wires each item to report its id
 * through a callback, then selects the starting item and fires that callback once. The minus
 * button asks the owning DropDownSetList to remove the row, so Init must run before the button can
 * be clicked. RemoveListsFromIndex trims columns and pulls x back by the same amounts.
 */
using UnityEngine;
using System.Collections.Generic;

public struct DropDownSetValues
{
    public int startingIndex;
    public string[] texts;
    public string[] ids;
    
    public DropDownSetValues(int startingIndex, string[] ids, string[] texts)
    {
        this.startingIndex = startingIndex;
        this.texts = texts;
        this.ids = ids;
    }
}

public class DropDownSet : BigPharmaBase, ICustomGameForm 
{
    /// <summary>
    /// Order is column order; DropDownSetList indexes into this list by column number.
    /// </summary>
    public List<DropDownList> dropDownLists = new List<DropDownList>();
    
    private const float DEPTH = -0.01f;
    private const float X_SPACER = 0.05f;
    private const float Y_SPACER = 0.05f;
    
    private tk2dUIItem _minusButton;
    public tk2dUIItem minusButton
    {
        get
        {
            if (_minusButton == null)
            {
                _minusButton = transform.Find("MinusButton").GetComponent<tk2dUIItem>();
            }
            return _minusButton;
        }
    }

    /// <summary>
    /// Local x at which the next list is placed. Each added list advances it by its width plus
    /// X_SPACER scaled by heightScale. With width 0.4 and heightScale 2, x moves 0.4 + 0.1 = 0.5.
    /// </summary>
    private float x;
    private DropDownSetList dropDownSetList;

    public void Init(DropDownSetList dropDownSetList, tk2dUIItem parent)
    {
        this.dropDownSetList = dropDownSetList;
        minusButton.ManuallySetParent(parent);
    }
    
	void Start () 
	{
	    minusButton.OnClick += Minus;
	}

    public void AddDropdown(tk2dUIItem parent, int startingIndex, string[] ids, string[] texts, int nVisibleItems, System.Action<string> valueChanged)
    {
        DropDownList dropDownList = backbone.CreateDropDownList();
        dropDownLists.Add(dropDownList);
        
        for (int i = 0; i < ids.Length; i++)
        {
            // A for-loop variable is shared by every closure, so without this copy every item
            // would read ids[ids.Length] when clicked.
            int localIndex = i;
            dropDownList.AddItem(texts[i], () => {valueChanged(ids[localIndex]);});
        }
        dropDownList.transform.parent = transform;
        dropDownList.transform.localPosition = new Vector3(x, 0, DEPTH);
        x += dropDownList.width + X_SPACER * backbone.heightScale;
        dropDownList.selectedText.text = texts[startingIndex];
        dropDownList.toggleGroup.SelectedIndex = startingIndex;
        // Reports the starting id at once, so the owner learns the initial value without a click.
        // startingIndex must be valid for both texts and ids.
        valueChanged(ids[startingIndex]);
        // Zero or a negative count means every item is visible.
        if (nVisibleItems > 0)
        {
            dropDownList.SetVisibleItems(nVisibleItems);
        }
        else
        {
            dropDownList.SetVisibleItems(texts.Length);
        }
        dropDownList.SetUIParent(parent);
        dropDownList.Dismiss();
    }

    void Minus()
    {
        dropDownSetList.Remove(this);
    }

    public void RemoveListsFromIndex(int startingColumnIndex)
    {
        DropDownList dropDownList;
        List<DropDownList> temp = new List<DropDownList>(dropDownLists);

        // Each pass removes the element at startingColumnIndex, because the list shrinks under it.
        // Example: with 4 lists and start 1, three passes remove the former columns 1, 2 and 3 in
        // turn, and x drops by each one's spacing.
        for (int i = startingColumnIndex; i < temp.Count; i++)
        {
            dropDownList = dropDownLists[startingColumnIndex];
            x -= (dropDownList.width + X_SPACER * backbone.heightScale);
            dropDownLists.Remove(dropDownList);
            Destroy(dropDownList.gameObject);
        }
    }

    public void RevertToDefaultValue()
    {
    }

    public float preSpacer
    {
        get { return 0; }
    }

    public float height
    {
        // Height is the first list's height plus the spacer, or just the spacer when the row is
        // empty.
        get { return (dropDownLists.Count > 0 ? dropDownLists[0].height + Y_SPACER * backbone.heightScale : Y_SPACER * backbone.heightScale); }
    }

    Transform ICustomGameForm.transform
    {
        get { return transform; }
    }
}
