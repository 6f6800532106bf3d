/*
 * An options row that offers On and Off for edge scrolling in a drop-down and shows the current
 * backbone.control setting. The user's pick is stored in newValue. ApplyChanges passes it to the
 * control only when it is ON or OFF, so NOT_SET leaves the setting unchanged.
 */
using UnityEngine;

public class EdgeScrolling : BigPharmaBase
{
    public enum Value
    {
        ON,OFF,NOT_SET
    }

    private DropDownList _dropDownList;
    public DropDownList dropDownList
    {
        get
        {
            if(_dropDownList==null)
            {
                // The list is created on first access and put in place of the DropDownPlaceholder
                // child.
                _dropDownList = backbone.CreateDropDownList();
                _dropDownList.gameObject.SwapForPlaceholder(transform.Find("DropDownPlaceholder").gameObject);
            }
            return _dropDownList;
        }
    }

    [HideInInspector]
    public Value newValue;

    public void Init(tk2dUIItem parent)
    {
        // Adding On first and Off second makes indexes 0 and 1 match the SelectedIndex values
        // below.
        dropDownList.AddItem(SS("&on>"), ()=>{newValue = Value.ON;});
        dropDownList.AddItem(SS("&off>"), ()=>{newValue = Value.OFF;});
        if(backbone.control.edgeScrolling)
        {
            // The header and toggle are set directly, without ItemClicked, so no callback fires
            // and newValue is not changed here.
            dropDownList.selectedText.text = SS("&on>");
            dropDownList.toggleGroup.SelectedIndex = 0;
        }
        else
        {
            dropDownList.selectedText.text = SS("&off>");
            dropDownList.toggleGroup.SelectedIndex = 1;
        }

        dropDownList.SetVisibleItems(2);
        dropDownList.SetUIParent(parent);
        dropDownList.Dismiss();

        // Cleared last, so opening the dialog starts with no pending change.
        newValue = Value.NOT_SET;
    }

    public void ApplyChanges()
    {
        if(newValue==Value.ON)
        {
            backbone.control.SetEdgeScrolling(true);
        }
        else if(newValue==Value.OFF)
        {
            backbone.control.SetEdgeScrolling(false);
        }
    }
}
