using UnityEngine;

/// <summary>
/// The little circle on a tab button showing how many upgrade points are waiting to be spent. It
/// is only shown while there are some.
/// </summary>
public class UpgradePointCircle : BigPharmaBase {

	private tk2dUIItem _uiItem = null;
	public tk2dUIItem uiItem {
		get {
			if (_uiItem == null) {
				_uiItem = GetComponent<tk2dUIItem>();
			}
			return _uiItem;
		}
	}

	private tk2dTextMesh _text = null;
	public tk2dTextMesh text {
		get {
			if (_text == null) {
				_text = transform.Find("Text").GetComponent<tk2dTextMesh>();
			}
			return _text;
		}
	}

	public void UpdatePoints(int points) {
		if (points > 0) {
			if (!gameObject.activeSelf) {
				gameObject.SetActive(true);
			}
			text.text = points.ToString();
		} else if (gameObject.activeSelf) {
			gameObject.SetActive(false);
		}
	}
}
