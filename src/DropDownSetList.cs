/*
 * Manages a vertical stack of DropDownSet rows, all built from the same column definitions given
 * to Init. The plus button adds rows until max is reached, and each row's minus button removes it
 * again. A y cursor walks downward from Y_START, and height reports its distance from zero. Each
 * dropdown change is passed to valueChanged as the row index, the column and the chosen id. Events
 * tell listeners when rows come and go.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropDownSetList : BigPharmaBase, ICustomGameForm
{
    public List<DropDownSet> dropDownSets = new List<DropDownSet>();
    /// <summary>
    /// Fired after adding a row, removing one, and RemoveAllSets, but not by RevertToDefaultValue.
    /// </summary>
    public System.Action OnSetAddedOrRemoved;
    public System.Action OnSetAdded;
    /// <summary>
    /// Receives the removed row's former index and fires before OnSetAddedOrRemoved.
    /// </summary>
    public System.Action<int> OnSetRemoved;

    private tk2dTextMesh _label;
    public tk2dTextMesh label
    {
        get
        {
            if (_label == null)
            {
                _label = transform.Find("Label").GetComponent<tk2dTextMesh>();
            }
            return _label;
        }
    }

    private tk2dUIItem _plusButton;
    public tk2dUIItem plusButton
    {
        get
        {
            if (_plusButton == null)
            {
                _plusButton = transform.Find("PlusButton").GetComponent<tk2dUIItem>();
            }
            return _plusButton;
        }
    }

    private tk2dUIItem parent;
    /// <summary>
    /// One entry per column. Every new row gets one dropdown per entry.
    /// </summary>
    private DropDownSetValues[] values;

    private const float DEPTH = 0f;
    private const float Y_START = -0.3f;
    private const float PRE_SPACER = 0.3f;

    private System.Action<int, int, string> valueChanged;
    
    /// <summary>
    /// Passed to every dropdown; zero or less shows all items.
    /// </summary>
    public int nVisibleItems;

    private int max;

    /// <summary>
    /// Local y for the next row. With heightScale 1 it starts at -0.3. After a row of height 0.45
    /// it is -0.75, making height 0.75.
    /// </summary>
    private float y;

    public void Init(tk2dUIItem parent, string label, int max, DropDownSetValues[] values, System.Action<int, int, string> valueChanged)
    {
        this.valueChanged = valueChanged;
        this.label.text = label;
        this.max = max;
        this.parent = parent;
        plusButton.ManuallySetParent(parent);
        this.values = values;
        // Resets the cursor but keeps any existing rows.
        y = Y_START * backbone.heightScale;
    }

    void Start()
    {
        plusButton.OnClick += AddDropDownSet;
    }
    
    public void AddDropDownSet()
    {
        // Once the row limit is reached, further clicks are ignored without any event.
        if (dropDownSets.Count >= max)
        {
            return;
        }
        
        DropDownSet dropDownSet = backbone.CreateDropDownSet();
        
        // The row joins dropDownSets before its dropdowns are built. Each AddDropdown fires the
        // callback at once, and IndexOf must already find the row.
        dropDownSets.Add(dropDownSet);
        dropDownSet.transform.parent = transform;
        dropDownSet.transform.localPosition = new Vector3(0, y, 0);
        dropDownSet.Init(this, parent);
        
        for (int i = 0; i < values.Length; i++)
        {
            int localColumn = i;
            dropDownSet.AddDropdown(
                parent,
                values[i].startingIndex,
                values[i].ids,
                values[i].texts,
                nVisibleItems,
                (string id) =>
                { 
                    // The row's index is looked up on each change, so removing an earlier row
                    // renumbers it.
                    valueChanged(dropDownSets.IndexOf(dropDownSet), localColumn, id);
                }
            );
        }
        
        // Read after the dropdowns exist, since a row's height depends on its first list.
        y -= dropDownSet.height;
        
        if (OnSetAddedOrRemoved != null)
        {
            OnSetAddedOrRemoved();
        }

        if (OnSetAdded != null)
        {
            OnSetAdded();
        }
    }

    public void AddListToExistingSet(int setIndex, DropDownSetValues newList)
    {
        DropDownSet dropDownSet = dropDownSets[setIndex];
        // The new list becomes the next column after the existing ones. Row heights and y stay as
        // they were.
        int localColumn = dropDownSet.dropDownLists.Count;
        dropDownSet.AddDropdown(
            parent,
            newList.startingIndex,
            newList.ids,
            newList.texts,
            nVisibleItems,
            (string id) =>
            { 
                valueChanged(dropDownSets.IndexOf(dropDownSet), localColumn, id);
            }
        );
    }

    public void RemoveListsFromExistingSet(int setIndex, int startingColumnIndex)
    {
        DropDownSet dropDownSet = dropDownSets[setIndex];
        // Drops that column and every later one in this row. Other rows and positions are
        // untouched.
        dropDownSet.RemoveListsFromIndex(startingColumnIndex);
    }

    public void Remove(DropDownSet dropDownSet)
    {
        // The index is taken before removal. Rows below then move up one place, and their
        // callbacks report the new index through IndexOf.
        int index = dropDownSets.IndexOf(dropDownSet);
        dropDownSets.Remove(dropDownSet);
        Destroy(dropDownSet.gameObject);
        UpdatePositions();
        if (OnSetRemoved != null)
        {
            OnSetRemoved(index);
        }
        if (OnSetAddedOrRemoved != null)
        {
            OnSetAddedOrRemoved();
        }
    }
    
    void UpdatePositions()
    {
        // Rebuilds the cursor from the top so the rows close up without gaps.
        y = Y_START * backbone.heightScale;
        foreach (DropDownSet set in dropDownSets)
        {
            set.transform.localPosition = new Vector3(0, y, 0);
            y -= set.height;
        }
    }

    public void SetValueIndex(int item, int column, int valueIndex)
    {
        dropDownSets[item].dropDownLists[column].ManuallySelectIndex(valueIndex);
    }

    /// <summary>
    /// Every row must have this column, or the list indexer throws.
    /// </summary>
    public void SetDropDownItemsEnabledAtColumn(int column, bool enabled)
    {
        DropDownList list;
        foreach (DropDownSet set in dropDownSets)
        {
            list = set.dropDownLists[column];
            for (int i = 0; i < list.items.Count; i++)
            {
                list.SetItemEnabled(i, enabled);
            }
        }
    }

    public void SetDropDownItemsEnabledAtColumnAtIndex(int column, int index, bool enabled)
    {
        foreach (DropDownSet set in dropDownSets)
        {
            set.dropDownLists[column].SetItemEnabled(index, enabled);
        }
    }

    /// <summary>
    /// Clears the rows like RemoveAllSets but raises no event and does not call UpdatePositions.
    /// </summary>
    public void RevertToDefaultValue()
    {
        foreach (DropDownSet set in dropDownSets)
        {
            Destroy(set.gameObject);
        }
        dropDownSets.Clear();
        y = Y_START * backbone.heightScale;
    }

    public float preSpacer
    {
        get { return PRE_SPACER * backbone.heightScale; }
    }

    public float height
    {
        get
        { 
            // With no rows this is -Y_START * heightScale, for example 0.3.
            return -y;
        }
    }
    
    public void RemoveAllSets()
    {
        foreach (DropDownSet set in dropDownSets)
        {
            Destroy(set.gameObject);
        }
        dropDownSets.Clear();
        UpdatePositions();
        if (OnSetAddedOrRemoved != null)
        {
            OnSetAddedOrRemoved();
        }
    }

    Transform ICustomGameForm.transform
    {
        get { return transform; }
    }
}
