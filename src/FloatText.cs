using UnityEngine;

/// <summary>
/// Text that rises from a point on the floor and fades, such as the money paid or earned there.
/// It destroys itself when its tween ends.
/// </summary>
public class FloatText : BigPharmaBase {

	private const float RISE = 1f;
	private const float DURATION = 1.5f;

	private tk2dTextMesh _text = null;
	public tk2dTextMesh text {
		get {
			if (_text == null) {
				_text = GetComponent<tk2dTextMesh>();
			}
			return _text;
		}
	}

	/// <summary>
	/// delay is in seconds, so several popups from one action can come one after another.
	/// </summary>
	public void Init(string s, Color color, float delay = 0) {
		text.text = s;
		text.color = color;
		Go.to(transform, DURATION, new GoTweenConfig().position(Vector3.up * RISE, true).setEaseType(GoEaseType.QuadOut).setDelay(delay).onComplete(t => {
			Destroy(gameObject);
		}));
	}

	/// <summary>
	/// Used when the scene is torn down, so no tween is left pointing at a destroyed object.
	/// </summary>
	public void StopTweenAndDestroy() {
		RemoveTweens();
		Destroy(gameObject);
	}
}
