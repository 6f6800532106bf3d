using UnityEngine;
using System;

/// <summary>
/// A tab (ingredients, research, cures) that sits at GameGUI.BEHIND_CAMERA until slid in; its
/// chart then drops in from above, and rises out again when the tab slides out.
/// </summary>
public abstract class SlidingTab : BigPharmaBase, Slideable {
	private const float SLIDE_TIME = 0.35f;
	private static Vector3 SLIDE_OFFSET = new Vector3(0, 2f, 0);

	/// <summary>
	/// The chart that moves in the slides.
	/// </summary>
	protected abstract Transform slider { get; }

	/// <summary>
	/// Refreshes the chart before it shows.
	/// </summary>
	protected abstract void UpdateValues();

	/// <summary>
	/// Hides the hover panel the tab may have left open.
	/// </summary>
	protected abstract void HidePanels();

	public void SlideIn(Action callback) {
		transform.position = GameGUI.IN_VIEW;
		UpdateValues();
		if (backbone.store.globalSave.IsInstantTransition()) {
			return;
		}
		GoTweenConfig config = new GoTweenConfig().position(SLIDE_OFFSET, true).setEaseType(GoEaseType.CubicOut);
		config.onComplete((t) => {
			if (callback != null) {
				callback();
			}
		});
		Go.from(slider, SLIDE_TIME, config);
	}

	public void SlideOut(Action callback) {
		HidePanels();
		if (backbone.store.globalSave.IsInstantTransition()) {
			transform.position = GameGUI.BEHIND_CAMERA;
			return;
		}
		Vector3 start = slider.localPosition;
		GoTweenConfig config = new GoTweenConfig().position(SLIDE_OFFSET, true).setEaseType(GoEaseType.CubicIn);
		config.onComplete((t) => {
			transform.position = GameGUI.BEHIND_CAMERA;
			slider.localPosition = start;
			if (callback != null) {
				callback();
			}
		});
		Go.to(slider, SLIDE_TIME, config);
	}

	public void OnRemove() {
		Go.killAllTweensWithTarget(slider);
	}
}
