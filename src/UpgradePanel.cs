using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hover panel listing the upgrade levels of a finished research project or a discovered
/// ingredient, with the points available to spend.
/// </summary>
public class UpgradePanel : BigPharmaBase {
	private const float DEPTH = -2f;
	private const float SPACER = 0.05f;
	private static Vector3 OFFSET = new Vector3(0.3f, 0, 0);

	private tk2dTextMesh _title;
	public tk2dTextMesh title {
		get {
			if (_title == null) {
				_title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			}
			return _title;
		}
	}

	private tk2dTextMesh _points;
	public tk2dTextMesh points {
		get {
			if (_points == null) {
				_points = transform.Find("Points").GetComponent<tk2dTextMesh>();
			}
			return _points;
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

	private List<UpgradeItem> items = new List<UpgradeItem>();
	private float y;

	public void SetResearch(ResearchSpec spec, Vector3 position) {
		Clear();
		CompanyData player = backbone.currentGame.playerData;
		ResearchProgress progress = player.research.GetProgressBySpec(spec);
		title.text = SS("&" + spec.id + ">");
		points.text = SS("&upgradepoints>", player.researchUpgrades.availableUpgradePoints.ToString());
		for (int i = 0; i < spec.upgrades.Length && i < ResearchBox.MAX_UPGRADE_LEVEL; i++) {
			AddItem(i + 1, ResearchYields.DescribeYields(spec.upgrades[i]), spec.GetUpgradeCost(i), i < progress.upgradeLevel);
		}
		Show(position);
	}

	/// <summary>
	/// Each ingredient level takes another 10% off the ingredient's price.
	/// </summary>
	public void SetIngredient(DrugSpec spec, Vector3 position) {
		Clear();
		CompanyData player = backbone.currentGame.playerData;
		IngredientProgress progress = player.research.GetIngredientProgressByNumber(spec.ingredientNumber);
		title.text = spec.name;
		points.text = SS("&upgradepoints>", player.explorationUpgrades.availableUpgradePoints.ToString());
		for (int i = 0; i < DrugListItem.MAX_UPGRADE_LEVEL; i++) {
			AddItem(i + 1, SS("&ingredientdiscount>", ((i + 1) * 10).ToString()), spec.GetUpgradeCost(i), i < progress.upgradeLevel);
		}
		Show(position);
	}

	private void Clear() {
		foreach (UpgradeItem item in items) {
			Destroy(item.gameObject);
		}
		items.Clear();
		y = 0;
	}

	private void AddItem(int level, string description, int cost, bool bought) {
		UpgradeItem item = backbone.CreateUpgradeItem();
		item.SetUpgrade(level, description, cost, bought);
		item.transform.parent = container;
		item.transform.localPosition = new Vector3(0, y, -0.01f);
		y -= item.height + SPACER;
		items.Add(item);
	}

	private void Show(Vector3 position) {
		background.dimensions = new Vector2(background.dimensions.x, (-y + SPACER) * 100f - container.localPosition.y * 100f);
		transform.position = new Vector3(position.x, position.y, DEPTH) + OFFSET;
		visible = true;
	}

	public void HoverOut() {
		visible = false;
	}
}
