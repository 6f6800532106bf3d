using UnityEngine;

/// <summary>
/// One way an effect reacts (upgrade, degrade or removal): the machine it needs, the concentration
/// range, a catalyst if any, and what the effect becomes. A line of the reaction tooltip.
/// </summary>
public class ReactionItem : BigPharmaBase {

	private tk2dTextMesh _title;
	public tk2dTextMesh title {
		get {
			if (_title == null) {
				_title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			}
			return _title;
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
	/// kind is "upgrade", "degrade" or "remove". A removal names no product.
	/// </summary>
	public void SetHow(string kind, ReactionSpec.How how) {
		title.text = SS("&reaction" + kind + ">");
		description.text = DescribeHow(how);
	}

	private static string DescribeHow(ReactionSpec.How how) {
		string machine = how.machine != null ? SS(backbone.store.equipmentSpecsById[how.machine].GetTitle()) : SS("&anymachine>");
		int[] conc = how.GetReqConc();
		string text = SS("&reactionhow>", machine, conc[0].ToString(), conc[1].ToString());
		if (how.combine != null) {
			text += "\n" + SS("&reactioncatalyst>", "&" + how.combine + ">");
		}
		Effect product = how.GetProduct() != null ? backbone.store.allEffects[how.GetProduct()] : null;
		if (product != null) {
			text += "\n" + SS("&reactionproduct>", CureBox.GetColorCodeByLevel(product.level) + "&" + product.id + ">&W>");
		} else {
			text += "\n" + SS("&reactionremoved>");
		}
		return text;
	}
}
