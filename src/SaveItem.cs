/*
 * Setup fills the row with the name it stands for, the text shown and a date, and hands its row
 * and Delete button to the list's UI item so they scroll with it. Clicks then go out through
 * OnPick and OnDelete to whoever built the list.
 */
using UnityEngine;
using System;

/// <summary>
/// One row in a list of saves or maps: a name and a date, clicked to pick it. The Delete button
/// shows only when someone listens to OnDelete.
/// </summary>
public class SaveItem : BigPharmaBase {
	const float HEIGHT = 0.6f;

	private tk2dTextMesh _title = null;
	public tk2dTextMesh title {
		get {
			if (_title == null) {
				_title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			}
			return _title;
		}
	}

	private tk2dTextMesh _date = null;
	public tk2dTextMesh date {
		get {
			if (_date == null) {
				_date = transform.Find("Date").GetComponent<tk2dTextMesh>();
			}
			return _date;
		}
	}

	private tk2dUIItem _uiItem = null;
	public tk2dUIItem uiItem {
		get {
			if (_uiItem == null) {
				_uiItem = GetComponent<tk2dUIItem>();
			}
			return _uiItem;
		}
	}

	private tk2dUIItem _deleteButton = null;
	public tk2dUIItem deleteButton {
		get {
			if (_deleteButton == null) {
				_deleteButton = transform.Find("Delete").GetComponent<tk2dUIItem>();
			}
			return _deleteButton;
		}
	}

	public string itemName { get; private set; }
	public Action<SaveItem> OnPick;
	public Action<SaveItem> OnDelete;

	/// <summary>
	/// Scaled by heightScale; list builders step y down by this to place the next row, for example
	/// 0.6 at a scale of 1.
	/// </summary>
	public float height {
		get { return HEIGHT * backbone.heightScale; }
	}

	public void Setup(string itemName, string shownName, string dateText, tk2dUIItem uiParent) {
		this.itemName = itemName;
		name = itemName;
		title.text = shownName;
		// A null date becomes empty text.
		date.text = dateText != null ? dateText : string.Empty;
		uiItem.ManuallySetParent(uiParent);
		deleteButton.ManuallySetParent(uiParent);
		uiItem.OnClick += delegate {
			OnPick(this);
		};
		// OnDelete is read at click time, so it may be set after Setup.
		deleteButton.OnClick += delegate {
			if (OnDelete != null) {
				OnDelete(this);
			}
		};
	}

	void Start() {
		// Read once here, so OnDelete must be set before Start runs or the button stays hidden.
		deleteButton.gameObject.SetActive(OnDelete != null);
	}
}
