using UnityEngine;

/// <summary>
/// Base of a scene-wide singleton component. The instance is found in the scene on first access and
/// kept from then on, so the subclass keeps its own Awake.
/// </summary>
public class SingletonPrefab<T> : MonoBehaviour where T : MonoBehaviour {

	private static T _instance = null;

	public static T instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<T>();
			}
			return _instance;
		}
	}
}
