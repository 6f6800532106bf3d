/*
 * Each row mirrors the player company's IngredientProgress for one ingredient: negative progress
 * means not started, non-negative but undiscovered means exploring, and a discovered row shows
 * form, colour, effects and discounted price. UpdateValues rebuilds the whole row from that state
 * and runs after every action here. Explore and Upgrade change the progress record, then refresh
 * the workforce hirer or the upgrade indicators and panel. The static helpers take a player or
 * company argument rather than using the player's data.
 */
using UnityEngine;

/// <summary>
/// One ingredient in the ingredients list. An undiscovered ingredient can be explored once its
/// location type is unlocked, with as many idle explorers as its project size; a discovered one
/// shows its effects and price, and upgrade points buy it discounts.
/// </summary>
public class DrugListItem : BigPharmaBase {
	public const int MAX_UPGRADE_LEVEL = 5;
	/// <summary>
	/// Days an expedition takes at one unit of explorer speed and exploration speed.
	/// </summary>
	public const float EXPLORATION_DAYS = 60f;

	/// <summary>
	/// Progress an expedition makes in one tick. Nothing happens where the company has not unlocked
	/// the location type.
	/// </summary>
	public static int GetExplorationProgress(string locationType, string player) {
		ResearchData research = backbone.currentGame.companyByPlayer[player].research;
		if (!research.GetLocationUnlocked(locationType)) {
			return 0;
		}
		// Explorer speed from research times the game's explore speed setting.
		float speed = research.GetWorkforceSpeed(WorkforceType.EXPLORER) * (float)backbone.currentGame.gameSettings.exploreSpeed;
		// Rounding up means any positive speed makes at least 1 progress a tick; with a precision
		// of 600, speed 1 gives ceil(600 / 60 * 1) = 10, and speed 0.25 gives ceil(2.5) = 3.
		return Mathf.CeilToInt(IngredientProgress.GetPrecision() / EXPLORATION_DAYS * speed);
	}

	/// <summary>
	/// Buys the next discount on an ingredient. level is the current upgrade level; the cost is
	/// spec.GetUpgradeCost(level) exploration upgrade points.
	/// </summary>
	public static void UpgradeIngredient(CompanyData companyData, DrugSpec spec, int level) {
		IngredientProgress progress = companyData.research.GetIngredientProgressByNumber(spec.ingredientNumber);
		// The balance is not checked here, so callers check it first as Upgrade does; the cost is
		// taken at the current level before the level is raised.
		companyData.explorationUpgrades.availableUpgradePoints -= spec.GetUpgradeCost(level);
		progress.upgradeLevel = level + 1;
		companyData.research.UpgradeIngredient(spec.ingredientNumber);
	}

	public static bool IsInProgress(IngredientProgress progress) {
		// Negative progress means no expedition has started; Explore sets it to 0.
		return progress.progress >= 0 && !progress.IsDiscovered();
	}

	private tk2dTextMesh _nameText;
	public tk2dTextMesh nameText {
		get {
			if (_nameText == null) {
				_nameText = transform.Find("Name").GetComponent<tk2dTextMesh>();
			}
			return _nameText;
		}
	}

	private tk2dTextMesh _location;
	public tk2dTextMesh location {
		get {
			if (_location == null) {
				_location = transform.Find("Location").GetComponent<tk2dTextMesh>();
			}
			return _location;
		}
	}

	private tk2dTextMesh _status;
	public tk2dTextMesh status {
		get {
			if (_status == null) {
				_status = transform.Find("Status").GetComponent<tk2dTextMesh>();
			}
			return _status;
		}
	}

	private tk2dSprite _drugBase;
	public tk2dSprite drugBase {
		get {
			if (_drugBase == null) {
				_drugBase = transform.Find("DrugBase").GetComponent<tk2dSprite>();
			}
			return _drugBase;
		}
	}

	private tk2dSprite _drugColor;
	public tk2dSprite drugColor {
		get {
			if (_drugColor == null) {
				_drugColor = transform.Find("DrugColor").GetComponent<tk2dSprite>();
			}
			return _drugColor;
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

	private EffectColumn _effectColumn;
	public EffectColumn effectColumn {
		get {
			if (_effectColumn == null) {
				_effectColumn = backbone.CreateEffectColumn();
				// Built on first use and swapped in for the PropertySquarePlaceholder child,
				// taking its place in the row.
				_effectColumn.gameObject.SwapForPlaceholder(transform.Find("PropertySquarePlaceholder").gameObject);
			}
			return _effectColumn;
		}
	}

	private tk2dUIItem _exploreButton;
	public tk2dUIItem exploreButton {
		get {
			if (_exploreButton == null) {
				_exploreButton = transform.Find("ExploreButton").GetComponent<tk2dUIItem>();
			}
			return _exploreButton;
		}
	}

	private tk2dUIItem _upgradeButton;
	public tk2dUIItem upgradeButton {
		get {
			if (_upgradeButton == null) {
				_upgradeButton = transform.Find("UpgradeButton").GetComponent<tk2dUIItem>();
			}
			return _upgradeButton;
		}
	}

	private tk2dTextMesh _upgradeText;
	public tk2dTextMesh upgradeText {
		get {
			if (_upgradeText == null) {
				_upgradeText = transform.Find("UpgradeButton/Text").GetComponent<tk2dTextMesh>();
			}
			return _upgradeText;
		}
	}

	public float height {
		get {
			return background.dimensions.y / 100f;
		}
	}

	public DrugSpec drugSpec;

	/// <summary>
	/// Looked up on every read rather than cached, so it follows whatever record the current game
	/// holds.
	/// </summary>
	private IngredientProgress progress {
		get {
			return backbone.currentGame.playerData.research.GetIngredientProgressByNumber(drugSpec.ingredientNumber);
		}
	}

	private void Start() {
		// Handlers are wired once in Start; the hover pair shows the upgrade panel for this
		// ingredient at the button and hides it again.
		exploreButton.OnClick += () => {
			Explore();
		};
		upgradeButton.OnClick += () => {
			Upgrade();
		};
		upgradeButton.OnHoverOver += () => {
			backbone.upgradePanel.SetIngredient(drugSpec, upgradeButton.transform.position);
		};
		upgradeButton.OnHoverOut += () => {
			backbone.upgradePanel.HoverOut();
		};
	}

	public void SetDrugSpec(DrugSpec drugSpec) {
		this.drugSpec = drugSpec;
		location.text = SS("&" + drugSpec.location.id + ">");
		UpdateValues();
	}

	/// <summary>
	/// Starts an expedition when enough explorers are idle. The button shows only while the
	/// ingredient is unexplored and its location type unlocked.
	/// </summary>
	public void Explore() {
		// Idle explorers must cover the whole project size: a size 3 project with 2 idle explorers
		// only shows the notice.
		if (backbone.gameGUI.workforceManager.GetIdle(WorkforceType.EXPLORER) < drugSpec.projectSize) {
			backbone.notificationBox.SetText(SS("&notenoughexplorers>", drugSpec.projectSize.ToString()));
			return;
		}
		// Progress 0 puts the ingredient in progress, which IsInProgress and UpdateValues read as
		// exploring.
		progress.progress = 0;
		backbone.gameGUI.ingredientsGUI.workforceHirer.UpdateValues();
		UpdateValues();
	}

	public bool CanUpgrade() {
		return progress.IsDiscovered() && progress.upgradeLevel < MAX_UPGRADE_LEVEL;
	}

	public void Upgrade() {
		CompanyData player = backbone.currentGame.playerData;
		// The cost is for the current level; UpgradeIngredient then raises the level by one.
		if (player.explorationUpgrades.availableUpgradePoints < drugSpec.GetUpgradeCost(progress.upgradeLevel)) {
			backbone.notificationBox.SetText(SS("&notenoughupgradepoints>"));
			return;
		}
		UpgradeIngredient(player, drugSpec, progress.upgradeLevel);
		backbone.gameGUI.UpdateUpgradePointIndicators();
		// The panel is set again so it shows the new level's figures while the pointer is still
		// over the button.
		backbone.upgradePanel.SetIngredient(drugSpec, upgradeButton.transform.position);
		UpdateValues();
	}

	public void UpdateValues() {
		CompanyData player = backbone.currentGame.playerData;
		bool discovered = progress.IsDiscovered();
		nameText.text = discovered ? drugSpec.name : SS("&undiscoveredingredient>");
		effectColumn.gameObject.SetActive(discovered);
		drugBase.gameObject.SetActive(discovered);
		drugColor.gameObject.SetActive(discovered);
		// Hidden first and turned back on only in the branch where an expedition can start.
		exploreButton.gameObject.SetActive(false);
		if (discovered) {
			string prefix = Drug.NAME_FROM_TYPE[drugSpec.type];
			drugBase.SetSprite(prefix + "_base_highres_0000");
			drugColor.SetSprite(prefix + "_colour_highres_0000");
			drugColor.color = drugSpec.color;
			effectColumn.SetEffects(drugSpec.effects, drugSpec.concentration, drugSpec.type, true, true);
			// Market value less the research discount: a value of 200 with a 0.15 discount gives
			// 170.
			int price = Mathf.RoundToInt(backbone.marketSimulator.GetCurrentValue(drugSpec) * (1f - player.research.GetIngredientDiscount(drugSpec.ingredientNumber)));
			status.text = SS("&ingredientprice>", SS("&$>" + price));
		} else if (IsInProgress(progress)) {
			// Capped at 99% so the row never reads 100% before the ingredient counts as
			// discovered.
			status.text = SS("&exploring>", Mathf.Min(99, Mathf.FloorToInt(progress.GetProgressFloat() * 100f)) + "%");
		} else if (player.research.GetLocationUnlocked(drugSpec.location.type)) {
			status.text = SS("&explorationneeds>", drugSpec.projectSize.ToString());
			exploreButton.gameObject.SetActive(true);
		} else {
			status.text = SS("&locationlocked>", SS("&locationtype." + drugSpec.location.type + ">"));
		}
		// Only a discovered ingredient below MAX_UPGRADE_LEVEL shows the button, so levels run
		// from 0 to 5.
		upgradeButton.gameObject.SetActive(CanUpgrade());
		if (CanUpgrade()) {
			upgradeText.text = SS("&upgradecost>", drugSpec.GetUpgradeCost(progress.upgradeLevel).ToString());
		}
	}
}
