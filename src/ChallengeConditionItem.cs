using UnityEngine;

/// <summary>
/// One condition of the running challenge: its goal, a bar for the progress towards its top tier
/// and the tiers reached so far. A deadline's bar runs down instead of filling. Hovering shows the
/// condition's details.
/// </summary>
public class ChallengeConditionItem : BigPharmaBase {
	const float HEIGHT = 0.6f;
	public static string[] RATING_SPRITES = { "medal_none", "medal_bronze", "medal_silver", "medal_gold" };

	private tk2dTextMesh _text = null;
	public tk2dTextMesh text {
		get {
			if (_text == null) {
				_text = transform.Find("Text").GetComponent<tk2dTextMesh>();
			}
			return _text;
		}
	}

	private Transform _bar = null;
	public Transform bar {
		get {
			if (_bar == null) {
				_bar = transform.Find("Bar");
			}
			return _bar;
		}
	}

	private tk2dSprite _rating = null;
	public tk2dSprite rating {
		get {
			if (_rating == null) {
				_rating = transform.Find("Rating").GetComponent<tk2dSprite>();
			}
			return _rating;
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

	[HideInInspector] public ChallengeCondition condition;
	private ChallengeConditionHover hover;

	public float height {
		get { return HEIGHT * backbone.heightScale; }
	}

	public void Setup(ChallengeCondition condition, ChallengeConditionHover hover) {
		this.condition = condition;
		this.hover = hover;
		text.text = condition.GetText();
		// Only conditions with tiers show how many are reached.
		rating.gameObject.SetActive(condition.GetNumberOfRatings() > 1);
		uiItem.OnHoverOver += delegate {
			this.hover.HoverOver(this.condition.GetHoverText(), transform.position);
		};
		uiItem.OnHoverOut += delegate {
			this.hover.HoverOut();
		};
	}

	public void UpdateProgress(float progress, int conditionRating) {
		float shown = Mathf.Clamp01(progress);
		if (condition.IsScaleBarsDown()) {
			shown = 1f - shown;
		}
		bar.localScale = new Vector3(shown, 1f, 1f);
		rating.SetSprite(RATING_SPRITES[Mathf.Clamp(conditionRating, 0, RATING_SPRITES.Length - 1)]);
	}
}
