using UnityEngine;
using System;

/// <summary>
/// The clickable part of a button that floats over the factory floor (drawn by the world GUI
/// camera). OnClick runs the one callback set through SetCallback.
/// </summary>
public class WorldButton : BigPharmaBase {

	private Action callback;

	private tk2dUIItem _uiItem = null;
	public tk2dUIItem uiItem {
		get {
			if (_uiItem == null) {
				_uiItem = GetComponent<tk2dUIItem>();
				_uiItem.OnClick += OnClick;
			}
			return _uiItem;
		}
	}

	public void SetCallback(Action callback) {
		// Touching uiItem hooks the click the first time.
		if (uiItem != null) {
			this.callback = callback;
		}
	}

	private void OnClick() {
		if (callback != null) {
			callback();
		}
	}

	/// <summary>
	/// Called before the button's object goes: stops its tweens and drops the callback, so a click
	/// in the same frame does nothing.
	/// </summary>
	public void OnRemove() {
		callback = null;
		RemoveTweens();
	}
}
