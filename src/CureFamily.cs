using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One column of the cures map: the family title and a box for each level of the family, level 0
/// at the top.
/// </summary>
public class CureFamily : BigPharmaBase {
	private const float DEPTH = -0.01f;
	private const float SPACER = 0.1f;

	private tk2dTextMesh _title;
	public tk2dTextMesh title {
		get {
			if (_title == null) {
				_title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			}
			return _title;
		}
	}

	private Transform _container;
	public Transform container {
		get {
			if (_container == null) {
				_container = transform.Find("Boxes");
			}
			return _container;
		}
	}

	public List<CureBox> boxes = new List<CureBox>();

	/// <summary>
	/// Boxes are laid out by level, so a family missing a level leaves a gap.
	/// </summary>
	public void SetFamily(string family, Dictionary<int, Effect> effectsByLevel, CureMap cureMap) {
		title.text = SS("&" + family + ">");
		float y = 0;
		List<int> levels = new List<int>(effectsByLevel.Keys);
		levels.Sort();
		foreach (int level in levels) {
			CureBox box = backbone.CreateCureBox();
			box.name = effectsByLevel[level].id;
			box.transform.parent = container;
			float height = box.background.dimensions.y / 100f + SPACER;
			y = -level * height;
			box.transform.localPosition = new Vector3(0, y, DEPTH);
			box.SetEffect(effectsByLevel[level], cureMap);
			boxes.Add(box);
		}
	}

	public CureBox GetBox(Effect effect) {
		foreach (CureBox box in boxes) {
			if (box.effect == effect) {
				return box;
			}
		}
		return null;
	}

	public void UpdateValues() {
		foreach (CureBox box in boxes) {
			box.UpdateValues();
		}
	}
}
