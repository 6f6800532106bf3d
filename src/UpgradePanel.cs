/*
 * Fills the panel for a research project or an ingredient. Each call clears the previous rows,
 * sets the title and the matching point pool, adds one UpgradeItem row per level and shows the
 * panel at the given position.
 */
using UnityEngine;

/// <summary>
/// Hover panel listing the upgrade levels of a finished research project or a discovered
/// ingredient, with the points available to spend.
/// </summary>
public class UpgradePanel : HoverPanel {
	private static Vector3 OFFSET = new Vector3(0.3f, 0, 0);

	private tk2dTextMesh _points;
	public tk2dTextMesh points {
		get {
			if (_points == null) {
				_points = transform.Find("Points").GetComponent<tk2dTextMesh>();
			}
			return _points;
		}
	}

	protected override Vector3 offset {
		get {
			return OFFSET;
		}
	}

	public void SetResearch(ResearchSpec spec, Vector3 position) {
		ClearRows();
		CompanyData player = backbone.currentGame.playerData;
		ResearchProgress progress = player.research.GetProgressBySpec(spec);
		title.text = SS("&" + spec.id + ">");
		// Research levels are bought with the research pool; ingredients use the exploration pool.
		points.text = SS("&upgradepoints>", player.researchUpgrades.availableUpgradePoints.ToString());
		// Rows stop at whichever is smaller, the spec's upgrade list or MAX_UPGRADE_LEVEL. A level
		// counts as bought when its index is below upgradeLevel, so an upgradeLevel of 2 marks
		// levels 1 and 2.
		for (int i = 0; i < spec.upgrades.Length && i < ResearchBox.MAX_UPGRADE_LEVEL; i++) {
			AddItem(i + 1, ResearchYields.DescribeYields(spec.upgrades[i]), spec.GetUpgradeCost(i), i < progress.upgradeLevel);
		}
		Show(position);
	}

	/// <summary>
	/// Each ingredient level takes another 10% off the ingredient's price.
	/// </summary>
	public void SetIngredient(DrugSpec spec, Vector3 position) {
		ClearRows();
		CompanyData player = backbone.currentGame.playerData;
		IngredientProgress progress = player.research.GetIngredientProgressByNumber(spec.ingredientNumber);
		title.text = spec.name;
		points.text = SS("&upgradepoints>", player.explorationUpgrades.availableUpgradePoints.ToString());
		for (int i = 0; i < DrugListItem.MAX_UPGRADE_LEVEL; i++) {
			// Every level up to the maximum is listed; level 3 shows a discount of 30.
			AddItem(i + 1, SS("&ingredientdiscount>", ((i + 1) * 10).ToString()), spec.GetUpgradeCost(i), i < progress.upgradeLevel);
		}
		Show(position);
	}

	private void AddItem(int level, string description, int cost, bool bought) {
		UpgradeItem item = backbone.CreateUpgradeItem();
		item.SetUpgrade(level, description, cost, bought);
		AddRow(item.gameObject, item.height);
	}
}
