/*
 * One row of the key bindings list for a single Control.Key, with clickable slots for a primary
 * and a secondary key combination. Setup must run first, because it stores the key and the owning
 * KeyBindingsList that ListenForInput reports to. Clicking a slot lights its listening marker and
 * hands this row to the list. The list in turn passes the captured combination, or null, to
 * SetKey. SetKey updates the slot text and records a pending value, which ApplyChanges saves
 * through backbone.control.
 */
using UnityEngine;
using System;

public class RebindableButton : BigPharmaBase {
    const string SECTION = "OTHER";
    const string SETTING = "SHOW_BUTTON_KEY_BINDINGS";
    /// <summary>
    /// Null until first read. The setting is then loaded from the store once, defaulting to false,
    /// and cached statically for all rows, so later changes to the stored setting are not seen
    /// here.
    /// </summary>
    static bool? _SHOW_BUTTON_KEY_BINDINGS;
    public static bool SHOW_BUTTON_KEY_BINDINGS {
        get {
            if(_SHOW_BUTTON_KEY_BINDINGS == null) _SHOW_BUTTON_KEY_BINDINGS = backbone.store.GetBoolSetting(SECTION, SETTING, false);
            return _SHOW_BUTTON_KEY_BINDINGS.Value;
        }
    }

	tk2dTextMesh _label;
	public tk2dTextMesh label {
		get {
			if(_label == null) _label = transform.Find("Label").GetComponent<tk2dTextMesh>();
			return _label;
		}
	}
	tk2dUIItem _key1;
	public tk2dUIItem key1 {
		get {
			if(_key1 == null) _key1 = transform.Find("Key1").GetComponent<tk2dUIItem>();
			return _key1;
		}
	}
	tk2dTextMesh _key1Text;
    public tk2dTextMesh key1Text {
		get {
			if(_key1Text == null) _key1Text = key1.transform.Find("Text").GetComponent<tk2dTextMesh>();
			return _key1Text;
		}
	}
    tk2dSlicedSprite _key1Listening;
    public tk2dSlicedSprite key1Listening {
        get {
            if(_key1Listening == null) _key1Listening = key1.transform.Find("Listening").GetComponent<tk2dSlicedSprite>();
            return _key1Listening;
        }
    }
	tk2dUIItem _key2;
	public tk2dUIItem key2 {
		get {
			if(_key2 == null) _key2 = transform.Find("Key2").GetComponent<tk2dUIItem>();
			return _key2;
		}
	}
	tk2dTextMesh _key2Text;
	public tk2dTextMesh key2Text {
		get {
			if(_key2Text == null) _key2Text = key2.transform.Find("Text").GetComponent<tk2dTextMesh>();
			return _key2Text;
		}
	}
    tk2dSlicedSprite _key2Listening;
    public tk2dSlicedSprite key2Listening {
        get {
            if(_key2Listening == null) _key2Listening = key2.transform.Find("Listening").GetComponent<tk2dSlicedSprite>();
            return _key2Listening;
        }
    }

    /// <summary>
    /// Each slot has three pending states. A non-null combination means save it. Null with the flag
    /// true means clear the binding. Null with the flag false means leave the binding unchanged.
    /// </summary>
    KeyCombination newPrimary;
    bool primaryIsNull;
    KeyCombination newSecondary;
    bool secondaryIsNull;

    Control.Key key;

    KeyBindingsList keyBindingsList;

    void Start() {
        key1.OnClick += delegate() {
            // Key1 is the primary slot, so it passes secondary as false. Key2 passes true.
            ListenForInput(false);
        };
        key2.OnClick += delegate() {
            ListenForInput(true);
        };
    }

    void ListenForInput(bool secondary) {
        // Only the clicked slot's listening marker is shown, so one slot at most looks active in
        // this row.
        if(!secondary) {
            key1Listening.gameObject.SetActive(true);
            key2Listening.gameObject.SetActive(false);
        } else {
            key1Listening.gameObject.SetActive(false);
            key2Listening.gameObject.SetActive(true);
        }
        // Throws a NullReferenceException if a slot is clicked before Setup has assigned
        // keyBindingsList.
        keyBindingsList.SetCurrentKey(this, secondary);
    }

    public void SetNotListening() {
        key1Listening.gameObject.SetActive(false);
        key2Listening.gameObject.SetActive(false);
    }

    public void Setup(Control.Key k, KeyBindingsList kbl) {
        SetNotListening();
        key = k;
        keyBindingsList = kbl;

        // The label text id is built from the lowercased enum name. For a key named Foo, the id is
        // "&foo.label>".
        label.text = SS("&" + key.ToString().ToLowerInvariant() + ".label>");

        // Shows the saved bindings from backbone.control, not any pending value.
        UpdateValues();
    }

    public void SetKey(KeyCombination keyCombination, bool secondary) {
        // A null combination clears the slot: the text becomes empty and the flag is set, so
        // ApplyChanges saves null for that slot.
        if(keyCombination == null) {
            if(secondary) {
                key2Text.text = GetDisplayForKeyCombination(keyCombination);
                secondaryIsNull = true;
                newSecondary = null;
            } else {
                key1Text.text = GetDisplayForKeyCombination(keyCombination);
                primaryIsNull = true;
                newPrimary = null;
            }
            return;
        }

        // A real combination is kept as pending, and the clear flag is reset in case the slot was
        // cleared earlier.
        if(secondary) {
            key2Text.text = GetDisplayForKeyCombination(keyCombination);
            newSecondary = keyCombination;
            secondaryIsNull = false;
        } else {
            key1Text.text = GetDisplayForKeyCombination(keyCombination);
            newPrimary = keyCombination;
            primaryIsNull = false;
        }
    }

    /// <summary>
    /// Only the slot texts are refreshed here. Pending newPrimary, newSecondary and the clear flags
    /// keep their values.
    /// </summary>
    public void UpdateValues() {
        KeyCombination primaryKey = backbone.control.GetKeyCombination(key, false);
        KeyCombination secondaryKey = backbone.control.GetKeyCombination(key, true);
        
        key1Text.text = GetDisplayForKeyCombination(primaryKey);
        key2Text.text = GetDisplayForKeyCombination(secondaryKey);
    }

    /// <summary>
    /// Empty for null, otherwise "Key" or "Mod + Key". Each part is lowercased before
    /// BrimeTec.GetUppercaseFirst.
    /// </summary>
    public static string GetDisplayForKeyCombination(KeyCombination keyCombination) {
        if(keyCombination == null) return string.Empty;

        if(keyCombination.mod == null) return BrimeTec.GetUppercaseFirst(keyCombination.key.ToString().ToLowerInvariant());

        return BrimeTec.GetUppercaseFirst(keyCombination.mod.ToLowerInvariant()) + " + " + BrimeTec.GetUppercaseFirst(keyCombination.key.ToString().ToLowerInvariant());
    }

    public void ApplyChanges() {
        // A pending combination takes precedence over the clear flag. When neither is set, nothing
        // is saved for that slot.
        if(newPrimary != null) {
            backbone.control.SaveKeyCombination(key, newPrimary, false);
        } else if(primaryIsNull) {
            backbone.control.SaveKeyCombination(key, null, false);
        }
        
        if(newSecondary != null) {
            backbone.control.SaveKeyCombination(key, newSecondary, true);
        } else if(secondaryIsNull) {
            backbone.control.SaveKeyCombination(key, null, true);
        }
    }

    public void SetParent(tk2dUIItem parent) {
        // Both slot items are re-parented, so clicks are handled through the given parent, which
        // is the scroller item in the options dialog.
        key1.ManuallySetParent(parent);
        key2.ManuallySetParent(parent);
    }
}
