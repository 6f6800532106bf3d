using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hover panel for one effect of the cures map: its market figures, how it reacts, and what has
/// moved its number of sufferers. Rows are rebuilt on every SetEffect.
/// </summary>
public class CureInfoPanel : BigPharmaBase {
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

	private List<GameObject> rows = new List<GameObject>();
	private float y;

	public void SetEffect(Effect effect, Vector3 position) {
		foreach (GameObject row in rows) {
			Destroy(row);
		}
		rows.Clear();
		y = 0;

		bool known = effect.level < 0 || backbone.currentGame.IsCureVisible(effect, false);
		title.text = known ? SS(CureBox.GetColorCodeByLevel(effect.level) + "&" + effect.id + ">&W>") : SS("&unknowncure>");

		if (known) {
			AddInfo(SS("&cureinfolevel>"), effect.level >= 0 ? (effect.level + 1).ToString() : SS("&sideeffecttitle>"));
			AddInfo(SS("&cureinfovalue>"), SS("&$>" + backbone.marketSimulator.GetCurrentValue(effect)));
			AddInfo(SS("&cureinfoconcentration>"), effect.GetLowerBoundary() + " - " + effect.GetUpperBoundary());
			if (effect.level >= 0) {
				AddInfo(SS("&cureinfotreated>"), backbone.currentGame.GetNumberTreatedByPlayer(effect.id).ToString());
				AddInfo(SS("&cureinfosupplied>"), backbone.currentGame.GetNumberSuppliedByPlayer(effect.id).ToString());
			}

			ReactionSpec reaction = effect.GetReaction();
			if (reaction != null) {
				AddReaction("upgrade", reaction.upgrade);
				AddReaction("degrade", reaction.degrade);
				AddReaction("remove", reaction.remove);
			}

			if (backbone.marketSimulator.demandById.ContainsKey(effect)) {
				foreach (MarketSimulator.DemandChangeHistory change in backbone.marketSimulator.demandById[effect].demandChangeHistories) {
					if (change.GetMonthChange() == 0) {
						continue;
					}
					CureChangeItem item = backbone.CreateCureChangeItem();
					item.SetChange(change);
					Place(item.gameObject, item.height);
				}
			}
		}

		background.dimensions = new Vector2(background.dimensions.x, (-y + SPACER) * 100f - container.localPosition.y * 100f);
		transform.position = new Vector3(position.x, position.y, DEPTH) + OFFSET;
		visible = true;
	}

	private void AddInfo(string label, string value) {
		CureInfoItem item = backbone.CreateCureInfoItem();
		item.SetInfo(label, value);
		Place(item.gameObject, item.height);
	}

	private void AddReaction(string kind, ReactionSpec.How how) {
		if (how == null) {
			return;
		}
		CureReactionItem item = backbone.CreateCureReactionItem();
		item.SetHow(kind, how);
		Place(item.gameObject, item.height);
	}

	private void Place(GameObject row, float height) {
		row.transform.parent = container;
		row.transform.localPosition = new Vector3(0, y, -0.01f);
		y -= height + SPACER;
		rows.Add(row);
	}
}
