using UnityEngine;

/// <summary>
/// The cures tab. It sits at GameGUI.BEHIND_CAMERA until slid in; the chart then drops in from
/// above.
/// </summary>
public class CuresGUI : SlidingTab {
	private CureMap _cureMap;
	public CureMap cureMap {
		get {
			if (_cureMap == null) {
				_cureMap = transform.Find("CureMap").GetComponent<CureMap>();
			}
			return _cureMap;
		}
	}

	private void Start() {
		gameObject.name = "CuresGUI";
	}

	public void Init() {
		cureMap.Init();
	}

	protected override Transform slider {
		get {
			return cureMap.transform;
		}
	}

	protected override void UpdateValues() {
		cureMap.UpdateValues();
	}

	protected override void HidePanels() {
		backbone.cureInfoPanel.visible = false;
	}
}
