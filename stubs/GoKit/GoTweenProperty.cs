// Stand-in for the GoKit tween library: the tweened properties (a Transform's position,
// localPosition and localScale; a named float or Color property of any target, by reflection).
// The config holds one of each as asked for; every tween works on its own copy.
using System;
using System.Reflection;
using UnityEngine;

internal abstract class GoTweenProperty {
	internal GoTweenProperty copy() {
		return (GoTweenProperty)MemberwiseClone();
	}

	// Reads the current value and works out where the tween starts and ends.
	internal abstract void prepare(object target, bool isFrom);

	// Sets the value at eased time t (0 start, 1 end).
	internal abstract void tick(object target, float t);
}

// A value of type T tweened from the current one to the given one (to the current one from the
// given one when isFrom); a relative given value is added to the current one.
internal abstract class GoTweenProperty<T> : GoTweenProperty {
	readonly T value;
	readonly bool isRelative;
	T start;
	T end;

	protected GoTweenProperty(T value, bool isRelative) {
		this.value = value;
		this.isRelative = isRelative;
	}

	protected abstract T read(object target);
	protected abstract void write(object target, T v);
	protected abstract T add(T a, T b);
	protected abstract T lerp(T a, T b, float t);

	internal override void prepare(object target, bool isFrom) {
		T current = read(target);
		T given = isRelative ? add(current, value) : value;
		start = isFrom ? given : current;
		end = isFrom ? current : given;
	}

	internal override void tick(object target, float t) {
		write(target, lerp(start, end, t));
	}
}

internal sealed class GoVector3TweenProperty : GoTweenProperty<Vector3> {
	internal enum Kind { Position, LocalPosition, Scale }

	readonly Kind kind;

	internal GoVector3TweenProperty(Kind kind, Vector3 value, bool isRelative) : base(value, isRelative) {
		this.kind = kind;
	}

	protected override Vector3 read(object target) {
		Transform t = (Transform)target;
		switch (kind) {
		case Kind.Position:
			return t.position;
		case Kind.LocalPosition:
			return t.localPosition;
		default:
			return t.localScale;
		}
	}

	protected override void write(object target, Vector3 v) {
		Transform t = (Transform)target;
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

	protected override Vector3 add(Vector3 a, Vector3 b) {
		return a + b;
	}

	protected override Vector3 lerp(Vector3 a, Vector3 b, float t) {
		return a + (b - a) * t;
	}
}

// A named member of the target read and written by reflection (a property or a field).
internal abstract class GoNamedTweenProperty<T> : GoTweenProperty<T> {
	readonly string propertyName;

	protected GoNamedTweenProperty(string propertyName, T value, bool isRelative) : base(value, isRelative) {
		this.propertyName = propertyName;
	}

	const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	protected override T read(object target) {
		PropertyInfo p = target.GetType().GetProperty(propertyName, FLAGS);
		if (p != null) {
			return (T)p.GetValue(target, null);
		}
		return (T)target.GetType().GetField(propertyName, FLAGS).GetValue(target);
	}

	protected override void write(object target, T v) {
		PropertyInfo p = target.GetType().GetProperty(propertyName, FLAGS);
		if (p != null) {
			p.SetValue(target, v, null);
		} else {
			target.GetType().GetField(propertyName, FLAGS).SetValue(target, v);
		}
	}
}

internal sealed class GoFloatTweenProperty : GoNamedTweenProperty<float> {
	internal GoFloatTweenProperty(string propertyName, float value, bool isRelative) : base(propertyName, value, isRelative) {
	}

	protected override float add(float a, float b) {
		return a + b;
	}

	protected override float lerp(float a, float b, float t) {
		return a + (b - a) * t;
	}
}

internal sealed class GoColorTweenProperty : GoNamedTweenProperty<Color> {
	internal GoColorTweenProperty(string propertyName, Color value, bool isRelative) : base(propertyName, value, isRelative) {
	}

	protected override Color add(Color a, Color b) {
		return a + b;
	}

	protected override Color lerp(Color a, Color b, float t) {
		return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
	}
}
