// Stand-in for the engine (UnityEngine): the immediate-mode GUI, which draws nothing here.
namespace UnityEngine {
	public static class GUI {
		public static void Label(Rect position, string text) {
		}

		public static void Box(Rect position, string text) {
		}
	}
}
