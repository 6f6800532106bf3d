// Stand-in for the GoKit tween library: AbstractGoTween and GoTween, one running tween of a target's
// properties over a duration after a delay, eased, with a completion handler.
using System;
using System.Collections.Generic;

public abstract class AbstractGoTween {
	protected Action<AbstractGoTween> _onComplete;

	// Replaces the handler called when the tween finishes.
	public void setOnCompleteHandler(Action<AbstractGoTween> onComplete) {
		_onComplete = onComplete;
	}

	// Runs the tween. Go.to and Go.from start tweens running and nothing pauses one here, so
	// there is nothing to resume.
	public void play() {
	}

	internal void complete() {
		if (_onComplete != null) {
			_onComplete(this);
		}
	}
}

public class GoTween : AbstractGoTween {
	public readonly object target;
	readonly float duration;
	readonly float delay;
	readonly GoEaseType easeType;
	readonly bool isFrom;

	readonly List<GoTweenProperty> properties = new List<GoTweenProperty>();
	float elapsed;
	bool didInit;

	internal GoTween(object target, float duration, GoTweenConfig config, bool isFrom) {
		this.target = target;
		this.duration = duration;
		this.isFrom = isFrom;
		delay = config.delay;
		easeType = config.easeType;
		_onComplete = config.onCompleteHandler;
		foreach (GoTweenProperty p in config.tweenProperties) {
			properties.Add(p.copy());
		}
		// A from tween jumps to its start values at once.
		if (isFrom) {
			init();
			apply(0f);
		}
	}

	void init() {
		didInit = true;
		foreach (GoTweenProperty p in properties) {
			p.prepare(target, isFrom);
		}
	}

	void apply(float time) {
		float eased = GoEase.ease(easeType, time);
		foreach (GoTweenProperty p in properties) {
			p.tick(target, eased);
		}
	}

	// Advances the tween; true once it has reached its end.
	internal bool update(float deltaTime) {
		elapsed += deltaTime;
		if (elapsed < delay) {
			return false;
		}
		if (!didInit) {
			init();
		}
		float time = duration <= 0f ? 1f : Math.Min(1f, (elapsed - delay) / duration);
		apply(time);
		return time >= 1f;
	}
}
