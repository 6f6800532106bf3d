using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A hover panel of rows under a title: the rows stack down the container, and the background
/// grows to hold them. The panel shows beside the thing hovered.
/// </summary>
public abstract class HoverPanel : BigPharmaBase {
	private const float DEPTH = -2f;
	private const float SPACER = 0.05f;

	private tk2dTextMesh _title;
	public tk2dTextMesh title {
		get {
			if (_title == null) {
				_title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			}
			return _title;
		}
	}

	private tk2dSlicedSprite _background;
	public tk2dSlicedSprite background {
		get {
			if (_background == null) {
				_background = transform.Find("Background").GetComponent<tk2dSlicedSprite>();
			}
			return _background;
		}
	}

	private Transform _container;
	public Transform container {
		get {
			if (_container == null) {
				_container = transform.Find("Container");
			}
			return _container;
		}
	}

	public bool visible {
		set {
			gameObject.SetActive(value);
		}
	}

	private List<GameObject> rows = new List<GameObject>();
	private float y;

	/// <summary>
	/// Where the panel sits from the position it is shown at.
	/// </summary>
	protected abstract Vector3 offset { get; }

	protected void ClearRows() {
		foreach (GameObject row in rows) {
			Destroy(row);
		}
		rows.Clear();
		y = 0;
	}

	protected void AddRow(GameObject row, float height) {
		row.transform.parent = container;
		row.transform.localPosition = new Vector3(0, y, -0.01f);
		y -= height + SPACER;
		rows.Add(row);
	}

	protected void Show(Vector3 position) {
		background.dimensions = new Vector2(background.dimensions.x, (-y + SPACER) * 100f - container.localPosition.y * 100f);
		transform.position = new Vector3(position.x, position.y, DEPTH) + offset;
		visible = true;
	}

	public void HoverOut() {
		visible = false;
	}
}
