// Stand-in for the engine (UnityEngine): the immediate-mode GUI. Nothing is drawn; what OnGUI drew in
// the last frame is kept in drawn (the Player's show prints it).
using System.Collections.Generic;

namespace UnityEngine {
	public static class GUI {
		public static readonly List<string> drawn = new List<string>();

		public static void Label(Rect position, string text) {
			drawn.Add("GUI.Label: " + text);
		}

		public static void Box(Rect position, string text) {
			drawn.Add("GUI.Box: " + text);
		}
	}
}
