using UnityEngine;

/// <summary>
/// Builds one machine of the kind picked in the build menu (the subtype is the machine's id). The
/// ghost follows the cursor, which sits on the middle of the machine; the rotate keys turn it. A
/// click builds the machine where the ghost stands when every tile under it is bought and free and
/// the player can pay for it.
/// </summary>
public class MachineTool : MouseTool {

	public EquipmentSpec spec;
	private int angle = 0;
	private int m;
	private int n;
	private MouseTool.SpaceValid valid = MouseTool.SpaceValid.NO_TILE;

	private GhostManager gm {
		get {
			return backbone.ghostManager;
		}
	}

	public override string GetId() {
		return "MachineTool";
	}

	public override void UpdateGraphics(Vector3 toolWorldPos, int m, int n) {
		this.m = m;
		this.n = n;
		if (backbone.grid.tiles[m, n] == null) {
			valid = MouseTool.SpaceValid.NO_TILE;
			gm.ghostsVisible = false;
			return;
		}
		gm.ghostsVisible = true;
		valid = CheckSpace(m, n);
		gm.GetGhostAt(0).AssignGhostSpec(GetBuildSpec(), valid != MouseTool.SpaceValid.VALID);
		gm.HideExtraGhosts(1);
	}

	public override void OnLeftDown() {}
	public override void OnLeftUp() {}
	public override void OnRightDown() {}
	public override void OnRightUp() {}

	public override void OnLeftClick() {
		Build();
	}

	public override void OnRightClick() {
		backbone.toolPicker.DeselectTool();
	}

	public override void OnDragStart(Vector3 startPos, int m, int n) {}

	/// <summary>
	/// A drag ends where the ghost stands, so it builds like a click.
	/// </summary>
	public override void OnDragEnd(Vector3 endPos, int m, int n) {
		Build();
	}

	public override void SetSubtype(string subtype) {
		spec = backbone.store.equipmentSpecsById[subtype];
		if (angle % (360 / spec.GetRotations()) != 0) {
			angle = 0;
		}
	}

	/// <summary>
	/// The master tile is under the cursor less the machine's offset to its middle.
	/// </summary>
	public override Vector3 GetToolOffset() {
		return -spec.GetToolOffset(angle);
	}

	/// <summary>
	/// Angles grow anticlockwise (GetSize turns the footprint that way), so clockwise goes down.
	/// </summary>
	public override bool RotateTool(float direction) {
		if (spec.GetRotations() <= 1) {
			return false;
		}
		int step = 360 / spec.GetRotations();
		angle = BrimeTec.mod(angle - (direction > 0 ? step : -step), 360);
		return true;
	}

	private Equipment.BuildSpec GetBuildSpec() {
		return new Equipment.BuildSpec(spec, angle, m, n);
	}

	/// <summary>
	/// Every tile the machine would cover, worked out as Equipment.masterTile claims them, must be
	/// bought (else NO_TILE) and free (else BLOCKED).
	/// </summary>
	private MouseTool.SpaceValid CheckSpace(int m, int n) {
		Vector2 size = spec.GetSize(angle);
		MouseTool.SpaceValid result = MouseTool.SpaceValid.VALID;
		for (int i = Mathf.RoundToInt(Mathf.Min(m, m + size.x)); i <= Mathf.RoundToInt(Mathf.Max(m, m + size.x)); i++) {
			for (int j = Mathf.RoundToInt(Mathf.Min(n, n + size.y)); j <= Mathf.RoundToInt(Mathf.Max(n, n + size.y)); j++) {
				Tile t = backbone.grid.tiles[i, j];
				if (t == null || !t.isPurchased) {
					return MouseTool.SpaceValid.NO_TILE;
				}
				if (t.equipment != null || backbone.grid.equipment[new Coord(i, j)] != null) {
					result = MouseTool.SpaceValid.BLOCKED;
				}
			}
		}
		return result;
	}

	private void Build() {
		if (valid != MouseTool.SpaceValid.VALID) {
			backbone.soundBox.PlaySound("invalid_position", 1f);
			backbone.soundBox.PlaySound("VO.invalid_position", 1f);
			return;
		}
		int cost = backbone.currentGame.playerResearch.GetMachineCost(spec);
		if (!backbone.money.IsHaveEnoughMoney(cost)) {
			backbone.soundBox.PlaySound("cannot_afford", 1f);
			backbone.notificationBox.SetText(BigPharmaBase.SS("&insufficientfunds>"));
			backbone.soundBox.PlaySound("VO.insufficient_funds", 1f);
			return;
		}
		backbone.grid.AddMachineAt(GetBuildSpec());
		backbone.money.SubtractMoney(cost, new Vector3(m, 0, n) + spec.GetToolOffset(angle));
		backbone.currentGame.AddCapitalCost(cost);
		// The tiles are taken now; the next frame's check shows the ghost as blocked.
		valid = MouseTool.SpaceValid.BLOCKED;
	}
}
