// Stand-in for the engine (UnityEngine): the immediate-mode GUI, which draws nothing here.
using System;

namespace UnityEngine {
	public class GUIContent {
		public string text;
		public Texture image;
		public string tooltip;

		public GUIContent() {
		}

		public GUIContent(string text) {
			this.text = text;
		}
	}

	public class GUIStyle {
		public int fontSize;
		public bool wordWrap;
		public bool richText = true;
		public string name = "";

		public GUIStyle() {
		}

		public GUIStyle(GUIStyle other) {
			fontSize = other.fontSize;
			wordWrap = other.wordWrap;
			richText = other.richText;
			name = other.name;
		}
	}

	public class GUISkin : Object {
		public GUIStyle label = new GUIStyle();
		public GUIStyle box = new GUIStyle();
		public GUIStyle button = new GUIStyle();
	}

	public static class GUI {
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static int depth { get; set; }
		public static bool enabled { get; set; } = true;
		public static GUISkin skin { get; set; } = new GUISkin();

		public static void Label(Rect position, string text) {
		}

		public static void Label(Rect position, string text, GUIStyle style) {
		}

		public static void Label(Rect position, GUIContent content) {
		}

		public static void Box(Rect position, string text) {
		}

		public static void Box(Rect position, string text, GUIStyle style) {
		}

		public static bool Button(Rect position, string text) {
			return false;
		}

		public static string TextField(Rect position, string text) {
			return text;
		}

		public static void DrawTexture(Rect position, Texture image) {
		}
	}

	public static class GUILayout {
		public static void Label(string text, params object[] options) {
		}

		public static bool Button(string text, params object[] options) {
			return false;
		}

		public static void BeginHorizontal(params object[] options) {
		}

		public static void EndHorizontal() {
		}

		public static void BeginVertical(params object[] options) {
		}

		public static void EndVertical() {
		}
	}
}
