// The host program standing in for the engine's player: the first scene, loaded as the engine
// loads it. The scene itself isn't written, so its objects are blank placeholders:
// the object holding Backbone, and the scene objects the code looks up by name or type. Game types
// are found by name in the game's assembly at run time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

static class PlayerScene {
	static Assembly game;

	// The game's assembly ("Game", copied beside the Player).
	public static Assembly Game {
		get {
			if (game == null) {
				try {
					game = Assembly.Load("Game");
				} catch (Exception) {
					game = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "Game.dll"));
				}
			}
			return game;
		}
	}

	// A type by name: the game's own first, then the stand-ins (tk2d in the global namespace, the
	// engine in UnityEngine). Null if there's none.
	public static Type FindType(string name) {
		Type t = Game.GetType(name, false);
		if (t == null) {
			t = typeof(GameObject).Assembly.GetType(name, false);
		}
		if (t == null) {
			t = typeof(GameObject).Assembly.GetType("UnityEngine." + name, false);
		}
		return t;
	}

	// Loads the first scene: its objects are made inactive, given their components (a placeholder
	// fills the GameObject fields the scene would have set, before anything runs), then activated
	// one by one (Awake and OnEnable); Start comes with the first frame. The GUI camera holds the
	// screenshot key's PrintScreenCamera.
	public static void Load() {
		// The user's Documents folder, which the game's saves live under, is there on the host's
		// systems; here it is made when missing (the runtime names no folder that doesn't exist).
		Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents"));
		List<GameObject> objects = new List<GameObject>();
		objects.Add(SceneObject("GUICamera", typeof(Camera), typeof(tk2dCamera), typeof(tk2dUICamera), Game.GetType("PrintScreenCamera", true)));
		objects.Add(SceneObject("SoundBox", GameTypes("SoundBox")));
		objects.Add(SceneObject("Logger", GameTypes("Logger")));
		objects.Add(SceneObject("Inspector", GameTypes("Inspector")));
		GameObject backbone = SceneObject("Backbone", GameTypes("Backbone"));
		objects.Add(backbone);
		PrefabSettings(backbone);
		foreach (GameObject go in objects) {
			go.SetActive(true);
		}
	}

	// The few settings of the project's prefabs and assets that the code relies on and states, on top
	// of the blank placeholders: the dialogs Backbone loads from Resources/Dialogs, one named after
	// each DialogType (CreateMessageDialog); the game scene's MainCamera turned 45/45, as
	// MainCamera.GetCameraPositionForCoord says, so its rays meet the floor (the plane y = 0); and
	// the game GUI's tab group, whose buttons are the five tabs under GameBar/BottomLeft/Tabs in the
	// order of GameGUI.Tab (GameGUI.SwitchToTab: 0 production, 1 ingredients, ... 4 company).
	static void PrefabSettings(GameObject backbone) {
		Type dialogType = Game.GetType("DialogType", false);
		if (dialogType != null) {
			foreach (string name in Enum.GetNames(dialogType)) {
				Resources.AddPlaceholder("Dialogs/" + name);
			}
		}
		Component b = backbone.GetComponent("Backbone");
		GameObject prefab = Prefab(b, "gameScenePrefab");
		if (prefab != null) {
			prefab.transform.Find("MainCamera").localRotation = Quaternion.Euler(45f, 45f, 0f);
		}
		GameObject guiPrefab = Prefab(b, "gameGUIPrefab");
		if (guiPrefab != null) {
			Component gui = guiPrefab.GetComponent(Game.GetType("GameGUI", true));
			AddTabs(gui.GetType().GetField("toggleGroup").GetValue(gui) as tk2dUIToggleButtonGroup,
				guiPrefab.transform.Find("GameBar/BottomLeft/Tabs"), "Production", "Ingredients", "Cures", "Research", "Company");
		}
		Component options = OptionsDialog(b);
		if (options != null) {
			OptionsTabs(options);
			OptionsRows(options);
		}
		if (b != null) {
			LinkScrollBars(b);
		}
	}

	// The GameObject (a blank placeholder) that Backbone's prefab field holds; null if there's none.
	static GameObject Prefab(Component b, string field) {
		FieldInfo f = b == null ? null : b.GetType().GetField(field);
		return f == null ? null : f.GetValue(b) as GameObject;
	}

	// The group's buttons are the toggle buttons under tabs, in the order named.
	static void AddTabs(tk2dUIToggleButtonGroup group, Transform tabs, params string[] names) {
		List<tk2dUIToggleButton> buttons = new List<tk2dUIToggleButton>();
		foreach (string name in names) {
			buttons.Add(tabs.Find(name).GetComponent<tk2dUIToggleButton>());
		}
		group.AddNewToggleButtons(buttons.ToArray());
	}

	// The OptionsDialog on the options dialog's prefab (Backbone.optionsDialogPrefab); null if there's none.
	static Component OptionsDialog(Component b) {
		GameObject prefab = Prefab(b, "optionsDialogPrefab");
		return prefab == null ? null : prefab.GetComponent(Game.GetType("OptionsDialog", true));
	}

	// The options dialog's tab group (on the dialog) gets its four tab buttons under Tabs, in the order
	// OptionsDialog.Start maps them to its panels: 0 gameplay, 1 controls, 2 video, 3 audio.
	static void OptionsTabs(Component dialog) {
		AddTabs(dialog.GetComponent<tk2dUIToggleButtonGroup>(), dialog.transform.Find("Tabs"), "Gameplay", "Controls", "Video", "Audio");
	}

	// The rows that join the options dialog only through their optionsDialog field (so they are on the
	// prefab, and subscribe in Awake before AnimateIn), for the settings the code reads: the language;
	// the global save's settings that SetGenericSetting and their readers act on, with the values the
	// readers take (StringSafe.UpdateMoneySign, AutosaveManager, CustomCursor, MessageDialog's patent
	// message) and their texts in strings-en.data, the currency rows off in a game (their setting
	// renews the main menu's new game dialog); MainCamera's two scroll speeds on the Controls tab; and
	// which volume each audio slider sets.
	static void OptionsRows(Component dialog) {
		Transform gameplay = dialog.transform.Find("Gameplay");
		Row(gameplay, "Language", "LanguageDropdown", dialog);
		Dropdown(gameplay, "CurrencySymbol", dialog, "currencySymbol", 0, true, new string[] { "$", "€", "£" },
			"&currencysymbol.dollar>", "&currencysymbol.euro>", "&currencysymbol.pound>");
		Dropdown(gameplay, "CurrencySeparator", dialog, "currencySeparator", 0, true, new string[] { "comma", "fullstop", "apostrophe", "space", "none" },
			"&currencyseparator.comma>", "&currencyseparator.fullstop>", "&currencyseparator.apostrophe>", "&currencyseparator.space>", "&currencyseparator.none>");
		Dropdown(gameplay, "Autosave", dialog, "autosave", 2, false, new string[] { "off", "5", "10", "15", "30" },
			"&off>", "&autosave.5>", "&autosave.10>", "&autosave.15>", "&autosave.30>");
		Dropdown(gameplay, "CustomCursor", dialog, "customCursor", 0, false, new string[] { "on", "off" }, "&on>", "&off>");
		Dropdown(gameplay, "OnProductPatented", dialog, "onProductPatented", 0, false, new string[] { "focus", "autopauseandfocus" },
			"&onproductpatented.focus>", "&onproductpatented.autopauseandfocus>");
		Transform controls = dialog.transform.Find("Controls/Container");
		foreach (string id in new string[] { "edgeScrollSensitivity", "keyScrollSensitivity" }) {
			Component slider = Row(controls, char.ToUpperInvariant(id[0]) + id.Substring(1), "GenericOptionsSlider", dialog);
			Set(slider, "id", id);
			Set(slider, "multiplier", 1f);
			Set(slider, "denyZeroValue", true);
		}
		// The audio panel's sliders, Slider0 onward (OptionsDialog.audioSliders), in AudioSlider.Type's order.
		Type volume = Game.GetType("AudioSlider+Type", true);
		foreach (object type in Enum.GetValues(volume)) {
			Component slider = dialog.transform.Find("Audio/Slider" + (int)type).GetComponent(Game.GetType("AudioSlider", true));
			Set(slider, "type", type);
		}
	}

	static Component Row(Transform panel, string name, string type, Component dialog) {
		Component row = panel.Find(name).GetComponent(Game.GetType(type, true));
		Set(row, "optionsDialog", dialog);
		return row;
	}

	static void Dropdown(Transform panel, string name, Component dialog, string id, int defaultIndex, bool disabledInGame, string[] values, params string[] texts) {
		Component row = Row(panel, name, "GenericOptionDropdown", dialog);
		Set(row, "id", id);
		Set(row, "values", values);
		Set(row, "texts", texts);
		Set(row, "defaultValueIndex", defaultIndex);
		Set(row, "disabledInGame", disabledInGame);
	}

	static void Set(Component c, string field, object value) {
		c.GetType().GetField(field).SetValue(c, value);
	}

	// The dropdown lists' scroll bar scrolls its list's Scroller (BPScrollBar.scrollList, which the
	// code reads and never sets), as DropDownList's children are set up in its prefab.
	static void LinkScrollBars(Component b) {
		foreach (string field in new string[] { "dropDownListPrefab", "dropDownListWidthPrefab" }) {
			GameObject list = Prefab(b, field);
			Component bar = list.transform.Find("ScrollBar").GetComponent(Game.GetType("BPScrollBar", true));
			Set(bar, "scrollList", list.transform.Find("Scroller").GetComponent<tk2dUIScrollableArea>());
		}
	}

	static Type[] GameTypes(string name) {
		Type t = Game.GetType(name, false);
		if (t == null) {
			Console.WriteLine("Error: the game has no type " + name + "; the scene object is left blank");
			return new Type[0];
		}
		return new Type[] { t };
	}

	static GameObject SceneObject(string name, params Type[] components) {
		GameObject go = GameObject.Placeholder(name);
		go.SetActive(false);
		foreach (Type t in components) {
			go.AddComponent(t);
		}
		return go;
	}

	// ---- paths ----

	// The object at a path of names from a root ("MainMenu(Clone)/NewGameButton"; a leading "/" is
	// allowed): the first whose objects are all active, else the first at all. Null if there's none.
	// "Name#N" is the N-th of the same-named siblings (active or not; "Name" alone is any of them).
	public static GameObject Find(string path) {
		string[] names = path.Trim().Trim('/').Split('/');
		foreach (bool activeOnly in new bool[] { true, false }) {
			GameObject found = Walk(Engine.RootObjects(), names, 0, activeOnly);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	static GameObject Walk(IList<GameObject> siblings, string[] names, int i, bool activeOnly) {
		string name = names[i];
		int hash = name.LastIndexOf('#');
		int nth;
		if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out nth)) {
			nth = 0;
		} else {
			name = name.Substring(0, hash);
		}
		int count = 0;
		foreach (GameObject go in siblings) {
			if (go.name != name || (nth > 0 && ++count != nth) || (activeOnly && !go.activeInHierarchy)) {
				continue;
			}
			GameObject found = i == names.Length - 1 ? go : Walk(Children(go), names, i + 1, activeOnly);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	static List<GameObject> Children(GameObject go) {
		List<GameObject> children = new List<GameObject>();
		for (int c = 0; c < go.transform.childCount; c++) {
			children.Add(go.transform.GetChild(c).gameObject);
		}
		return children;
	}

	// The tk2d press on the tk2dUIItem at path, one frame (frame), then the release and click, with
	// mouse button 0 held down in Input from the press to the release; a hover on another item ends,
	// as the pointer has left it. Null when it went through, else what went wrong. GetComponents, not
	// GetComponent: a placeholder would add what it lacks.
	public static string Click(string path, Action frame) {
		GameObject go = Find(path);
		if (go == null) {
			return "no object at " + path;
		}
		tk2dUIItem[] items = go.GetComponents<tk2dUIItem>();
		if (items.Length == 0) {
			return path + " has no tk2dUIItem";
		}
		if (items[0] != tk2dUIItem.hoverItem) {
			tk2dUIItem.SimulateHover(null);
		}
		if (!items[0].SimulatePress()) {
			return path + " can't be pressed (inactive, disabled or already pressed)";
		}
		Input.SetMouseButton(0, true);
		frame();
		Input.SetMouseButton(0, false);
		if (!items[0].SimulateRelease()) {
			return path + " was no longer pressed";
		}
		return null;
	}

	// The path Find takes back to go.
	public static string PathOf(GameObject go) {
		string path = NameOf(go);
		for (Transform t = go.transform.parent; t != null; t = t.parent) {
			path = NameOf(t.gameObject) + "/" + path;
		}
		return path;
	}

	// The object's name, with "#N" when it is the N-th (N > 1) of its siblings to have that name.
	public static string NameOf(GameObject go) {
		Transform parent = go.transform.parent;
		int nth = 0;
		foreach (GameObject sibling in parent == null ? (IList<GameObject>)Engine.RootObjects() : Children(parent.gameObject)) {
			if (sibling.name == go.name) {
				nth++;
			}
			if (ReferenceEquals(sibling, go)) {
				break;
			}
		}
		return go.name + (nth > 1 ? "#" + nth : "");
	}

	// The objects to list: the one at the path, or every active root.
	public static List<GameObject> Tops(string path) {
		List<GameObject> tops = new List<GameObject>();
		if (path.Length > 0) {
			GameObject go = Find(path);
			if (go != null) {
				tops.Add(go);
			}
			return tops;
		}
		foreach (GameObject root in Engine.RootObjects()) {
			if (root.activeInHierarchy) {
				tops.Add(root);
			}
		}
		return tops;
	}
}
