using UnityEngine;

/// <summary>
/// One brand story of a product: the effect, its rating, and how many patients it has reached.
/// </summary>
public class BrandItem : BigPharmaBase {

	private tk2dTextMesh _effectName;
	public tk2dTextMesh effectName {
		get {
			if (_effectName == null) {
				_effectName = transform.Find("EffectName").GetComponent<tk2dTextMesh>();
			}
			return _effectName;
		}
	}

	private tk2dTextMesh _rating;
	public tk2dTextMesh rating {
		get {
			if (_rating == null) {
				_rating = transform.Find("Rating").GetComponent<tk2dTextMesh>();
			}
			return _rating;
		}
	}

	private tk2dTextMesh _patients;
	public tk2dTextMesh patients {
		get {
			if (_patients == null) {
				_patients = transform.Find("Patients").GetComponent<tk2dTextMesh>();
			}
			return _patients;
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
	/// A story can be rated only once the product has sold, since its value is a share of sales.
	/// Cures count the patients helped and cured; side effects the patients affected.
	/// </summary>
	public void SetStory(ProductData.BrandStory story, ProductData data) {
		Effect effect = story.GetEffect();
		effectName.text = SS(CureBox.GetColorCodeByLevel(effect.level, data.type) + "&" + effect.id + ">&W>");
		if (data.nSales > 0) {
			rating.text = story.GetRatingString(data);
			rating.color = ProductData.GetColorByRating(ProductData.GetRating(story.GetValue(data)));
		} else {
			rating.text = SS("&unknownvalue>");
		}
		if (effect.level >= 0) {
			patients.text = SS("&brandhelped>", story.effected.ToString(), story.cured.ToString());
		} else {
			patients.text = SS("&brandaffected>", story.effected.ToString());
		}
	}
}
