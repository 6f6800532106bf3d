// The host program standing in for the engine's player: it loads the first scene (PlayerScene),
// plays frames at a fixed 1/60 s through the engine stand-in, and feeds it input from commands read
// on standard input, one a line (blank lines and lines starting with # are skipped):
//   frames N          play N frames
//   click PATH        tk2d press on the tk2dUIItem at PATH, a frame, then release and click; mouse
//                     button 0 is held down in Input from the press to the release
//   hover PATH        the pointer moves onto the tk2dUIItem at PATH: the item it leaves gets tk2d's
//                     hover-out, this one hover-over (click elsewhere, mouse and floor end a hover)
//   key NAME          a KeyCode (F4, Escape, A, Alpha1...): down for one frame, up the next; keys
//                     joined by "+" are held together (LeftControl+LeftShift+E)
//   mouse X Y         Input.mousePosition, in pixels (it starts at the screen's centre)
//   floor M N         the mouse over floor point (M, N), through the game camera
//   press B           mouse button B (0 left, 1 right, 2 middle) goes down
//   release B         mouse button B comes up
//   wheel N           the mouse wheel turns N notches (positive away from the user) in one frame
//   type PATH TEXT    the tk2dUITextInput at PATH gets TEXT (the rest of the line), as if typed
//   show [PATH]       every active tk2dTextMesh under PATH (or every root), with its path and text;
//                     without PATH, then what OnGUI drew in the last frame (GUI.Label, GUI.Box)
//   tree [PATH]       the active objects under PATH (or every root) and their components, indented;
//                     a sprite's name follows it in quotes
//   add PATH TYPE     adds a component of the named type to the object at PATH, as a prefab would
//                     (its public arrays and lists empty, not null)
//   define TYPE       runs a *Generator's Define as the editor would and prints what it defined
// PATH is a path of object names from a root ("MainMenu(Clone)/NewGameButton"); put it in double
// quotes when a name has a space. "Name#N" is the N-th of the siblings named Name ("Name" alone is
// the first of them that the rest of the path is found under); show and tree print them that way.
// Each command is echoed ("> ..."); in tree a "*" marks a blank placeholder. At the end of input 60
// more frames are played. An exception is printed and play goes on, as in the engine; the program
// stops early when the game calls Application.Quit.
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
				MoveMouse(new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture),
					float.Parse(xy[1], CultureInfo.InvariantCulture), 0f));
				break;
			case "floor":
				Floor(rest);
				break;
			case "hover":
				Hover(Unquote(rest));
				break;
			case "press":
				Input.SetMouseButton(int.Parse(rest, CultureInfo.InvariantCulture), true);
				break;
			case "release":
				Input.SetMouseButton(int.Parse(rest, CultureInfo.InvariantCulture), false);
				break;
			case "wheel":
				Input.SetScrollWheel(0.1f * float.Parse(rest, CultureInfo.InvariantCulture));
				Frames(1);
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

	// Keys joined by "+" are held together: down in that order one frame, up the next.
	static void Key(string names) {
		List<KeyCode> keys = new List<KeyCode>();
		foreach (string name in names.Split('+')) {
			KeyCode key;
			int number;
			if (int.TryParse(name, out number) || !Enum.TryParse<KeyCode>(name.Trim(), true, out key)) {
				Error("unknown key " + name + " (a KeyCode name: F4, Escape, A, Alpha1, ...)");
				return;
			}
			keys.Add(key);
		}
		foreach (KeyCode key in keys) {
			Input.SetKey(key, true);
		}
		Frames(1);
		foreach (KeyCode key in keys) {
			Input.SetKey(key, false);
		}
		Frames(1);
	}

	static void Hover(string path) {
		tk2dUIItem item = ComponentAt<tk2dUIItem>(path);
		if (item != null && !tk2dUIItem.SimulateHover(item)) {
			Error(path + " can't be reached (inactive or disabled)");
		}
	}

	// The pointer moves off the item it hovered, to a pixel.
	static void MoveMouse(Vector3 pixel) {
		tk2dUIItem.SimulateHover(null);
		Input.mousePosition = pixel;
	}

	// The mouse over floor point (m, n) (world x = m, z = n on the plane y = 0), through the game
	// camera that MainCamera turns the mouse back to the floor with.
	static void Floor(string args) {
		string[] mn = args.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		MainCamera main = UnityEngine.Object.FindObjectOfType<MainCamera>();
		if (mn.Length != 2) {
			Error("usage: floor M N");
		} else if (main == null) {
			Error("no game camera: the floor is there in play only");
		} else {
			MoveMouse(main.childCameras[0].camera.WorldToScreenPoint(new Vector3(float.Parse(mn[0], CultureInfo.InvariantCulture),
				0f, float.Parse(mn[1], CultureInfo.InvariantCulture))));
		}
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
		Console.WriteLine(indent + PlayerScene.NameOf(go) + (go.isPlaceholder ? " *" : "") + " [" + string.Join(", ", names) + "]");
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++) {
			Tree(t.GetChild(i).gameObject, indent + "  ");
		}
	}
}
