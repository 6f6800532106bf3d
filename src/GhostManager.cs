using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of build previews. A tool asks for ghosts 0, 1, 2... each frame, then hides the ones past
/// the count it used; ghostsVisible hides or shows them all at once.
/// </summary>
public class GhostManager : BigPharmaBase {

	private List<Ghost> ghosts = new List<Ghost>();
	private int nShown = 0;

	private bool _ghostsVisible = true;
	public bool ghostsVisible {
		get {
			return _ghostsVisible;
		}
		set {
			_ghostsVisible = value;
			UpdateActive();
		}
	}

	/// <summary>
	/// Ghosts are made as needed and kept for later frames.
	/// </summary>
	public Ghost GetGhostAt(int i) {
		while (ghosts.Count <= i) {
			ghosts.Add(backbone.CreateGhost());
		}
		if (nShown <= i) {
			nShown = i + 1;
		}
		ghosts[i].gameObject.SetActive(_ghostsVisible);
		return ghosts[i];
	}

	/// <summary>
	/// Hides every ghost from index nUsed on.
	/// </summary>
	public void HideExtraGhosts(int nUsed) {
		nShown = nUsed;
		UpdateActive();
	}

	private void UpdateActive() {
		// Ghosts live in the game scene, so they may be gone already while the GUI is torn down.
		ghosts.RemoveAll(g => g == null);
		for (int i = 0; i < ghosts.Count; i++) {
			ghosts[i].gameObject.SetActive(_ghostsVisible && i < nShown);
		}
	}
}
