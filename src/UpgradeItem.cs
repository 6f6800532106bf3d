using UnityEngine;

/// <summary>
/// One upgrade level in the upgrade panel: what it gives, its cost in upgrade points, and whether
/// it has been bought.
/// </summary>
public class UpgradeItem : BigPharmaBase {

	private tk2dTextMesh _level;
	public tk2dTextMesh level {
		get {
			if (_level == null) {
				_level = transform.Find("Level").GetComponent<tk2dTextMesh>();
			}
			return _level;
		}
	}

	private tk2dTextMesh _description;
	public tk2dTextMesh description {
		get {
			if (_description == null) {
				_description = transform.Find("Description").GetComponent<tk2dTextMesh>();
			}
			return _description;
		}
	}

	private tk2dTextMesh _cost;
	public tk2dTextMesh cost {
		get {
			if (_cost == null) {
				_cost = transform.Find("Cost").GetComponent<tk2dTextMesh>();
			}
			return _cost;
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

	public float height {
		get {
			return background.dimensions.y / 100f;
		}
	}

	/// <summary>
	/// level is 1-based.
	/// </summary>
	public void SetUpgrade(int level, string description, int cost, bool bought) {
		this.level.text = SS("&upgradelevel>", level.ToString());
		this.description.text = description;
		this.cost.text = bought ? SS("&upgradebought>") : SS("&upgradecost>", cost.ToString());
		background.color = bought ? backbone.POSITIVE_TEXT : Color.white;
	}
}
