/*
 * Fills the panel's text meshes from a product's ratings and stacks one pooled BrandItem per brand
 * story in a downward column. UpdateValues only refreshes content, while Show sets the position
 * and makes the panel visible, so a caller can update the values without moving the panel.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A product's brand: its overall rating and the bonus it brings, the regulatory bonus, the trial
/// rating, and a BrandItem per brand story. SetProductData must run before UpdateValues. Used
/// inside the product box and, through Backbone, as a hover panel.
/// </summary>
public class BrandPanel : BigPharmaBase {
	/// <summary>
	/// Fixed z for the shown panel; x and y come from the hover position plus OFFSET.
	/// </summary>
	private const float DEPTH = -2f;
	/// <summary>
	/// Gap in world units between stacked story items.
	/// </summary>
	private const float SPACER = 0.02f;
	private static Vector3 OFFSET = new Vector3(0.3f, 0, 0);

	private tk2dTextMesh _overallRating;
	public tk2dTextMesh overallRating {
		get {
			if (_overallRating == null) {
				_overallRating = transform.Find("OverallRating").GetComponent<tk2dTextMesh>();
			}
			return _overallRating;
		}
	}

	private tk2dTextMesh _bonus;
	public tk2dTextMesh bonus {
		get {
			if (_bonus == null) {
				_bonus = transform.Find("Bonus").GetComponent<tk2dTextMesh>();
			}
			return _bonus;
		}
	}

	private tk2dTextMesh _trialRating;
	public tk2dTextMesh trialRating {
		get {
			if (_trialRating == null) {
				_trialRating = transform.Find("TrialRating").GetComponent<tk2dTextMesh>();
			}
			return _trialRating;
		}
	}

	private Transform _container;
	public Transform container {
		get {
			if (_container == null) {
				_container = transform.Find("Stories");
			}
			return _container;
		}
	}

	private ProductData data;
	private List<BrandItem> items = new List<BrandItem>();

	public void SetProductData(ProductData data) {
		this.data = data;
	}

	public void UpdateValues() {
		Rating rating = data.GetOverallRating();
		overallRating.text = SS("&brandvalue>") + " " + ProductData.GetStringByRating(rating);
		overallRating.color = ProductData.GetColorByRating(rating);

		string bonusText = ProductData.GetBonusByRatingString(rating);
		// A null result adds no regulatory line to the bonus text.
		string regulatory = data.GetRegulatoryConnectionBonusRating();
		if (regulatory != null) {
			bonusText += "\n" + SS("&regulatorybonus>", regulatory);
		}
		bonus.text = bonusText;

		// No value gives the "no trials" text instead of a rating.
		Rating? trial = data.GetOverallTrialRating();
		trialRating.text = trial.HasValue ? SS("&trialrating>", ProductData.GetStringByRating(trial.Value)) : SS("&notrials>");

		// Items are pooled: extra ones are hidden, missing ones created.
		float y = 0;
		// Each item sits below the previous one by its height plus SPACER: with a background 50
		// high, the height is 0.5, so the second item goes at y = -0.52 and the third at y =
		// -1.04.
		for (int i = 0; i < data.brandStories.Count; i++) {
			if (items.Count <= i) {
				BrandItem created = backbone.CreateBrandItem();
				created.transform.parent = container;
				items.Add(created);
			}
			BrandItem item = items[i];
			item.gameObject.SetActive(true);
			item.transform.localPosition = new Vector3(0, y, -0.01f);
			item.SetStory(data.brandStories[i], data);
			y -= item.height + SPACER;
		}
		// Surplus items stay in the list while hidden, so a later product with more stories reuses
		// them before creating new ones.
		for (int i = data.brandStories.Count; i < items.Count; i++) {
			items[i].gameObject.SetActive(false);
		}
	}

	public void Show(Vector3 position) {
		transform.position = new Vector3(position.x, position.y, DEPTH) + OFFSET;
		gameObject.SetActive(true);
	}

	public void HoverOut() {
		gameObject.SetActive(false);
	}
}
