using UnityEngine;

/// <summary>
/// Tooltip listing how an effect reacts. It shows only for effects whose reaction is enabled in
/// this game.
/// </summary>
public class ReactionPanelTooltip : HoverPanel {
	private static Vector3 OFFSET = new Vector3(0.2f, 0, 0);

	protected override Vector3 offset {
		get {
			return OFFSET;
		}
	}

	private void Awake() {
		gameObject.SetActive(false);
	}

	public void SetEffect(Effect effect, Vector3 position) {
		ReactionSpec reaction = effect.GetReaction();
		if (reaction == null) {
			HoverOut();
			return;
		}
		ClearRows();

		title.text = SS(CureBox.GetColorCodeByLevel(effect.level) + "&" + effect.id + ">&W>");
		AddHow("upgrade", reaction.upgrade);
		AddHow("degrade", reaction.degrade);
		AddHow("remove", reaction.remove);

		Show(position);
	}

	private void AddHow(string kind, ReactionSpec.How how) {
		if (how == null) {
			return;
		}
		ReactionItem item = backbone.CreateReactionItem();
		item.SetHow(kind, how);
		AddRow(item.gameObject, item.height);
	}
}
