/*
 * Turns the abstract Control.Key actions into keyboard checks. Each Key has a primary and a
 * secondary KeyCombination, loaded from globalSave by LoadControlSettings and written back through
 * SaveKeyCombination. IsKeyDown, IsKeyUp and IsKey try both slots against Unity's Input and
 * require the held Shift, Control and Command state to fit the combination's modifier. They return
 * false while a new-product dialog, product renaming or the in-game menu is open. Key-down and
 * key-up hits latch so that only one of each is reported per frame, and LateUpdate clears the
 * latches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A key plus an optional modifier name, compared by value. mod is null for a plain key and is
/// matched in Control against SHIFT, CONTROL and COMMAND.
/// </summary>
public class KeyCombination: IEquatable<KeyCombination>
{
    public KeyCode key;
    public string mod;
    
    public KeyCombination(KeyCode k, string m)
    {
        key = k;
        mod = m;
    }
    
    public KeyCombination(KeyCode k)
    {
        key = k;
    }
    
    public KeyCombination()
    {
    }
    
    public bool Equals(KeyCombination other)
    {
        if (other == null) return false;
        // Both the key and the modifier string must match, so A alone and Shift + A are different
        // combinations. Two null modifiers count as equal.
        return this.key == other.key && this.mod == other.mod;
    }
    
    public override bool Equals(System.Object obj)
    {
        return Equals(obj as KeyCombination);
    }
    
    public override string ToString()
    {
        if (mod == null)
        {
            return TWMath.GetUppercaseFirst(key.ToString().ToLowerInvariant());
        } else
        {
	        return TWMath.GetUppercaseFirst(mod.ToLowerInvariant()) + " + " + TWMath.GetUppercaseFirst(key.ToString().ToLowerInvariant());
        }
    }
    
    //You must override these operators too
    public static bool operator ==(KeyCombination one, KeyCombination two)
    {
        // The object casts stop this check from calling the operator again. When either side is
        // null, object.Equals makes two nulls equal and one null unequal.
        if ((object) one == null || (object) two == null) return object.Equals(one, two);

        return one.Equals(two);
    }
    
    public static bool operator !=(KeyCombination one, KeyCombination two)
    {
        return !(one == two);
    }
}

public class Control
{
    
	public enum Key {
    	UP, DOWN, LEFT, RIGHT, ZOOM_IN, ZOOM_OUT, ROTATE_ANTICLOCKWISE, ROTATE_CLOCKWISE,
    	MANUAL_BELT, BELT_TOOL,
    	BASIC, ADVANCED, AUXILIARY,
    	MAKERS, PAINT_TOOL, DELETE_TOOL,
    	POS1, POS2, POS3, POS4, POS5, POS6, POS7, POS8, POS9, POS10, POS11, POS12, POS13, POS14, POS15, POS16, POS17, POS18, POS19, POS20,
    	PAUSE, NORMAL, FAST_FORWARD, TOGGLE_PAUSE,
    	SWITCH_PRODUCTION,
    	SWITCH_INGREDIENTS,
    	SWITCH_CURES,
    	SWITCH_RESEARCH,
    	SWITCH_COMPANY,
    	PRINT_SCREEN, PRINT_SCREEN_NO_GUI
    };
    
    /// <summary>
    /// These are bit flags: PRODUCTION_LINES is the rotate and zoom bits together, so one mode
    /// value can hold several of them.
    /// </summary>
    public enum Mode {
    	PRODUCTION_LINES_ROTATE = 1 << 0,
    	PRODUCTION_LINES_ZOOM = 1 << 1,
    	PRODUCTION_LINES = PRODUCTION_LINES_ROTATE | PRODUCTION_LINES_ZOOM,
    	IMPORT_DRUG_CHOOSER = 1 << 2,
    	IN_GAME_MENU = 1 << 3,
    	DRUGS = 1 << 4,
    	RND = 1 << 5,
    	MARKET = 1 << 6,
    	FINANCIALS = 1 << 7
    };
    
    /// <summary>
    /// Used to recognise position bindings, in order from POS1 to POS20.
    /// </summary>
    public static List<Key> POSITIONS = new List<Key> {
        Key.POS1, Key.POS2, Key.POS3, Key.POS4, Key.POS5, Key.POS6, Key.POS7, Key.POS8, Key.POS9, Key.POS10,
        Key.POS11, Key.POS12, Key.POS13, Key.POS14, Key.POS15, Key.POS16, Key.POS17, Key.POS18, Key.POS19, Key.POS20
    };
    
    public const string SHIFT = "shift";
    public const string CONTROL = "control";
    public const string COMMAND = "command";
    
    public const string ROTATE_ZOOM_WHEEL = "Mouse ScrollWheel";
    
    public const string SECTION = "CONTROLS";
    
    public const string PAN_BUTTON = "PAN_BUTTON";
    public const string MOUSE_WHEEL_ROTATE = "MOUSE_WHEEL_ROTATE";
    public const string EDGE_SCROLLING = "EDGE_SCROLLING";
    public const string PRODUCT_NEEDS_NAME = "WHEN_PRODUCT_NEEDS_NAME";

    public const float DOUBLE_CLICK_TIME = 0.3f;
    
    /// <summary>
    /// For each Key, false holds the primary combination and true the secondary one. This stays
    /// null until LoadControlSettings runs, and until then lookups throw inside the try blocks, so
    /// queries return false or null.
    /// </summary>
    private Dictionary<Key, Dictionary<bool, KeyCombination>> keyCombinations;
    /// <summary>
    /// Every non-null combination bound to any POS key. It is rebuilt after each load or save so
    /// that the blocking in IsKeyDown and IsKeyUp sees the current bindings.
    /// </summary>
    private List<KeyCombination> positionKeyCombinations;
    
    public int LEFT_MOUSE_BUTTON = 0;
    public int RIGHT_MOUSE_BUTTON = 1;
    public int MIDDLE_MOUSE_BUTTON = 2;
    
    public int deselectButton = 1;
    
    public int mainMouseButton = 0;
    
    public Mode mode = Mode.PRODUCTION_LINES_ZOOM;
    

    /// <summary>
    /// These properties read globalSave on every access instead of caching the value.
    /// </summary>
    public int whenProductNeedsName {
        get {
            return SingletonPrefab<Backbone>.instance.store.globalSave.whenProductNeedsName;
        }
    }

    public int panButton {
        get {
            return SingletonPrefab<Backbone>.instance.store.globalSave.panButton;
        }
    }

	public bool edgeScrolling {
		get {
			return SingletonPrefab<Backbone>.instance.store.globalSave.edgeScrolling;
		}
	}
    
    public bool rotateWithMouseWheel {
        get {
            return SingletonPrefab<Backbone>.instance.store.globalSave.rotateWithMouseWheel;
        }
    }
    
    /// <summary>
    /// Control is not a MonoBehaviour, so Unity does not call this method. Its owner has to call it
    /// once per frame so that IsKeyDown and IsKeyUp can report again.
    /// </summary>
    public void LateUpdate()
    {
        keyUpAlready = false;
        keyDownAlready = false;
    }
    
    public void LoadControlSettings() {
        keyCombinations = new Dictionary<Key, Dictionary<bool, KeyCombination>>();
        positionKeyCombinations = new List<KeyCombination>();
        
        GlobalSave globalSave = SingletonPrefab<Backbone>.instance.store.globalSave;
        
        // Every Key gets both slots, even when globalSave returns null for one. Null slots are
        // left out of the position list, and in the input checks they throw an exception that is
        // caught and skipped.
        foreach(Key key in Enum.GetValues(typeof(Key))) {
            keyCombinations[key] = new Dictionary<bool, KeyCombination>();
            keyCombinations[key][false] = globalSave.GetKeyCombination(key, false);
            keyCombinations[key][true] = globalSave.GetKeyCombination(key, true);
        }
        
        UpdatePositionKeyCombinations();
    }
    
    private void UpdatePositionKeyCombinations()
    {
        if (positionKeyCombinations == null) {
            positionKeyCombinations = new List<KeyCombination>();
        } else {
            positionKeyCombinations.Clear();
        }
        
        foreach(Key k in keyCombinations.Keys) {
            foreach(KeyCombination c in keyCombinations[k].Values) {
                if (c != null && Control.POSITIONS.Contains(k)) {
                    positionKeyCombinations.Add(c);
                }
            }
        }
    }
    
    /// <summary>
    /// Writes to globalSave first and then updates the in-memory table, so the change applies on
    /// the next query without reloading.
    /// </summary>
    public void SaveKeyCombination(Key key, KeyCombination keyCombination, bool secondary)
    {
        SingletonPrefab<Backbone>.instance.store.globalSave.SaveKeyCombination(key, keyCombination, secondary);
        keyCombinations[key][secondary] = keyCombination;
        UpdatePositionKeyCombinations();
    }
    
    public KeyCombination GetKeyCombination(Key key, bool secondary)
    {
        try {
            return keyCombinations[key][secondary];
        } catch (Exception) {
            return null;
        }
    }
    
    private bool keyDownAlready = false;
    private bool keyUpAlready = false;
    
    public bool IsKeyDown(Key key)
    {
        // Once any key has reported key-down this frame, every later IsKeyDown call returns false
        // until LateUpdate clears the flag, so at most one call returns true per frame.
        if (keyDownAlready) { //Just to be sure actually
            return false;
        }
        
        // Input is ignored while a new-product dialog is shown, while a product is being renamed,
        // or while the in-game menu is not hidden.
        if (SingletonPrefab<Backbone>.instance.gameGUI != null &&
            ((SingletonPrefab<Backbone>.instance.gameGUI.messageDialog != null && SingletonPrefab<Backbone>.instance.gameGUI.messageDialog.dialogType == DialogType.NEW_PRODUCT)
            || SingletonPrefab<Backbone>.instance.gameGUI.IsRenamingProduct() ||
            SingletonPrefab<Backbone>.instance.gameGUI.inGameMenu.state != InGameMenu.State.Hidden)) {
            return false;
        }
        
        bool[] secondaryStates = new bool[] { false, true };
        
        KeyCombination combination;
        
        // The primary slot is tried before the secondary one. A null combination throws on its
        // first field access, and the catch moves on to the next slot.
        foreach(bool secondary in secondaryStates) {
            try {
                combination = keyCombinations[key][secondary];
                
                // A held modifier must be either the combination's modifier or its own key, and
                // with the modifier up, combinations that need it are skipped. For example, with
                // Shift held, a plain S binding is skipped, but Shift + S or a binding to
                // LeftShift itself can match. With no modifiers held, Shift + S is skipped.
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) { //If shift key down
                    if (!(combination.mod == SHIFT || combination.key == KeyCode.LeftShift || combination.key == KeyCode.RightShift)) continue;
                } else {
                    if (combination.mod == SHIFT) continue;
                }
                
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) { //If the CTRL key is down
                    if (!(combination.mod == CONTROL || combination.key == KeyCode.LeftControl || combination.key == KeyCode.RightControl)) continue;
                } else {
                    if (combination.mod == CONTROL) continue;
                }
                
                if (Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand)) { //If the command key is down
                    if (!(combination.mod == COMMAND || combination.key == KeyCode.LeftCommand || combination.key == KeyCode.RightCommand)) continue;
                } else {
                    if (combination.mod == COMMAND) continue;
                }
                
                if (Input.GetKeyDown(combination.key)) {
                    // When the queried action is not a position key but its combination is also
                    // bound to a position, the press is refused while the tool picker's popout
                    // sidebar is out. Otherwise it counts as usual.
                    if (!POSITIONS.Contains(key) && positionKeyCombinations.Contains(combination)) { //Blocks position keys from any other input, when not explicitly querying position
                        if (SingletonPrefab<Backbone>.instance.gameGUI != null
                            && SingletonPrefab<Backbone>.instance.gameGUI.productionGUI.toolPicker.popoutSidebar.isOut) {
                            return false;
                        } else {
                            keyDownAlready = true;
                            return true;
                        }
                    }
                    
                    keyDownAlready = true;
                    return true;
                }
            } catch(System.Exception) {
                //Just continue
            }
        }
        
        return false;
    }
    
    public bool IsKeyUp(Control.Key key)
    {
        // Same latch, rules and position blocking as IsKeyDown, but for key release and with its
        // own flag.
        if (keyUpAlready) { //Just to be sure actually
            return false;
        }
        
        if (SingletonPrefab<Backbone>.instance.gameGUI != null &&
            ((SingletonPrefab<Backbone>.instance.gameGUI.messageDialog != null && SingletonPrefab<Backbone>.instance.gameGUI.messageDialog.dialogType == DialogType.NEW_PRODUCT)
            || SingletonPrefab<Backbone>.instance.gameGUI.IsRenamingProduct() ||
            SingletonPrefab<Backbone>.instance.gameGUI.inGameMenu.state != InGameMenu.State.Hidden)) {
            return false;
        }
        
        bool[] secondaryStates = new bool[] { false, true };
        
        KeyCombination combination;
        
        foreach(bool secondary in secondaryStates) {
            try {
                combination = keyCombinations[key][secondary];
                
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) { //If shift key down
                    if (!(combination.mod == SHIFT || combination.key == KeyCode.LeftShift || combination.key == KeyCode.RightShift)) continue;
                } else {
                    if (combination.mod == SHIFT) continue;
                }
                
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) { //If the CTRL key is down
                    if (!(combination.mod == CONTROL || combination.key == KeyCode.LeftControl || combination.key == KeyCode.RightControl)) continue;
                } else {
                    if (combination.mod == CONTROL) continue;
                }
                
                if (Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand)) { //If the command key is down
                    if (!(combination.mod == COMMAND || combination.key == KeyCode.LeftCommand || combination.key == KeyCode.RightCommand)) continue;
                } else {
                    if (combination.mod == COMMAND) continue;
                }
                
                if (Input.GetKeyUp(combination.key)) {
                    if (!POSITIONS.Contains(key) && positionKeyCombinations.Contains(combination)) { //Blocks position keys from any other input, when not explicitly querying position
                         if (SingletonPrefab<Backbone>.instance.gameGUI != null
                            && SingletonPrefab<Backbone>.instance.gameGUI.productionGUI.toolPicker.popoutSidebar.isOut) {
                            return false;
                        } else {
                            keyUpAlready = true;
                            return true;
                        }
                    }
                    
                    keyUpAlready = true;
                    return true;
                }
            } catch(System.Exception) {
                //Just continue
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Reports a held key every frame it stays down, with the same dialog and modifier rules. It
    /// has no per-frame latch and no position blocking.
    /// </summary>
    public bool IsKey(Key key)
    {
        if (SingletonPrefab<Backbone>.instance.gameGUI != null && 
            ((SingletonPrefab<Backbone>.instance.gameGUI.messageDialog != null && SingletonPrefab<Backbone>.instance.gameGUI.messageDialog.dialogType == DialogType.NEW_PRODUCT) ||
            SingletonPrefab<Backbone>.instance.gameGUI.IsRenamingProduct() ||
            SingletonPrefab<Backbone>.instance.gameGUI.inGameMenu.state != InGameMenu.State.Hidden)) {
            return false;
        }
        
        bool[] secondaryStates = new bool[] { false, true };
        
        KeyCombination combination;
        
        foreach(bool secondary in secondaryStates) {
            try {
                combination = keyCombinations[key][secondary];
                
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) { //If shift key down
                    if (!(combination.mod == SHIFT || combination.key == KeyCode.LeftShift || combination.key == KeyCode.RightShift)) continue;
                } else {
                    if (combination.mod == SHIFT) continue;
                }
                
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) { //If the CTRL key is down
                    if (!(combination.mod == CONTROL || combination.key == KeyCode.LeftControl || combination.key == KeyCode.RightControl)) continue;
                } else {
                    if (combination.mod == CONTROL) continue;
                }
                
                if (Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand)) { //If the command key is down
                    if (!(combination.mod == COMMAND || combination.key == KeyCode.LeftCommand || combination.key == KeyCode.RightCommand)) continue;
                } else {
                    if (combination.mod == COMMAND) continue;
                }
                
                if (Input.GetKey(combination.key)) {
                    return true;
                }
            } catch(System.Exception) {
                //Just continue
            }
        }
        
        return false;
    }
    
	public void SetPanButton(int i)
	{
        SingletonPrefab<Backbone>.instance.store.globalSave.SetPanButton(i);
	}

    public void SetRotateWithMouseWheel(bool b)
    {
        SingletonPrefab<Backbone>.instance.store.globalSave.SetRotateWithMouseWheel(b);
    }
    
	public void SetEdgeScrolling(bool b)
	{
        SingletonPrefab<Backbone>.instance.store.globalSave.SetEdgeScrolling(b);
		// The camera is updated only when it exists, so the stored setting takes effect on it
		// right away.
		if (SingletonPrefab<Backbone>.instance.mainCamera != null) {
			SingletonPrefab<Backbone>.instance.mainCamera.UpdateEdgeScrollingSetting();
		}
	}

    public void SetProductNeedsName(int i)
    {
        SingletonPrefab<Backbone>.instance.store.globalSave.SetProductNeedsName(i);
    }
    
} //End of Control Class
