using UnityEngine;

/// <summary>
/// Preview of one piece a tool would build, tinted by whether it can be built there.
/// </summary>
public class Ghost : BigPharmaBase {

	private EquipmentSpec spec;
	private int angle = -1;

	private GhostSprite _ghostSprite = null;
	public GhostSprite ghostSprite {
		get {
			if (_ghostSprite == null) {
				_ghostSprite = backbone.CreateGhostSprite();
				_ghostSprite.transform.parent = transform;
				_ghostSprite.transform.localPosition = Vector3.zero;
			}
			return _ghostSprite;
		}
	}

	/// <summary>
	/// Moves the ghost onto the spec's tile and shows the spec's piece at its angle. The picture is
	/// only changed when the piece or angle differs from the last one shown.
	/// </summary>
	public void AssignGhostSpec(Equipment.BuildSpec buildSpec, bool blocked) {
		transform.position = buildSpec.GetPosition();
		if (buildSpec.spec != spec || buildSpec.angle != angle) {
			spec = buildSpec.spec;
			angle = buildSpec.angle;
			ghostSprite.SetEquipment(spec, angle);
		}
		if (blocked) {
			ghostSprite.SetColor(backbone.BLOCKED_GHOST);
		} else {
			ghostSprite.SetColor(backbone.VALID_GHOST);
		}
	}
}
