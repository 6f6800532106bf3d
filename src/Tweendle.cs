using UnityEngine;

/// <summary>
/// A tween recipe kept once and played on any transform: the config holds the properties and ease,
/// PlayTween picks the target and duration. timeScale stretches every duration it is played with.
/// </summary>
public class Tweendle {
	private GoTweenConfig config;
	private float timeScale;

	public Tweendle(GoTweenConfig config) : this(config, 1f) {
	}

	public Tweendle(GoTweenConfig config, float timeScale) {
		this.config = config;
		this.timeScale = timeScale;
	}

	public GoTween PlayTween(Transform target, float duration) {
		return Go.to(target, duration * timeScale, config);
	}
}
