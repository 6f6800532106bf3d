/*
 * Keeps player-wide settings, challenge medal records and custom key bindings, and saves them all
 * as one JSON file by serializing the whole object with LitJson. Init must run after the object is
 * loaded: it rebuilds the id lookup dictionaries from the public lists, fills the built-in default
 * key combinations and replaces zero scroll sensitivities. Most setters change a field and then
 * call Save, which rewrites the entire file. Challenge completion remembers the record it last
 * improved and that record's earlier medal, so a caller can read both and then clear them with
 * SetNewlyCompletedNull. Key lookups prefer a saved binding over the default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;
using System.Reflection;


public class GlobalSave {
	
	/// <summary>
	/// One record per challenge id. A stored medalAchieved above zero is used as is; otherwise the
	/// medal comes from the completion tick.
	/// </summary>
	public class ChallengeMedal {
		public string id;
		public int completedOnTickNumber = 0;
		public int medalAchieved = 0;
		public int winningNumber = 0;
		public string companyName;
		

		/// <summary>
		/// Example: medalAchieved 0 and completedOnTickNumber 0 gives 0 through
		/// CalculateMedalFromCompletionTime, so a record with neither value counts as no medal.
		/// </summary>
		public int GetMedal () {
			if (medalAchieved > 0) {
				return medalAchieved;
			}
			return GlobalSave.CalculateMedalFromCompletionTime(this);
		}

	}
	
	public class SavedKeyBinding {
		// Id in the CamelCase name of the Control.Key enum plus "_SEC" for secondary bindings.
		//  e.g. PanBackwards_SEC would be RightArrow. WASD_UP would be w
		public string id;
		/// <summary>
		/// key holds the KeyCode member name as text so it can go through JSON; a null key marks a
		/// binding the player cleared.
		/// </summary>
		public string key;
		public string mod;
		
		public SavedKeyBinding() {}
		
		/// <summary>
		/// The id is built by the same helper the lookups use, so this entry will be found by
		/// GetKeyCombination.
		/// </summary>
		public void SaveKeyCombination(Control.Key controlKey, KeyCombination keyCombination, bool secondary) {
			id = GlobalSave.GetIdFromControlKey(controlKey, secondary);
			UpdateKeyCombination(keyCombination);
		}

		/// <summary>
		/// A null combination blanks both fields but keeps the entry, and a kept entry with a null
		/// key still overrides the default.
		/// </summary>
		public void UpdateKeyCombination(KeyCombination keyCombination) {
			if(keyCombination != null) {
				key = keyCombination.key.ToString();
				mod = keyCombination.mod;
			} else {
				key = null;
				mod = null;
			}
		}
		
		public KeyCombination GetKeyCombination() {
			if (key == null) {
				return null;
			}
			// Enum.Parse throws if the stored text is not a KeyCode member name, and nothing here
			// catches it.
			UnityEngine.KeyCode k = (KeyCode)Enum.Parse(typeof(KeyCode), key);
			if (mod == null) {
				return new KeyCombination(k);
			} else {
				return new KeyCombination(k, mod);
			}
		}
	}


	private Dictionary<Control.Key, Dictionary<bool, KeyCombination>> defaultKeyById;
	
	public string modPath;

	/// <summary>
	/// These public lists are what gets saved; challengeById and keyBindingsById only mirror them
	/// for lookup and are rebuilt in Init.
	/// </summary>
	public List<ChallengeMedal> challenges;
    public List<SavedKeyBinding> keyBindings;

    // left shift, middle click, right click
    // 0, 2, 1
    public int panButton = 1;

    public bool rotateWithMouseWheel = true;
    public bool edgeScrolling = true;
    public string lastCompanyName;
    public string lastCEOName;
    public int whenProductNeedsName;
    public string currencySymbol;
    public string currencySeparator;
    public string language;
    public double edgeScrollSensitivity;
    public double keyScrollSensitivity;

    public static string GetPath() {
        return SaveGame.GetSavePath() + "/global.data";
    }

    /// <summary>
    /// Only the exact string "off" gives true; null or any other value means animated transitions.
    /// </summary>
    public bool IsInstantTransition() {
        return animatedTabTransitions == "off";
    }
	


	//challenges are saved in global, not in company save...
	private Dictionary<string, ChallengeMedal> challengeById;
	
	/// <summary>
	/// The record last improved by SetChallengeComplete, kept until SetNewlyCompletedNull clears
	/// it.
	/// </summary>
	private ChallengeMedal newlyCompleted;
	/// <summary>
	/// The medal that record had before its first improvement since the last clear.
	/// </summary>
	private int oldMedal;
	
	private Dictionary<string, SavedKeyBinding> keyBindingsById;

	/// <summary>
	/// If two saved entries share an id, the later one wins in the dictionary while both stay in
	/// the list. A sensitivity of exactly 0 is treated as unset and becomes 0.3, so 0 cannot be
	/// kept across loads. Backbone.instance must already exist for the cursor update.
	/// </summary>
	public void Init() {
		GenerateDefaultKeyCombinations();
		if (challenges == null) {
			challenges = new List<ChallengeMedal>();
		}
		challengeById = new Dictionary<string, ChallengeMedal>();
		foreach (ChallengeMedal c in challenges) {
			challengeById[c.id] = c;
		}

		if (keyBindings == null) {
			keyBindings = new List<SavedKeyBinding>();
		}
		keyBindingsById = new Dictionary<string, SavedKeyBinding>();
		foreach (SavedKeyBinding skb in keyBindings) {
			keyBindingsById[skb.id] = skb;
		}

		if (edgeScrollSensitivity == 0) {
			edgeScrollSensitivity = 0.3;
		}
		if (keyScrollSensitivity == 0) {
			keyScrollSensitivity = 0.3;
		}
		
		Backbone.instance.customCursor.UpdateCursor();
	}
	
	/// <summary>
	/// A failed write is only logged, so the in-memory values stay changed while the file keeps its
	/// older contents.
	/// </summary>
	private void Save() {
		string s = JsonMapper.ToJson(this);
		string path = GetPath();
		try {
            File.WriteAllText(path, s);
		} catch (Exception) {
			Debug.LogWarning("Error saving global save to: "+GetPath());
		}
	}

	/// <summary>
	/// Creates the record if the id is unknown and only ever raises the medal. Example: stored 1,
	/// called with 3, so oldMedal becomes 1, the medal becomes 3 and the file is saved. If a later
	/// call then raises the same record again before a clear, oldMedal stays 1. The return value is
	/// newMedal even when nothing changed.
	/// </summary>
	public int SetChallengeComplete(string id, int newMedal, int winningNumber, string companyName) {
		ChallengeMedal c;
		if (!challengeById.ContainsKey(id)) {
			c = AddChallenge(id);
		} else {
			c = challengeById[id];
		}
		// This local shadows the field; the field is written only on the first improvement of a
		// given record.
		int oldMedal = c.GetMedal();
		if (oldMedal < newMedal) {
			//don't want to change it if its already been changed by this function...
			if (newlyCompleted != c) {
				this.oldMedal = oldMedal;
			}
			c.medalAchieved = newMedal;
			c.winningNumber = winningNumber;
			c.companyName = companyName;
			Save();
			newlyCompleted = c;
			
		}
		return newMedal;
	}
	
	/// <summary>
	/// An id with no record counts as medal 0.
	/// </summary>
	public int GetChallengeMedal(string id) {
		if (challengeById.ContainsKey(id)) {
			return challengeById[id].GetMedal();
		} else {
			return 0;
		}
	}
	
	public void SetNewlyCompletedNull() {
		newlyCompleted = null;
	}
	
	/// <summary>
	/// Adds to both the list and the dictionary so the saved list and the lookup stay in step.
	/// </summary>
	private ChallengeMedal AddChallenge(string id) {
		ChallengeMedal c = new ChallengeMedal();
		c.id = id;
		challenges.Add(c);
		challengeById[id] = c;
		return c;
	}

	public ChallengeMedal GetNewlyCompletedMedal() {
		return newlyCompleted;
	}
	public int GetOldMedal() {
		return oldMedal;
	}

	/// <summary>
	/// A lower tick is better. Example: master time 100, expert time 200; tick 90 gives 3, tick 150
	/// gives 2, tick 250 gives 1. A tick of 0 means not completed and gives 0 without touching the
	/// store. An id the store does not know throws on the lookup.
	/// </summary>
	public static int CalculateMedalFromCompletionTime (ChallengeMedal saved) {
		if (saved.completedOnTickNumber > 0) {
			Challenge challenge = Backbone.instance.store.challengeById[saved.id];
			if (saved.completedOnTickNumber <= challenge.GetMasterTime()) {
				return 3;
			} else if (saved.completedOnTickNumber <= challenge.GetExpertTime()) {
				return 2;
			} else {
				return 1;
			}
		}
		return 0;
	}

	
	/// <summary>
	/// A saved entry always overrides the default, even one whose key is null, so a cleared binding
	/// returns null instead of falling back. A missing default, such as any key's secondary,
	/// also gives null.
	/// </summary>
	public KeyCombination GetKeyCombination(Control.Key k, bool secondary) {
		SavedKeyBinding found;
		keyBindingsById.TryGetValue(GetIdFromControlKey(k, secondary), out found);
		if (found != null) {
			return found.GetKeyCombination();
		} else {
			try {
				return defaultKeyById[k][secondary];
			} catch (Exception) {
				//Unity appears to not like exceptions from a get (would like to try/catch in Control.cs)
				return null;
			}
		}
	}

	/// <summary>
	/// Updates the existing entry or creates one and registers it in both collections, then always
	/// saves. Saving null leaves a cleared entry, which makes the control unbound instead of
	/// restoring the default.
	/// </summary>
	public void SaveKeyCombination(Control.Key key, KeyCombination keyCombination, bool secondary) {
		SavedKeyBinding found;
		keyBindingsById.TryGetValue(GetIdFromControlKey(key, secondary), out found);
		if (found != null) {
			found.UpdateKeyCombination(keyCombination);	
		} else {
			found = new SavedKeyBinding();
			found.SaveKeyCombination(key, keyCombination, secondary);
			keyBindings.Add(found);
			keyBindingsById[GetIdFromControlKey(key, secondary)] = found;
		}
		Save();
	}

	/// <summary>
	/// Uses the enum member name, so PAINT_TOOL with secondary true becomes "PAINT_TOOL_SEC".
	/// </summary>
	private static string GetIdFromControlKey(Control.Key k, bool secondary) {
		if (secondary) {
			return k.ToString() + "_SEC";
		} else {
			return k.ToString();
		}
	}

	/// <summary>
	/// The inner key false is the primary binding and true the secondary one. No key has a
	/// secondary default.
	/// </summary>
	private void GenerateDefaultKeyCombinations() {
		// POS11 to POS20 reuse the digits of POS1 to POS10 with the "shift" modifier, and
		// PAINT_TOOL and POS5 both default to Alpha5.
		defaultKeyById = new Dictionary<Control.Key, Dictionary<bool, KeyCombination>>();
		defaultKeyById[Control.Key.UP] = new Dictionary<bool, KeyCombination>{
			{ false, new KeyCombination(KeyCode.W) }};
		defaultKeyById[Control.Key.DOWN] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.S) }};
		defaultKeyById[Control.Key.LEFT] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.A) }};
		defaultKeyById[Control.Key.RIGHT] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.D) }};
		defaultKeyById[Control.Key.ZOOM_IN] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.PageUp) }};
		defaultKeyById[Control.Key.ZOOM_OUT] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.PageDown) }};
		defaultKeyById[Control.Key.PAINT_TOOL] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha5) }};
		defaultKeyById[Control.Key.POS1] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha1) }};
		defaultKeyById[Control.Key.POS2] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha2) }};
		defaultKeyById[Control.Key.POS3] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha3) }};
		defaultKeyById[Control.Key.POS4] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha4) }};
		defaultKeyById[Control.Key.POS5] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha5) }};
		defaultKeyById[Control.Key.POS6] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha6) }};
		defaultKeyById[Control.Key.POS7] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha7) }};
		defaultKeyById[Control.Key.POS8] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha8) }};
		defaultKeyById[Control.Key.POS9] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha9) }};
		defaultKeyById[Control.Key.POS10] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha0) }};
		defaultKeyById[Control.Key.POS11] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha1, "shift") }};
		defaultKeyById[Control.Key.POS12] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha2, "shift") }};
		defaultKeyById[Control.Key.POS13] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha3, "shift") }};
		defaultKeyById[Control.Key.POS14] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha4, "shift") }};
		defaultKeyById[Control.Key.POS15] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha5, "shift") }};
		defaultKeyById[Control.Key.POS16] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha6, "shift") }};
		defaultKeyById[Control.Key.POS17] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha7, "shift") }};
		defaultKeyById[Control.Key.POS18] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha8, "shift") }};
		defaultKeyById[Control.Key.POS19] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha9, "shift") }};
		defaultKeyById[Control.Key.POS20] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.Alpha0, "shift") }};
		defaultKeyById[Control.Key.ROTATE_ANTICLOCKWISE] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.F3) }};
		defaultKeyById[Control.Key.ROTATE_CLOCKWISE] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.F4) }};
		defaultKeyById[Control.Key.DELETE_TOOL] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.F5) }};
		defaultKeyById[Control.Key.PRINT_SCREEN] = new Dictionary<bool, KeyCombination> {
			{ false, new KeyCombination(KeyCode.F12) }};
		
	}
	
	/// <summary>
	/// Both names are written in one save.
	/// </summary>
	public void SetLastCompanyCEOName(string company, string ceo) {
        lastCompanyName = company;
        lastCEOName = ceo;
        Save();
    }
    

    public void SetPanButton(int i) {
        panButton = i;
        Save();
    } 

    public void SetRotateWithMouseWheel(bool b) {
        rotateWithMouseWheel = b;
        Save();
    }

    public void SetEdgeScrolling(bool b) {
        edgeScrolling = b;
        Save();
    }

    public void SetProductNeedsName(int i) {
        whenProductNeedsName = i;
        Save();
    }

    /// <summary>
    /// The string store reloads its language before the save, so the new value is used whether or
    /// not the write succeeds.
    /// </summary>
    public void SetLanguageCode(string value) {
        language = value;
        Backbone.instance.store.stringSafe.UpdateLanguage();
        Save();
    }

    /// <summary>
    /// Detection runs only while language is null, and the result is saved, so it happens once.
    /// Example: the OS reports "de" and the list lacks it, so "en" is used if listed, else the
    /// first listed language. Only an "en" result turns the announcer on; any other sets it to
    /// "none".
    /// </summary>
    public string GetLanguageCode() {
        if (language == null) {
            // attempt to find language from operating system
            List<string> langs = Backbone.instance.store.stringSafe.languageList;
            try {
                System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InstalledUICulture;
                string language = culture.TwoLetterISOLanguageName;
                if (langs.Contains(language)) {
                    this.language = language;
                } else {
                    // if OS detected language is not found, default to english
                    if (langs.Contains("en")) {
                        this.language = "en";
                    } else {
                        this.language = langs[0];
                    }
                }
            } catch (Exception) {
                if (langs.Contains("en")) {
                    this.language = "en";
                } else {
                    this.language = langs[0];
                }
            }

            // in such case where the language is english, announcement should be enabled by default.
            if (this.language == "en") {
                announcerLanguage = "en";
            } else {
                announcerLanguage = "none";
            }
            Save();
        }
        return language;
    }

    /// <summary>
    /// Reads a public field by exact name. An unknown name leaves field null and throws, and a T
    /// that does not match the field's type fails the cast.
    /// </summary>
    public T GetGenericSetting<T>(string id) {
        FieldInfo field = this.GetType().GetField(id);
        return (T)field.GetValue(this);
     }

    /// <summary>
    /// Sets any public string field by its exact name, then applies that setting's side effect
    /// before saving. A currency change refreshes the money sign and destroys the new game dialog
    /// object. An autosave change restarts the autosave manager only while a game GUI exists;
    /// otherwise the new value takes effect whenever that manager is next set up.
    /// </summary>
    public void SetGenericSetting(string id, string value) {
        FieldInfo field = this.GetType().GetField(id);
        field.SetValue(this, value);
        if (id == "currencySymbol" || id == "currencySeparator") {
            Backbone.instance.store.stringSafe.UpdateMoneySign();
            // edge case where mod is loaded followed by savegame. in that case the manager's instance variables will conflict, overwritting all.
            // .. except mod path. There's usually a mod path in mods.data.
            // instead, let's just destroy the popup.
            UnityEngine.Object.Destroy(Backbone.instance.mainMenu.newGameDialog.gameObject);
        } else if (id == "autosave" && Backbone.instance.gameGUI != null) {
            Backbone.instance.gameGUI.autosaveManager.Init();
        } else if (id == "customCursor") {
            Backbone.instance.customCursor.UpdateCursor();
        }
        Save();
     }

    /// <summary>
    /// Sets a double field by name. Scroll sensitivities reach the camera at once only if a main
    /// camera exists.
    /// </summary>
    public void SetGenericSetting(string id, double value) {
        FieldInfo field = this.GetType().GetField(id);
        field.SetValue(this, value);
        if (id == "edgeScrollSensitivity" || id == "keyScrollSensitivity") {
            // For now, the mouse scrolling gui elements are stored in MainCamera.
            // Need to update sensitivity when it changes.  
            if (Backbone.instance.mainCamera != null) {
                Backbone.instance.mainCamera.UpdateEdgeScrollingSetting();
            }
        }
        Save();
     }

	/// <summary>
	/// Stores the mod path and saves immediately.
	/// </summary>
	public void SetMod(string modPath) {
		this.modPath = modPath;
		Save();
	}

    /// <summary>
    /// Like the fields below, these strings can be written by name through SetGenericSetting and
    /// are saved with everything else.
    /// </summary>
    public string onProductPatented;
    public string newAiProductMessage;
    public string newAiPatentMessage;
    public string worldEventsMessage;

    public string wallDecals;

    public string machineInstructions;

    public string textureQuality;

    public bool usedPatents;

    public string announcerLanguage;

    public string autosave;
    
    public string customCursor;

    public string animatedTabTransitions;

    /// <summary>
    /// Can only set the flag to true; nothing in this class sets it back to false.
    /// </summary>
    public void SetUsedPatents() {
        this.usedPatents = true;
        Save();
    }
}
