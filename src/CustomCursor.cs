using UnityEngine;

/// <summary>
/// The game's own mouse pointer, on unless the customCursor setting is "off".
/// </summary>
public class CustomCursor : MonoBehaviour {

	public Texture2D cursorTexture;
	public Vector2 hotspot = Vector2.zero;

	public void UpdateCursor() {
		if (SingletonPrefab<Backbone>.instance.store.globalSave.customCursor == "off") {
			Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
		} else {
			Cursor.SetCursor(cursorTexture, hotspot, CursorMode.Auto);
		}
	}
}
