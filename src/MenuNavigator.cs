using UnityEngine;

/// <summary>
/// Holds the pages of a menu and shows one at a time. Switching waits for the current page to fade
/// out before the next appears.
/// </summary>
public class MenuNavigator : BigPharmaBase {
	public MenuAppear current;

	public void SwitchToMenu(MenuAppear menu) {
		if (current == menu && menu.visible) {
			return;
		}
		MenuAppear old = current;
		current = menu;
		if (old != null && old.visible) {
			old.Disappear(delegate {
				if (current == menu) {
					menu.Appear();
				}
			});
		} else {
			menu.Appear();
		}
	}

	/// <summary>
	/// Fades the current page out and leaves none showing, for when a dialog takes the screen.
	/// </summary>
	public void HideAll() {
		if (current != null && current.visible) {
			current.Disappear(null);
		}
		current = null;
	}
}
