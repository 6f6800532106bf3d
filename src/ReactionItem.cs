using UnityEngine;

/// <summary>
/// One reaction line in the reaction tooltip.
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

	public void SetHow(string kind, ReactionSpec.How how) {
		title.text = SS("&reaction" + kind + ">");
		description.text = CureReactionItem.DescribeHow(how);
	}
}
