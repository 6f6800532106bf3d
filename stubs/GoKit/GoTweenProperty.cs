// Stand-in for the GoKit tween library: the tweened properties (a Transform's position,
// localPosition and localScale; a named float or Color property of any target, by reflection).
// The config holds one of each as asked for; every tween works on its own copy.
using System;
using System.Reflection;
using UnityEngine;

internal abstract class GoTweenProperty {
	protected readonly bool isRelative;

	protected GoTweenProperty(bool isRelative) {
		this.isRelative = isRelative;
	}

	internal GoTweenProperty copy() {
		return (GoTweenProperty)MemberwiseClone();
	}

	// Reads the current value and works out where the tween starts and ends.
	internal abstract void prepare(object target, bool isFrom);

	// Sets the value at eased time t (0 start, 1 end).
	internal abstract void tick(object target, float t);
}

internal sealed class GoVector3TweenProperty : GoTweenProperty {
	internal enum Kind { Position, LocalPosition, Scale }

	readonly Kind kind;
	readonly Vector3 value;
	Vector3 start;
	Vector3 end;

	internal GoVector3TweenProperty(Kind kind, Vector3 value, bool isRelative) : base(isRelative) {
		this.kind = kind;
		this.value = value;
	}

	Vector3 get(Transform t) {
		switch (kind) {
		case Kind.Position:
			return t.position;
		case Kind.LocalPosition:
			return t.localPosition;
		default:
			return t.localScale;
		}
	}

	void set(Transform t, Vector3 v) {
		switch (kind) {
		case Kind.Position:
			t.position = v;
			break;
		case Kind.LocalPosition:
			t.localPosition = v;
			break;
		default:
			t.localScale = v;
			break;
		}
	}

	internal override void prepare(object target, bool isFrom) {
		Vector3 current = get((Transform)target);
		Vector3 given = isRelative ? current + value : value;
		start = isFrom ? given : current;
		end = isFrom ? current : given;
	}

	internal override void tick(object target, float t) {
		set((Transform)target, start + (end - start) * t);
	}
}

// A named member of the target read and written by reflection (a property or a field).
internal abstract class GoNamedTweenProperty<T> : GoTweenProperty {
	readonly string propertyName;

	protected GoNamedTweenProperty(string propertyName, bool isRelative) : base(isRelative) {
		this.propertyName = propertyName;
	}

	const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	protected T read(object target) {
		PropertyInfo p = target.GetType().GetProperty(propertyName, FLAGS);
		if (p != null) {
			return (T)p.GetValue(target, null);
		}
		return (T)target.GetType().GetField(propertyName, FLAGS).GetValue(target);
	}

	protected void write(object target, T v) {
		PropertyInfo p = target.GetType().GetProperty(propertyName, FLAGS);
		if (p != null) {
			p.SetValue(target, v, null);
		} else {
			target.GetType().GetField(propertyName, FLAGS).SetValue(target, v);
		}
	}
}

internal sealed class GoFloatTweenProperty : GoNamedTweenProperty<float> {
	readonly float value;
	float start;
	float end;

	internal GoFloatTweenProperty(string propertyName, float value, bool isRelative) : base(propertyName, isRelative) {
		this.value = value;
	}

	internal override void prepare(object target, bool isFrom) {
		float current = read(target);
		float given = isRelative ? current + value : value;
		start = isFrom ? given : current;
		end = isFrom ? current : given;
	}

	internal override void tick(object target, float t) {
		write(target, start + (end - start) * t);
	}
}

internal sealed class GoColorTweenProperty : GoNamedTweenProperty<Color> {
	readonly Color value;
	Color start;
	Color end;

	internal GoColorTweenProperty(string propertyName, Color value, bool isRelative) : base(propertyName, isRelative) {
		this.value = value;
	}

	internal override void prepare(object target, bool isFrom) {
		Color current = read(target);
		Color given = isRelative ? current + value : value;
		start = isFrom ? given : current;
		end = isFrom ? current : given;
	}

	internal override void tick(object target, float t) {
		write(target, new Color(start.r + (end.r - start.r) * t, start.g + (end.g - start.g) * t,
			start.b + (end.b - start.b) * t, start.a + (end.a - start.a) * t));
	}
}
