// Stand-in for the GoKit tween library: Go, the tween manager. As in GoKit, a hidden GameObject
// carries the Go component, whose Update advances every live tween by Time.deltaTime.
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour {
	static Go _instance;
	static readonly List<GoTween> _tweens = new List<GoTween>();

	static void ensureRunner() {
		if (_instance == null) {
			// A new runner starts with no tweens: any left belong to a runner that is gone.
			_tweens.Clear();
			GameObject go = new GameObject("GoKit");
			go.hideFlags = HideFlags.HideAndDontSave;
			_instance = go.AddComponent<Go>();
		}
	}

	// Tweens target's properties from their current values to the config's values.
	public static GoTween to(object target, float duration, GoTweenConfig config) {
		return addTween(new GoTween(target, duration, config, config.isFrom));
	}

	// Tweens target's properties from the config's values back to their current values.
	public static GoTween from(object target, float duration, GoTweenConfig config) {
		return addTween(new GoTween(target, duration, config, true));
	}

	static GoTween addTween(GoTween tween) {
		ensureRunner();
		_tweens.Add(tween);
		return tween;
	}

	// Stops every tween on target where it is; their completion handlers are not called.
	public static void killAllTweensWithTarget(object target) {
		_tweens.RemoveAll(t => Equals(t.target, target));
	}

	void Update() {
		float deltaTime = Time.deltaTime;
		foreach (GoTween tween in _tweens.ToArray()) {
			if (!_tweens.Contains(tween)) {
				continue;
			}
			// A tween whose target was destroyed just stops.
			if (tween.target is Object && (Object)tween.target == null) {
				_tweens.Remove(tween);
				continue;
			}
			if (tween.update(deltaTime)) {
				_tweens.Remove(tween);
				tween.complete();
			}
		}
	}
}
