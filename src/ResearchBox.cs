using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One project on the research map. A project can start once a project connected to it is done,
/// and it needs as many idle researchers as its project size. Once done, upgrade points buy its
/// upgrades one level at a time.
/// </summary>
public class ResearchBox : BigPharmaBase {
	public const int MAX_UPGRADE_LEVEL = 5;
	/// <summary>
	/// Progress units per day of a project's duration.
	/// </summary>
	public const int PROGRESS_PER_DAY = 100;

	private static Dictionary<string, string> _SPRITE_FROM_ID;
	/// <summary>
	/// Icon of each project that unlocks a machine: the machine's own sprite. Other projects have
	/// no entry and use the placeholder icon.
	/// </summary>
	public static Dictionary<string, string> SPRITE_FROM_ID {
		get {
			if (_SPRITE_FROM_ID == null) {
				_SPRITE_FROM_ID = new Dictionary<string, string>();
				foreach (ResearchSpec spec in backbone.store.researchById.Values) {
					EquipmentSpec machine = spec.GetMachine();
					if (machine != null && machine.spriteName != null) {
						_SPRITE_FROM_ID[spec.id] = machine.spriteName;
					}
				}
			}
			return _SPRITE_FROM_ID;
		}
	}

	/// <summary>
	/// A project's duration is in days at one unit of researcher speed. Speed research (the
	/// "worker_speed.RESEARCHER" value, starting at 1) makes each tick count for more.
	/// </summary>
	public static int GetProgressPerTick(string player) {
		return Mathf.RoundToInt(PROGRESS_PER_DAY * backbone.currentGame.companyByPlayer[player].research.GetWorkforceSpeed(WorkforceType.RESEARCHER));
	}

	/// <summary>
	/// Buys the next upgrade of a finished project. level is the current upgrade level; the cost
	/// is spec.GetUpgradeCost(level) upgrade points.
	/// </summary>
	public static void UnlockUpgrade(CompanyData companyData, ResearchSpec spec, int level) {
		ResearchProgress progress = companyData.research.GetProgressBySpec(spec);
		companyData.researchUpgrades.availableUpgradePoints -= spec.GetUpgradeCost(level);
		progress.upgradeLevel = level + 1;
		companyData.research.UnlockUpgrade(spec, progress.upgradeLevel);
	}

	public static bool IsInProgress(ResearchProgress progress) {
		return progress.progress >= 0 && !progress.IsResearched();
	}

	/// <summary>
	/// True once any connected project is done.
	/// </summary>
	public static bool IsAvailable(CompanyData companyData, ResearchSpec spec) {
		foreach (ResearchSpec.Connection c in spec.connections) {
			if (companyData.research.GetProgressBySpec(c.GetSpec()).IsResearched()) {
				return true;
			}
		}
		return false;
	}

	public static bool CanUpgrade(CompanyData companyData, ResearchSpec spec) {
		ResearchProgress progress = companyData.research.GetProgressBySpec(spec);
		return progress.IsResearched() && spec.upgrades != null && progress.upgradeLevel < spec.upgrades.Length && progress.upgradeLevel < MAX_UPGRADE_LEVEL;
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

	private tk2dSprite _icon;
	public tk2dSprite icon {
		get {
			if (_icon == null) {
				_icon = transform.Find("Icon").GetComponent<tk2dSprite>();
			}
			return _icon;
		}
	}

	private tk2dTextMesh _title;
	public tk2dTextMesh title {
		get {
			if (_title == null) {
				_title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			}
			return _title;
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

	private GameObject _selected;
	public GameObject selected {
		get {
			if (_selected == null) {
				_selected = transform.Find("Selected").gameObject;
			}
			return _selected;
		}
	}

	private tk2dUIItem _uiItem;
	public tk2dUIItem uiItem {
		get {
			if (_uiItem == null) {
				_uiItem = GetComponent<tk2dUIItem>();
			}
			return _uiItem;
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

	public ResearchSpec spec;
	private ResearchMap researchMap;

	private void Start() {
		uiItem.OnClick += () => {
			researchMap.Select(this);
		};
		uiItem.OnHoverOver += () => {
			backbone.hoverBox.SetText(SS("&" + spec.id + ".desc>") + "\n" + ResearchYields.DescribeYields(spec.yields), transform.position);
		};
		uiItem.OnHoverOut += () => {
			backbone.hoverBox.HoverOut();
		};
		upgradeButton.OnClick += () => {
			CompanyData player = backbone.currentGame.playerData;
			if (!CanUpgrade(player, spec)) {
				return;
			}
			int level = player.research.GetProgressBySpec(spec).upgradeLevel;
			if (player.researchUpgrades.availableUpgradePoints < spec.GetUpgradeCost(level)) {
				backbone.notificationBox.SetText(SS("&notenoughupgradepoints>"));
				return;
			}
			UnlockUpgrade(player, spec, level);
			backbone.gameGUI.UpdateUpgradePointIndicators();
			backbone.upgradePanel.SetResearch(spec, upgradeButton.transform.position);
			researchMap.UpdateValues();
		};
		upgradeButton.OnHoverOver += () => {
			backbone.upgradePanel.SetResearch(spec, upgradeButton.transform.position);
		};
		upgradeButton.OnHoverOut += () => {
			backbone.upgradePanel.HoverOut();
		};
	}

	public void SetSpec(ResearchSpec spec, ResearchMap researchMap) {
		this.spec = spec;
		this.researchMap = researchMap;
		title.text = SS("&" + spec.id + ">");
		icon.SetSprite(SPRITE_FROM_ID.ContainsKey(spec.id) ? SPRITE_FROM_ID[spec.id] : "research_placeholder");
		SetSelected(false);
		UpdateValues();
	}

	/// <summary>
	/// Shows one of: done (with its upgrade level), the share done so far, ready to start with the
	/// staff it needs, or locked.
	/// </summary>
	public void UpdateValues() {
		CompanyData player = backbone.currentGame.playerData;
		ResearchProgress progress = player.research.GetProgressBySpec(spec);
		if (progress.IsResearched()) {
			status.text = SS("&researched>");
			background.color = backbone.POSITIVE_TEXT;
		} else if (IsInProgress(progress)) {
			int total = spec.GetAdjustedDuration() * PROGRESS_PER_DAY;
			status.text = SS("&researching>", Mathf.Min(99, Mathf.FloorToInt(100f * progress.progress / Mathf.Max(1, total))) + "%");
			background.color = backbone.NEUTRAL_TEXT;
		} else if (IsAvailable(player, spec)) {
			status.text = SS("&researchavailable>", spec.projectSize.ToString(), TWMath.GetDurationValue(spec.GetAdjustedDuration()));
			background.color = Color.white;
		} else {
			status.text = SS("&researchlocked>");
			background.color = backbone.TRANSPARENT_GREY;
		}
		upgradeButton.gameObject.SetActive(CanUpgrade(player, spec));
		if (CanUpgrade(player, spec)) {
			upgradeText.text = SS("&upgradecost>", spec.GetUpgradeCost(progress.upgradeLevel).ToString());
		}
	}

	public void SetSelected(bool on) {
		selected.SetActive(on);
	}
}
