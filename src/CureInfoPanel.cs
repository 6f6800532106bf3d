/*
 * SetEffect clears the old rows, sets the title, then appends rows in a fixed order: figure rows
 * through AddInfo, reaction rows through AddReaction, and one CureChangeItem per demand change,
 * before showing the panel. Each helper takes a fresh item from backbone, fills it and hands its
 * object and height to AddRow, which stacks them.
 */
using UnityEngine;

/// <summary>
/// Hover panel for one effect of the cures map: its market figures, how it reacts, and what has
/// moved its number of sufferers. Rows are rebuilt on every SetEffect.
/// </summary>
public class CureInfoPanel : HoverPanel {
	private static Vector3 OFFSET = new Vector3(0.3f, 0, 0);

	protected override Vector3 offset {
		get {
			return OFFSET;
		}
	}

	public void SetEffect(Effect effect, Vector3 position) {
		ClearRows();

		// A negative level (a side effect) always counts as known, while a cure must be visible to
		// the player; an unknown effect gets only the unknown title and no rows.
		bool known = effect.level < 0 || backbone.currentGame.IsCureVisible(effect, false);
		title.text = known ? SS(CureBox.GetColorCodeByLevel(effect.level) + "&" + effect.id + ">&W>") : SS("&unknowncure>");

		if (known) {
			// Levels are shown counting from 1, so level 0 displays as 1; side effects show their
			// title text instead of a number.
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
					// Changes that moved nothing this month are skipped, so they add no row.
					if (change.GetMonthChange() == 0) {
						continue;
					}
					CureChangeItem item = backbone.CreateCureChangeItem();
					item.SetChange(change);
					AddRow(item.gameObject, item.height);
				}
			}
		}

		Show(position);
	}

	private void AddInfo(string label, string value) {
		CureInfoItem item = backbone.CreateCureInfoItem();
		item.SetInfo(label, value);
		AddRow(item.gameObject, item.height);
	}

	private void AddReaction(string kind, ReactionSpec.How how) {
		if (how == null) {
			return;
		}
		CureReactionItem item = backbone.CreateCureReactionItem();
		item.SetHow(kind, how);
		AddRow(item.gameObject, item.height);
	}
}
