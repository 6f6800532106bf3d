// Stand-in for 2D Toolkit (tk2d): tk2dUIItem, a UI button's events. tk2d's UI manager raises them
// from the mouse; here SimulatePress and SimulateRelease raise the press and click events in the same
// order, and SimulateHover the hover events (the console Player and tests call these). Id is the
// mouse button (0 left, 1 right).
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour {
	public event Action OnDown;
	public event Action OnClick;
	public event Action OnRelease;
	public event Action OnHoverOver;
	public event Action OnHoverOut;
	public event Action<int> OnDownWithId;
	public event Action<int> OnUpWithId;
	public event Action<int> OnClickWithId;

	bool isPressed;

	// The item under the pointer, as tk2d's UI manager keeps it for the hover events.
	public static tk2dUIItem hoverItem { get; private set; }

	// Makes another item this one's parent (as if it were above it in the hierarchy). Events don't
	// pass on to parents here, so nothing is kept.
	public void ManuallySetParent(tk2dUIItem newParentUIItem) {
	}

	// The pointer can reach the item only while it is active and enabled and its collider, if it
	// has one, is enabled.
	public bool IsReachable {
		get {
			if (!isActiveAndEnabled) {
				return false;
			}
			Collider c = collider;
			return c == null || c.enabled;
		}
	}

	// Button id goes down on the item: OnDown, then OnDownWithId. False if the item can't be reached
	// or is already pressed.
	public bool SimulatePress(int id = 0) {
		if (!IsReachable || isPressed) {
			return false;
		}
		isPressed = true;
		tk2dUIManager.Instance.PressedUIItem = this;
		if (OnDown != null) {
			OnDown();
		}
		if (OnDownWithId != null) {
			OnDownWithId(id);
		}
		return true;
	}

	// Button id comes up over the item: OnRelease, OnUpWithId, then the click (OnClick,
	// OnClickWithId). False if the item wasn't pressed.
	public bool SimulateRelease(int id = 0) {
		if (!isPressed) {
			return false;
		}
		isPressed = false;
		if (tk2dUIManager.Instance.PressedUIItem == this) {
			tk2dUIManager.Instance.PressedUIItem = null;
		}
		if (OnRelease != null) {
			OnRelease();
		}
		if (OnUpWithId != null) {
			OnUpWithId(id);
		}
		if (OnClick != null) {
			OnClick();
		}
		if (OnClickWithId != null) {
			OnClickWithId(id);
		}
		return true;
	}

	// The pointer moves onto item (null: off every item): the item it leaves gets OnHoverOut, then
	// item gets OnHoverOver. False if item can't be reached.
	public static bool SimulateHover(tk2dUIItem item) {
		if (item != null && !item.IsReachable) {
			return false;
		}
		if (item == hoverItem) {
			return true;
		}
		tk2dUIItem left = hoverItem;
		hoverItem = item;
		if (left != null && left.OnHoverOut != null) {
			left.OnHoverOut();
		}
		if (item != null && item.OnHoverOver != null) {
			item.OnHoverOver();
		}
		return true;
	}
}
