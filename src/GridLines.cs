using System;
using UnityEngine;

/// <summary>
/// The grid drawn behind the game screens. Each screen (tab) has its own stretch of the grid;
/// switching screens slides the grid across to that stretch.
/// </summary>
public class GridLines : BigPharmaBase
{
	/// <summary>
	/// Distance between the stretches of two neighbouring tabs.
	/// </summary>
	private const float TAB_DISTANCE = 2f;

	private tk2dSprite _sprite = null;
	public tk2dSprite sprite {
		get {
			if (_sprite == null) {
				_sprite = GetComponent<tk2dSprite>();
			}
			return _sprite;
		}
	}

	/// <summary>
	/// Slides from tab number from to tab number to, then calls onComplete.
	/// </summary>
	public void SlideFromTo(int from, int to, Action onComplete)
	{
		Go.killAllTweensWithTarget(transform);
		Vector3 start = transform.localPosition;
		start.x = -from * TAB_DISTANCE;
		transform.localPosition = start;
		Vector3 end = new Vector3(-to * TAB_DISTANCE, start.y, start.z);
		GoTweenConfig config = new GoTweenConfig().localPosition(end).setEaseType(GoEaseType.QuadInOut).setDelay(GameGUI.SLIDE_DELAY);
		config.onComplete((t) => {
			onComplete();
		});
		Go.to(transform, GameGUI.SLIDE_TIME, config);
	}
}
