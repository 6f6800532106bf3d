using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tooltip listing how an effect reacts. It shows only for effects whose reaction is enabled in
/// this game.
/// </summary>
public class ReactionPanelTooltip : BigPharmaBase {
	private const float DEPTH = -2f;
	private const float SPACER = 0.05f;
	private static Vector3 OFFSET = new Vector3(0.2f, 0, 0);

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

	private List<ReactionItem> items = new List<ReactionItem>();
	private float y;

	private void Awake() {
		gameObject.SetActive(false);
	}

	public void SetEffect(Effect effect, Vector3 position) {
		ReactionSpec reaction = effect.GetReaction();
		if (reaction == null) {
			HoverOut();
			return;
		}
		foreach (ReactionItem item in items) {
			Destroy(item.gameObject);
		}
		items.Clear();
		y = 0;

		title.text = SS(CureBox.GetColorCodeByLevel(effect.level) + "&" + effect.id + ">&W>");
		AddHow("upgrade", reaction.upgrade);
		AddHow("degrade", reaction.degrade);
		AddHow("remove", reaction.remove);

		background.dimensions = new Vector2(background.dimensions.x, (-y + SPACER) * 100f - container.localPosition.y * 100f);
		transform.position = new Vector3(position.x, position.y, DEPTH) + OFFSET;
		gameObject.SetActive(true);
	}

	private void AddHow(string kind, ReactionSpec.How how) {
		if (how == null) {
			return;
		}
		ReactionItem item = backbone.CreateReactionItem();
		item.SetHow(kind, how);
		item.transform.parent = container;
		item.transform.localPosition = new Vector3(0, y, -0.01f);
		y -= item.height + SPACER;
		items.Add(item);
	}

	public void HoverOut() {
		gameObject.SetActive(false);
	}
}
