using UnityEngine;

/// <summary>
/// One effect slot: the effect's name on a background tinted by its level, the concentration range
/// in which it is active, and a mark when it can react. Effects outside the concentration are
/// dimmed. When hoverable, the name, range and mark each show their tooltip.
/// </summary>
public class EffectItem : BigPharmaBase {
	private const float INACTIVE_ALPHA = 0.35f;

	/// <summary>
	/// Scale of the item against its native size. It follows the screen height, and is read once;
	/// ResetStaticValues makes it read again after a resolution change.
	/// </summary>
	private static float _WIDTH_SCALE = 0;
	public static float WIDTH_SCALE {
		get {
			if (_WIDTH_SCALE == 0) {
				_WIDTH_SCALE = backbone.heightScale;
			}
			return _WIDTH_SCALE;
		}
	}

	public static void ResetStaticValues() {
		_WIDTH_SCALE = 0;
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

	private tk2dTextMesh _nameText;
	public tk2dTextMesh nameText {
		get {
			if (_nameText == null) {
				_nameText = transform.Find("Name").GetComponent<tk2dTextMesh>();
			}
			return _nameText;
		}
	}

	private tk2dTextMesh _range;
	public tk2dTextMesh range {
		get {
			if (_range == null) {
				_range = transform.Find("Range").GetComponent<tk2dTextMesh>();
			}
			return _range;
		}
	}

	private GameObject _reactionMark;
	public GameObject reactionMark {
		get {
			if (_reactionMark == null) {
				_reactionMark = transform.Find("Reaction").gameObject;
			}
			return _reactionMark;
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

	private tk2dUIItem _rangeUIItem;
	public tk2dUIItem rangeUIItem {
		get {
			if (_rangeUIItem == null) {
				_rangeUIItem = range.GetComponent<tk2dUIItem>();
			}
			return _rangeUIItem;
		}
	}

	private tk2dUIItem _reactionUIItem;
	public tk2dUIItem reactionUIItem {
		get {
			if (_reactionUIItem == null) {
				_reactionUIItem = reactionMark.GetComponent<tk2dUIItem>();
			}
			return _reactionUIItem;
		}
	}

	public Effect effect;
	private int concentration = -1;
	private Drug.Type type = Drug.Type.NONE;
	public bool hoverable;

	private void Start() {
		uiItem.OnHoverOver += () => {
			if (hoverable && effect != null) {
				backbone.effectColumnHover.SetEffect(effect, concentration, type, transform.position);
			}
		};
		uiItem.OnHoverOut += () => {
			backbone.effectColumnHover.HoverOut();
		};
		rangeUIItem.OnHoverOver += () => {
			if (hoverable && effect != null) {
				backbone.activeRangeTooltip.SetEffect(effect, concentration, type, range.transform.position);
			}
		};
		rangeUIItem.OnHoverOut += () => {
			backbone.activeRangeTooltip.HoverOut();
		};
		reactionUIItem.OnHoverOver += () => {
			if (hoverable && effect != null) {
				backbone.reactionPanelTooltip.SetEffect(effect, reactionMark.transform.position);
			}
		};
		reactionUIItem.OnHoverOut += () => {
			backbone.reactionPanelTooltip.HoverOut();
		};
	}

	public void SetEffect(Effect effect) {
		SetEffect(effect, -1, Drug.Type.NONE, true);
	}

	/// <summary>
	/// A null effect leaves an empty slot.
	/// </summary>
	public void SetEffect(Effect effect, int concentration, Drug.Type type, bool showRange) {
		this.effect = effect;
		this.concentration = concentration;
		this.type = type;
		if (effect == null) {
			nameText.text = SS("&emptyslot>");
			background.color = Color.white;
			range.gameObject.SetActive(false);
			reactionMark.SetActive(false);
			return;
		}
		nameText.text = SS("&" + effect.id + ">");
		Color color = CureBox.GetColorByLevel(effect.level);
		if (!effect.IsInRegion(concentration)) {
			color.a = INACTIVE_ALPHA;
		}
		background.color = color;
		range.gameObject.SetActive(showRange);
		range.text = SS("&effectrange>", effect.GetLowerBoundary().ToString(), effect.GetUpperBoundary().ToString());
		reactionMark.SetActive(effect.GetReaction() != null);
	}

	public void SetUIParent(tk2dUIItem parent) {
		uiItem.ManuallySetParent(parent);
		rangeUIItem.ManuallySetParent(parent);
		reactionUIItem.ManuallySetParent(parent);
	}
}
