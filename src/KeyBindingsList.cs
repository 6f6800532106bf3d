/*
 * Creates one RebindableButton for each Control.Key value, stacked downward, and captures a new
 * key after a button calls SetCurrentKey. Update polls each frame while a button is waiting.
 * Escape clears that binding. Any other non-modifier key is bound together with the held modifier.
 * A modifier released on its own is bound by itself. ApplyChanges and SetParent pass the call on
 * to every button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KeyBindingsList : BigPharmaBase
{
    private const float SPACER = 0.6f;

    public float endY
    {
        get
        {
            // Two spacer heights below the last button, in the parent's space; Init must have run
            // so buttons is non-empty.
            return transform.localPosition.y + buttons[buttons.Count-1].transform.localPosition.y - SPACER*backbone.heightScale*2f;
        }
    }

    private List<KeyCode> allKeyCodes;

    /// <summary>
    /// These keys are removed from allKeyCodes so that holding one acts as a modifier; they can
    /// only be bound alone, on release.
    /// </summary>
    KeyCode[] modifiers =
    {
        KeyCode.LeftShift,
        KeyCode.RightShift,
        KeyCode.LeftControl,
        KeyCode.RightControl,
        KeyCode.LeftCommand,
        KeyCode.RightCommand
    };

    private void Update()
    {
        if(currentKey!=null)
        {
            CheckForKeyPress();
        }
    }

    public void Init()
    {
        // The first call builds the key list and buttons; every call refreshes the buttons'
        // values.
        if(allKeyCodes==null)
        {
            allKeyCodes = new List<KeyCode>((KeyCode[])Enum.GetValues(typeof(KeyCode)));
            foreach(var m in modifiers)
            {
                allKeyCodes.RemoveAll(k => k == m);
            }
            buttons = new List<RebindableButton>();

            RebindableButton b;
            float y = 0f;
            foreach(Control.Key key in Enum.GetValues(typeof(Control.Key)))
            {
                b = backbone.CreateRebindableButton();
                b.transform.parent = transform;
                b.transform.localPosition = new Vector3(0, y, 0);
                b.Setup(key, this);
                buttons.Add(b);

                // For example, a heightScale of 1 places the buttons at 0, -0.6, -1.2 and so on.
                y -= SPACER*backbone.heightScale;
            }
        }

        foreach(var b in buttons)
        {
            b.UpdateValues();
        }
    }

    private RebindableButton currentKey;

    private bool secondary;

    public void SetCurrentKey(RebindableButton rebindableButton, bool secondary)
    {
        this.secondary = secondary;
        currentKey = rebindableButton;
    }

    private List<RebindableButton> buttons;

    private void CheckForKeyPress()
    {
        string modifierString = null;

        // Checked before other keys, so Escape clears the binding instead of being bound itself.
        if(Input.GetKey(KeyCode.Escape))
        {
            currentKey.SetKey(null, secondary);
            currentKey.SetNotListening();
            currentKey = null;
            return;
        }

        // Only one modifier is recorded, with shift first, then control, then command.
        if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            modifierString = "shift";
        }
        else if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
            modifierString = "control";
        }
        else if(Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand))
        {
            modifierString = "command";
        }

        // The first held key in enum order wins, and listening stops.
        foreach(var k in allKeyCodes)
        {
            if(Input.GetKey(k))
            {
                currentKey.SetKey(new KeyCombination(k, modifierString), secondary);
                currentKey.SetNotListening();
                currentKey = null;
                return;
            }
        }

        // A modifier is bound alone only on its release, and only if no other key was pressed
        // first, since that would have returned above.
        foreach(var m in modifiers)
        {
            if(Input.GetKeyUp(m))
            {
                currentKey.SetKey(new KeyCombination(m, null), secondary);
                currentKey.SetNotListening();
                currentKey = null;
                return;
            }
        }
    }

    public void ApplyChanges()
    {
        foreach(var b in buttons)
        {
            b.ApplyChanges();
        }
    }

    public void SetParent(tk2dUIItem parent)
    {
        foreach(var b in buttons)
        {
            b.SetParent(parent);
        }
    }

    public bool IsCurrentlyBinding()
    {
        return currentKey!=null;
    }
}
