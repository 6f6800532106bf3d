// Stand-in for the GoKit tween library: GoTweenConfig, the chained description of a tween (which
// properties go to which values, easing, delay, from or to, completion handler).
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig {
	internal readonly List<GoTweenProperty> tweenProperties = new List<GoTweenProperty>();
	internal float delay;
	internal GoEaseType easeType = GoEaseType.Linear;
	internal bool isFrom;
	internal Action<AbstractGoTween> onCompleteHandler;

	// Transform.position; relative adds endValue to the start.
	public GoTweenConfig position(Vector3 endValue, bool isRelative = false) {
		tweenProperties.Add(new GoVector3TweenProperty(GoVector3TweenProperty.Kind.Position, endValue, isRelative));
		return this;
	}

	// Transform.localPosition.
	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) {
		tweenProperties.Add(new GoVector3TweenProperty(GoVector3TweenProperty.Kind.LocalPosition, endValue, isRelative));
		return this;
	}

	// Transform.localScale.
	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) {
		tweenProperties.Add(new GoVector3TweenProperty(GoVector3TweenProperty.Kind.Scale, endValue, isRelative));
		return this;
	}

	// A float property or field of the target, by name.
	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) {
		tweenProperties.Add(new GoFloatTweenProperty(propertyName, endValue, isRelative));
		return this;
	}

	// A Color property or field of the target, by name.
	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) {
		tweenProperties.Add(new GoColorTweenProperty(propertyName, endValue, isRelative));
		return this;
	}

	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) {
		onCompleteHandler = onComplete;
		return this;
	}

	public GoTweenConfig setEaseType(GoEaseType easeType) {
		this.easeType = easeType;
		return this;
	}

	public GoTweenConfig setDelay(float seconds) {
		delay = seconds;
		return this;
	}

	// The tween runs from the given values back to the current ones.
	public GoTweenConfig setIsFrom() {
		isFrom = true;
		return this;
	}
}
