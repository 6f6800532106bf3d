/*
 * A scrollable drop-down menu. Clicking the "Selected" header opens or closes a scroller of items
 * that the backbone creates. AddItem stacks each new item below the last one, using a running y
 * offset, and registers its toggle button with the group. SetVisibleItems should be called after
 * the items are added, because it sizes the visible window, background, collider, masks and scroll
 * bar from the first item and the item count. Choosing an item copies its text to the header, runs
 * its callback and closes the list. While the list is open, LateUpdate closes it on any mouse
 * release unless dontDismissForOneFrame spares that release.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DropDownList : BigPharmaBase
{
    /// <summary>
    /// Z position given to the scroller in SetVisibleItems when every item fits and the masks are
    /// stripped.
    /// </summary>
    private const float NO_SCROLLING_DEPTH = -0.2f;

    /// <summary>
    /// Each accessor below looks up its child or component on first use and caches it. Each one
    /// requires the named child and component to exist, because the lookup result is used without a
    /// null check.
    /// </summary>
    private tk2dUIScrollableArea _scroller;
    public tk2dUIScrollableArea scroller
    {
        get{ 
            if(_scroller==null)
            {
                _scroller = transform.Find("Scroller").GetComponent<tk2dUIScrollableArea>();
            }
            return _scroller;
        }
    }

    private tk2dSlicedSprite _background;
    public tk2dSlicedSprite background
    {
        get{ 
            if(_background==null)
            {
                // The sliced sprite on the scroller itself; SetVisibleItems resizes it to the
                // visible rows.
                _background = scroller.GetComponent<tk2dSlicedSprite>();
            }
            return _background;
        }
    }

    private tk2dUIItem _selectedUIItem;
    public tk2dUIItem selectedUIItem
    {
        get{ 
            if(_selectedUIItem==null)
            {
                _selectedUIItem = transform.Find("Selected").GetComponent<tk2dUIItem>();
            }
            return _selectedUIItem;
        }
    }

    private tk2dTextMesh _selectedText;
    public tk2dTextMesh selectedText
    {
        get{ 
            if(_selectedText==null)
            {
                _selectedText = transform.Find("Selected/Text").GetComponent<tk2dTextMesh>();
            }
            return _selectedText;
        }
    }

    private tk2dUIToggleButtonGroup _toggleGroup;
    public tk2dUIToggleButtonGroup toggleGroup
    {
        get{ 
            if(_toggleGroup==null)
            {
                _toggleGroup = GetComponent<tk2dUIToggleButtonGroup>();
            }
            return _toggleGroup;
        }
    }

    private BoxCollider _scrollerCollider;
    public BoxCollider scrollerCollider
    {
        get{ 
            if(_scrollerCollider==null)
            {
                // Box collider of the scroller's background UI item, which SetVisibleItems resizes
                // to the visible area.
                _scrollerCollider = scroller.backgroundUIItem.GetComponent<BoxCollider>();
            }
            return _scrollerCollider;
        }
    }

    private BPScrollBar _scrollBar;
    public BPScrollBar scrollBar
    {
        get{ 
            if(_scrollBar==null)
            {
                _scrollBar = transform.Find("ScrollBar").GetComponent<BPScrollBar>();
            }
            return _scrollBar;
        }
    }

    private Transform _topMask;
    public Transform topMask
    {
        get{ 
            if(_topMask==null)
            {
                _topMask = scroller.transform.Find("TopMask");
            }
            return _topMask;
        }
    }

    private Transform _bottomMask;
    public Transform bottomMask
    {
        get{ 
            if(_bottomMask==null)
            {
                _bottomMask = scroller.transform.Find("BottomMask");
            }
            return _bottomMask;
        }
    }

    public List<DropDownItem> items = new List<DropDownItem>();
    /// <summary>
    /// Holds one entry per item, possibly a null Action, so ItemClicked can look up any item it is
    /// given.
    /// </summary>
    private Dictionary<DropDownItem, Action> callbacks = new Dictionary<DropDownItem, Action>();

    public int count
    {
        get
        {
            return items.Count;
        }
    }

    private float scale = 1f;

    /// <summary>
    /// Native size times the backbone scale. The horizontal scale is used when scaleByWidth is set,
    /// otherwise the vertical one; for example, a heightScale of 2 gives a height of 0.98.
    /// </summary>
    public float height
    {
        get
        {
            if(scaleByWidth)
            {
                return NATIVE_HEIGHT*backbone.widthScale;
            }
            return NATIVE_HEIGHT*backbone.heightScale;
        }
    }
    public float width
    {
        get
        {
            if(scaleByWidth)
            {
                return NATIVE_WIDTH*backbone.widthScale;
            }
            return NATIVE_WIDTH*backbone.heightScale;
        }
    }

	private float NATIVE_WIDTH = 3f;
    private float NATIVE_HEIGHT = 0.49f;

    /// <summary>
    /// Also decides which item prefab AddItem asks the backbone for.
    /// </summary>
    public bool scaleByWidth;

    private void Start()
    {
        selectedUIItem.OnClick += () =>
        {
            if(!open)
            {
                Open();
            }
            else
            {
                Dismiss();
            }
        };

        selectedUIItem.OnHoverOver += () =>
        {
            backbone.soundBox.PlaySound("dropdown_hover");
        };

        selectedUIItem.OnDown += () =>
        {
            backbone.soundBox.PlaySound("dropdown_down");
        };

        

        // Pressing the scroll bar spares the next mouse release, so ending a drag on the bar
        // leaves the list open.
        scrollBar.scrollerUI.OnDown += () =>
        {
            dontDismissForOneFrame = true;
        };
    }

    private void LateUpdate()
    {
        // A left or right button release closes an open list. The flag is cleared on every
        // release, so it spares exactly one release.
        if(Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
        {
            if(open && !dontDismissForOneFrame)
            {
                Dismiss();
            }
            dontDismissForOneFrame = false;
        }
    }

    public void AddItem(string text)
    {
        AddItem(text, null);
    }

    public void AddItem(string text, Action callback)
    {
        DropDownItem item;
        if(scaleByWidth)
        {
            item = backbone.CreateWidthDropDownItem();
        }
        else
        {
            item = backbone.CreateDropDownItem();
        }
        
        item.text.text = text;
        // The indexer stores null callbacks too, so ItemClicked's lookup finds every added item.
        this.callbacks[item] = callback;
        item.transform.parent = scroller.contentContainer.transform;
        // y starts at 0 and falls with each item, so items stack downward in the content
        // container.
        item.transform.localPosition = new Vector3(0f, y, 0f);
        item.name = text;

        item.uiItem.OnClickWithId += (n) =>
        {
            // Only click id 0 selects the item; any other id just closes the list.
            if(n==0)
            {
                ItemClicked(item);
                Dismiss();
            }
            else
            {
                Dismiss();
            }
        };

        items.Add(item);
        // Sprite dimensions are in pixels, and dividing by 100 gives world units, plus a 0.01 gap.
        // For example, three 49-pixel items leave y at -1.5, so ContentLength becomes 1.5.
        y -= item.background.dimensions.y/100f + 0.01f;

        scroller.ContentLength = -y;
        // The whole button array is rebuilt with the new button appended, so group index i matches
        // items[i] and SelectedIndex lines up with item order.
        var list = new List<tk2dUIToggleButton>(toggleGroup.ToggleBtns);
        list.Add(item.toggleButton);

        toggleGroup.AddNewToggleButtons(list.ToArray());
    }

    private float y;
    private int nVisibleItems;

    public void SetVisibleItems(int n)
    {
        if(items.Count==0)
        {
            Debug.LogWarning("Warning, SetVisibleItems() called on DropDownList before items added to list.");
            return;
        }

        // Asking for more rows than exist is clamped; for example, 5 with 2 items gives 2.
        this.nVisibleItems = Mathf.Min(n, items.Count);

        // The area is in pixels: the first item's height plus 1 per row. For example, 49-pixel
        // items and 5 rows give 250, a visible length of 2.5 units.
        float area = (items[0].background.dimensions.y+1f)*nVisibleItems;
        background.dimensions = new Vector2(background.dimensions.x, area);
        scroller.VisibleAreaLength = area/100f;

        var s = scrollerCollider.size;
        var c = scrollerCollider.center;
        scrollerCollider.size = new Vector3(s.x, area/100f, s.z);
        // Centering at half the height below the origin makes the collider run from the top edge
        // down to -2.5, matching the bottom mask moved next.
        scrollerCollider.center = new Vector3(c.x, -area/200f, c.z);
        bottomMask.localPosition = new Vector3(bottomMask.localPosition.x, -area/100f, bottomMask.localPosition.z);
        scrollBar.background.dimensions = new Vector2(scrollBar.background.dimensions.x, background.dimensions.y);

        // The wheel step grows with the number of rows; for example, 5 rows give 0.04.
        scroller.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 0.008f*nVisibleItems;

        // When every item fits, both masks lose their colliders, mask components and meshes.
        // Nothing then clips or blocks the list, and the scroller moves to NO_SCROLLING_DEPTH.
        if(nVisibleItems>=items.Count)
        {
            Destroy(topMask.GetComponent<BoxCollider>());
            Destroy(bottomMask.GetComponent<BoxCollider>());
            Destroy(topMask.GetComponent<tk2dUIMask>());
            Destroy(bottomMask.GetComponent<tk2dUIMask>());
            Destroy(topMask.GetComponent<MeshFilter>());
            Destroy(bottomMask.GetComponent<MeshFilter>());
            Destroy(topMask.GetComponent<MeshRenderer>());
            Destroy(bottomMask.GetComponent<MeshRenderer>());

            scroller.transform.localPosition = new Vector3(scroller.transform.localPosition.x, scroller.transform.localPosition.y, NO_SCROLLING_DEPTH);
        }
    }

    /// <summary>
    /// The item must be a key in callbacks. The callback runs after the header text changes and
    /// before the sound and the close.
    /// </summary>
    private void ItemClicked(DropDownItem d, bool playSound = true)
    {
        selectedText.text = d.text.text;
        if(callbacks[d]!=null)
        {
            callbacks[d]();
        }
        if(playSound)
        {
            backbone.soundBox.PlaySound("dropdown_select");
        }
        Dismiss();
    }

    private bool open;
    private bool dontDismissForOneFrame;
    /// <summary>
    /// The flag keeps this frame's mouse release, seen in LateUpdate, from closing the list that
    /// was just opened.
    /// </summary>
    public void Open()
    {
        dontDismissForOneFrame = true;
        open = true;
        scroller.gameObject.SetActive(true);
        scrollBar.gameObject.SetActive(true);
        scrollBar.UpdatePosition();

        foreach(var i in items)
        {
            // Only items whose en flag is set get clickable colliders; the others stay disabled
            // from Dismiss.
            if(i.en)
            {
                i.boxCollider.enabled = true;
            }

            i.upDownHover.RevertToUpState();
        }

        // Each opening starts scrolled to the top.
        scroller.SetScrollPercentWithoutEvent(0f);

        backbone.soundBox.PlaySound("dropdown_open");
    }

    /// <summary>
    /// Turns off every item collider and hides the list; the selection and header text are left as
    /// they are.
    /// </summary>
    public void Dismiss()
    {
        open = false;

        foreach(var i in items)
        {
            i.boxCollider.enabled = false;
        }

        scroller.gameObject.SetActive(false);
        scrollBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Removes the items and resets the offset so the next AddItem starts at the top, and hands the
    /// toggle group an empty array.
    /// </summary>
    public void Clear()
    {
        foreach(var i in items)
        {
            GameObject.Destroy(i.gameObject);
        }
        items.Clear();
        callbacks.Clear();
        y = 0;
        toggleGroup.AddNewToggleButtons(new tk2dUIToggleButton[0]);
    }

    public void SetItemEnabled(int index, bool enabled)
    {
        // The index is clamped into range; for example, 7 with 3 items becomes 2.
        index = Mathf.Min(items.Count-1, Mathf.Max(0, index));
        items[index].SetEnabled(enabled);
    }

    public void ManuallySelectIndex(int valueIndex)
    {
        // Out-of-range indexes are ignored. A valid one selects silently but still runs its
        // callback.
        if(valueIndex>=0 && valueIndex<this.items.Count)
        {
            ItemClicked(this.items[valueIndex], false);
        }
    }

    public void SetUIParent(tk2dUIItem parent)
    {
        // Only the header and the items present now are reparented, so call this after AddItem.
        selectedUIItem.ManuallySetParent(parent);
        foreach(var i in items)
        {
            i.uiItem.ManuallySetParent(parent);
        }
    }
}
