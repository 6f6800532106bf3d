using UnityEngine;

/// <summary>
/// The loading screen. Its components (text, progress bar, patch buttons) come from their own
/// prefab and sit in container. StartLoadProcess reads the global save, mods and strings, then
/// hands on to Backbone.LoadGame, which reports progress back through SetProgress.
/// </summary>
public class SplashScreen : BigPharmaBase {
	private Fader _components = null;
	public Fader components {
		get {
			if (_components == null) {
				_components = backbone.CreateSplashScreenComponents();
				_components.transform.parent = transform;
				_components.transform.localPosition = Vector3.zero;
			}
			return _components;
		}
	}

	public Transform container {
		get {
			return components.transform;
		}
	}

	private Transform _bar = null;
	public Transform bar {
		get {
			if (_bar == null) {
				_bar = container.Find("Bar");
			}
			return _bar;
		}
	}

	private tk2dTextMesh _text = null;
	public tk2dTextMesh text {
		get {
			if (_text == null) {
				_text = container.Find("Text").GetComponent<tk2dTextMesh>();
			}
			return _text;
		}
	}

	/// <summary>
	/// The global save names the mod, and the strings must come from that mod, so the order is
	/// fixed. A mod failure while loading strings restarts the game and stops here.
	/// </summary>
	public void StartLoadProcess() {
		backbone.store.LoadGlobalSaveAndCheckForMods();
		if (!backbone.store.LoadStrings()) {
			return;
		}
		backbone.InitialiseFontReferences();

		components.FadeIn(0.2f);
		text.text = SS("&loading>");
		SetProgress(0f);

		backbone.LoadGame();
	}

	/// <summary>
	/// p runs from 0 to 1 and stretches the bar from its left edge.
	/// </summary>
	public void SetProgress(float p) {
		bar.localScale = new Vector3(Mathf.Clamp01(p), 1f, 1f);
	}
}
