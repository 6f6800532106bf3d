/*
 * Destroys its object on enable unless the DEBUG SHOW_ALPHA_LABEL setting (default true) is set;
 * otherwise adds TextToRes font scaling.
 */
using UnityEngine;

public class AlphaText : BigPharmaBase {

	void OnEnable () {
		if (!SingletonPrefab<Backbone>.instance.store.GetBoolSetting("DEBUG", "SHOW_ALPHA_LABEL", true))
		{
			Object.Destroy(gameObject);
		}
		else
		{
			gameObject.AddComponent<TextToRes>();
		}
	}
}
