// Stand-in for the GoKit tween library: GoEaseType and the easing curves (Robert Penner's
// equations, on time 0..1).
public enum GoEaseType {
	Linear,
	QuadIn,
	QuadOut,
	QuadInOut,
	CubicIn,
	CubicOut
}

internal static class GoEase {
	// Eased progress for time t in 0..1 (0 at the start, 1 at the end).
	internal static float ease(GoEaseType type, float t) {
		switch (type) {
		case GoEaseType.QuadIn:
			return t * t;
		case GoEaseType.QuadOut:
			return -t * (t - 2f);
		case GoEaseType.QuadInOut:
			t *= 2f;
			if (t < 1f) {
				return 0.5f * t * t;
			}
			t -= 1f;
			return -0.5f * (t * (t - 2f) - 1f);
		case GoEaseType.CubicIn:
			return t * t * t;
		case GoEaseType.CubicOut:
			t -= 1f;
			return t * t * t + 1f;
		default:
			return t;
		}
	}
}
