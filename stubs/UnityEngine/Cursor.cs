// Stand-in for the engine (UnityEngine): the mouse pointer's look (nothing is shown).
namespace UnityEngine {
	public enum CursorMode {
		Auto = 0, ForceSoftware = 1
	}

	public enum CursorLockMode {
		None = 0, Locked = 1, Confined = 2
	}

	public static class Cursor {
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
		/// <summary>The texture last set (null: the system pointer).</summary>
		public static Texture2D texture { get; private set; }

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) {
			Cursor.texture = texture;
		}
	}
}
