// Stand-in for 2D Toolkit (tk2d): tk2dUIItem, a UI button's events. tk2d's UI manager raises them
// from the mouse; here the Simulate* methods raise them in the same order (the console Player and
// tests call these). Id is the mouse button (0 left, 1 right).
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour {
	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;
	public event Action OnRelease;
	public event Action OnHoverOver;
	public event Action OnHoverOut;
	public event Action<int> OnDownWithId;
	public event Action<int> OnUpWithId;
	public event Action<int> OnClickWithId;

	tk2dUIItem parentUIItem;
	bool isPressed;
	bool isHoverOver;

	public bool IsPressed {
		get { return isPressed; }
	}

	// Makes another item this one's parent (as if it were above it in the hierarchy).
	public void ManuallySetParent(tk2dUIItem newParentUIItem) {
		parentUIItem = newParentUIItem;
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
		if (OnDown != null) {
			OnDown();
		}
		if (OnDownWithId != null) {
			OnDownWithId(id);
		}
		return true;
	}

	// Button id comes up over the item: OnRelease, OnUp, OnUpWithId, then the click (OnClick,
	// OnClickWithId). False if the item wasn't pressed.
	public bool SimulateRelease(int id = 0) {
		if (!isPressed) {
			return false;
		}
		isPressed = false;
		if (OnRelease != null) {
			OnRelease();
		}
		if (OnUp != null) {
			OnUp();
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

	// A press then a release with button id. False if the item can't be reached.
	public bool SimulateClick(int id = 0) {
		if (!SimulatePress(id)) {
			return false;
		}
		return SimulateRelease(id);
	}

	// The pointer moves onto the item: OnHoverOver, once until it leaves.
	public bool SimulateHoverOver() {
		if (!IsReachable || isHoverOver) {
			return false;
		}
		isHoverOver = true;
		if (OnHoverOver != null) {
			OnHoverOver();
		}
		return true;
	}

	// The pointer leaves the item: OnHoverOut.
	public bool SimulateHoverOut() {
		if (!isHoverOver) {
			return false;
		}
		isHoverOver = false;
		if (OnHoverOut != null) {
			OnHoverOut();
		}
		return true;
	}
}
