// The host program standing in for the engine's player: it loads the first scene (PlayerScene),
// plays frames at a fixed 1/60 s through the engine stand-in, and feeds it input from commands read
// on standard input, one a line (blank lines and lines starting with # are skipped):
//   frames N          play N frames
//   click PATH        tk2d press on the tk2dUIItem at PATH, a frame, then release and click
//   key NAME          a KeyCode (F4, Escape, A, Alpha1...): down for one frame, up the next
//   mouse X Y         Input.mousePosition, in pixels (it starts at the screen's centre)
//   press B           mouse button B (0 left, 1 right, 2 middle) goes down
//   release B         mouse button B comes up
//   type PATH TEXT    the tk2dUITextInput at PATH gets TEXT (the rest of the line), as if typed
//   show [PATH]       every active tk2dTextMesh under PATH (or every root), with its path and text;
//                     without PATH, then what OnGUI drew in the last frame (GUI.Label, GUI.Box)
//   tree [PATH]       the active objects under PATH (or every root) and their components, indented;
//                     a sprite's name follows it in quotes
//   add PATH TYPE     adds a component of the named type to the object at PATH, as a prefab would
//                     (its public arrays and lists empty, not null)
//   define TYPE       runs a *Generator's Define as the editor would and prints what it defined
// PATH is a path of object names from a root ("MainMenu(Clone)/NewGameButton"); put it in double
// quotes when a name has a space. Each command is echoed ("> ..."); in tree a "*" marks a blank
// placeholder. At the end of input 60 more frames are played. An exception is printed and play goes
// on, as in the engine; the program stops early when the game calls Application.Quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

static class PlayerProgram {
	const int FRAMES_AT_END = 60;

	static int Main(string[] args) {
		PlayerScene.Load();
		string line;
		while ((line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) {
				continue;
			}
			Console.WriteLine("> " + line);
			try {
				Run(line);
			} catch (Exception e) {
				Debug.LogException(e);
			}
			if (Application.quitRequested) {
				return 0;
			}
		}
		Frames(FRAMES_AT_END);
		return 0;
	}

	static void Run(string line) {
		int space = line.IndexOf(' ');
		string command = space < 0 ? line : line.Substring(0, space);
		string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
		switch (command) {
			case "frames":
				Frames(int.Parse(rest, CultureInfo.InvariantCulture));
				break;
			case "click":
				Click(Unquote(rest));
				break;
			case "key":
				Key(rest);
				break;
			case "mouse":
				string[] xy = rest.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (xy.Length != 2) {
					Error("usage: mouse X Y");
					break;
				}
				Input.mousePosition = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture),
					float.Parse(xy[1], CultureInfo.InvariantCulture), 0f);
				break;
			case "press":
				Input.SetMouseButton(int.Parse(rest, CultureInfo.InvariantCulture), true);
				break;
			case "release":
				Input.SetMouseButton(int.Parse(rest, CultureInfo.InvariantCulture), false);
				break;
			case "type":
				TypeText(rest);
				break;
			case "show":
				foreach (GameObject top in Tops(rest)) {
					Show(top);
				}
				if (rest.Length == 0) {
					foreach (string drawn in GUI.drawn) {
						Console.WriteLine(drawn);
					}
				}
				break;
			case "tree":
				foreach (GameObject top in Tops(rest)) {
					Tree(top, "");
				}
				break;
			case "add":
				Add(rest);
				break;
			case "define":
				Define(rest);
				break;
			default:
				Error("unknown command: " + command);
				break;
		}
	}

	static void Error(string message) {
		Console.WriteLine("Player error: " + message);
	}

	// Stops when the game quits.
	static void Frames(int n) {
		for (int i = 0; i < n && !Application.quitRequested; i++) {
			Engine.Frame();
		}
	}

	static string Unquote(string s) {
		s = s.Trim();
		if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') {
			return s.Substring(1, s.Length - 2);
		}
		return s;
	}

	// Splits off the first argument (quoted, or up to the first space).
	static string FirstArgument(string s, out string rest) {
		s = s.Trim();
		int end;
		string first;
		if (s.StartsWith("\"")) {
			end = s.IndexOf('"', 1);
			if (end < 0) {
				end = s.Length;
			}
			first = s.Substring(1, end - 1);
			end++;
		} else {
			end = s.IndexOf(' ');
			if (end < 0) {
				end = s.Length;
			}
			first = s.Substring(0, end);
		}
		rest = end >= s.Length ? "" : s.Substring(end).TrimStart();
		return first;
	}

	static GameObject Find(string path) {
		GameObject go = PlayerScene.Find(path);
		if (go == null) {
			Error("no object at " + path);
		}
		return go;
	}

	static List<GameObject> Tops(string path) {
		path = Unquote(path);
		List<GameObject> tops = PlayerScene.Tops(path);
		if (tops.Count == 0 && path.Length > 0) {
			Error("no object at " + path);
		}
		return tops;
	}

	// GetComponents, not GetComponent: a placeholder would add what it lacks.
	static T ComponentAt<T>(string path) where T : Component {
		GameObject go = Find(path);
		if (go == null) {
			return null;
		}
		T[] found = go.GetComponents<T>();
		if (found.Length == 0) {
			Error(path + " has no " + typeof(T).Name);
			return null;
		}
		return found[0];
	}

	static void Click(string path) {
		string error = PlayerScene.Click(path, () => Frames(1));
		if (error != null) {
			Error(error);
		}
	}

	static void Key(string name) {
		KeyCode key;
		int number;
		if (int.TryParse(name, out number) || !Enum.TryParse<KeyCode>(name, true, out key)) {
			Error("unknown key " + name + " (a KeyCode name: F4, Escape, A, Alpha1, ...)");
			return;
		}
		Input.SetKey(key, true);
		Frames(1);
		Input.SetKey(key, false);
		Frames(1);
	}

	static void TypeText(string args) {
		string text;
		string path = FirstArgument(args, out text);
		tk2dUITextInput input = ComponentAt<tk2dUITextInput>(path);
		if (input != null) {
			input.Text = Unquote(text);
		}
	}

	static void Add(string args) {
		args = args.Trim();
		int space = args.LastIndexOf(' ');
		if (space < 0) {
			Error("usage: add PATH TYPE");
			return;
		}
		string path = Unquote(args.Substring(0, space));
		string typeName = args.Substring(space + 1);
		System.Type type = PlayerScene.FindType(typeName);
		if (type == null || !typeof(Component).IsAssignableFrom(type)) {
			Error("no component type " + typeName);
			return;
		}
		GameObject go = Find(path);
		if (go != null) {
			go.AddComponent(type, true);
		}
	}

	static void Define(string typeName) {
		// Loads the game's assembly, where RunDefine looks.
		System.Type type = PlayerScene.FindType(typeName);
		tk2dDataDefinition definition = type != null && typeof(tk2dDataDefinition).IsAssignableFrom(type)
			? tk2dDataDefinition.RunDefine(type) : tk2dDataDefinition.RunDefine(typeName);
		if (definition == null) {
			Error("no definition type " + typeName);
			return;
		}
		Console.Write(definition.Describe());
	}

	static void Show(GameObject go) {
		if (!go.activeInHierarchy) {
			return;
		}
		foreach (tk2dTextMesh mesh in go.GetComponents<tk2dTextMesh>()) {
			Console.WriteLine(PlayerScene.PathOf(go) + ": \"" + Escape(mesh.text) + "\"");
		}
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++) {
			Show(t.GetChild(i).gameObject);
		}
	}

	static string Escape(string s) {
		return s == null ? "" : s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "").Replace("\"", "\\\"");
	}

	static void Tree(GameObject go, string indent) {
		if (!go.activeInHierarchy) {
			return;
		}
		List<string> names = new List<string>();
		foreach (Component c in go.GetComponents<Component>()) {
			if (c is Transform) {
				continue;
			}
			Behaviour b = c as Behaviour;
			tk2dBaseSprite sprite = c as tk2dBaseSprite;
			names.Add(c.GetType().Name + (sprite != null && sprite.spriteName != null ? " \"" + sprite.spriteName + "\"" : "")
				+ (b != null && !b.enabled ? " (disabled)" : ""));
		}
		Console.WriteLine(indent + go.name + (go.isPlaceholder ? " *" : "") + " [" + string.Join(", ", names) + "]");
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++) {
			Tree(t.GetChild(i).gameObject, indent + "  ");
		}
	}
}
