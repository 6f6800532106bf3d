using UnityEngine;

/// <summary>
/// One page of the main menu. It slides in from the left while fading in, and fades out before the
/// next page appears. MenuNavigator decides which page shows.
/// </summary>
public class MenuAppear : BigPharmaBase {
	const float TIME = 0.25f;
	const float SLIDE_DISTANCE = 1f;

	private Fader _fader = null;
	public Fader fader {
		get {
			if (_fader == null) {
				_fader = GetComponent<Fader>();
			}
			return _fader;
		}
	}

	private Vector3 homePosition;
	private bool homeSet;

	public bool visible { get; private set; }

	public void Appear() {
		if (!homeSet) {
			homePosition = transform.localPosition;
			homeSet = true;
		}
		visible = true;
		Go.killAllTweensWithTarget(transform);
		transform.localPosition = homePosition;
		Go.from(transform, TIME, new GoTweenConfig().localPosition(homePosition + new Vector3(-SLIDE_DISTANCE, 0f, 0f)).setEaseType(GoEaseType.QuadOut));
		fader.FadeIn(TIME);
	}

	public void Disappear(Callback onHidden) {
		visible = false;
		fader.FadeOut(TIME, onHidden);
	}
}
