// Stand-in for the engine (UnityEngine): the mouse pointer's look (nothing is shown).
namespace UnityEngine {
	public enum CursorMode {
		Auto = 0
	}

	public static class Cursor {
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) {
		}
	}
}
