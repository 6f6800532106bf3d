using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fades every sprite and text mesh under this object together. FadeIn shows the object and brings
/// it to full alpha; FadeOut brings it to zero and then deactivates it, so activeSelf tells whether
/// the object is showing (the transition screen relies on this). The callback runs when the fade
/// ends, after an optional delay before it starts.
/// </summary>
public class Fader : BigPharmaBase {
	public const float DEFAULT_DURATION = 0.3f;

	private float _alpha = 1f;
	private GoTween tween;
	private Dictionary<Object, float> baseAlphas = new Dictionary<Object, float>();

	/// <summary>
	/// Tweened by name through floatProp. Each child keeps its own alpha as the full value, so a
	/// half-transparent sprite stays half-transparent at alpha 1.
	/// </summary>
	public float alpha {
		get {
			return _alpha;
		}
		set {
			float old = _alpha;
			_alpha = value;
			foreach (tk2dBaseSprite sprite in GetComponentsInChildren<tk2dBaseSprite>()) {
				Color c = sprite.color;
				c.a = GetBaseAlpha(sprite, c.a, old) * _alpha;
				sprite.color = c;
			}
			foreach (tk2dTextMesh textMesh in GetComponentsInChildren<tk2dTextMesh>()) {
				Color c = textMesh.color;
				c.a = GetBaseAlpha(textMesh, c.a, old) * _alpha;
				textMesh.color = c;
			}
		}
	}

	/// <summary>
	/// current is the alpha the object shows at fade level level.
	/// </summary>
	private float GetBaseAlpha(Object o, float current, float level) {
		if (!baseAlphas.ContainsKey(o)) {
			// First seen at that fade level, so its full alpha is what it would be at 1.
			baseAlphas[o] = level > 0f ? Mathf.Min(1f, current / level) : 1f;
		}
		return baseAlphas[o];
	}

	public void FadeIn() {
		FadeIn(DEFAULT_DURATION, null, 0f);
	}

	public void FadeIn(Callback callback) {
		FadeIn(DEFAULT_DURATION, callback, 0f);
	}

	public void FadeIn(float duration, Callback callback = null, float delay = 0f) {
		StopTween();
		// A hidden object starts from transparent; one that is fading out turns back from where it is.
		if (!gameObject.activeSelf) {
			alpha = 0f;
		}
		gameObject.SetActive(true);
		Fade(1f, duration, delay, callback);
	}

	public void FadeOut() {
		FadeOut(DEFAULT_DURATION, null, 0f);
	}

	public void FadeOut(Callback callback) {
		FadeOut(DEFAULT_DURATION, callback, 0f);
	}

	public void FadeOut(float duration, Callback callback = null, float delay = 0f) {
		StopTween();
		if (!gameObject.activeSelf) {
			if (callback != null) {
				callback();
			}
			return;
		}
		Fade(0f, duration, delay, delegate {
			gameObject.SetActive(false);
			if (callback != null) {
				callback();
			}
		});
	}

	private void Fade(float to, float duration, float delay, Callback callback) {
		if (duration <= 0f && delay <= 0f) {
			alpha = to;
			if (callback != null) {
				callback();
			}
			return;
		}
		GoTween t = Go.to(this, Mathf.Max(duration, 0.0001f), new GoTweenConfig().floatProp("alpha", to).setDelay(delay).setEaseType(GoEaseType.QuadInOut));
		tween = t;
		t.setOnCompleteHandler(delegate(AbstractGoTween done) {
			// A newer fade replaced this one, so its ending is not ours to run.
			if (tween != t) {
				return;
			}
			tween = null;
			if (callback != null) {
				callback();
			}
		});
	}

	private void StopTween() {
		if (tween != null) {
			tween = null;
			Go.killAllTweensWithTarget(this);
		}
	}
}
