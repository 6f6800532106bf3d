using UnityEngine;

/// <summary>
/// The see-through picture of a piece of equipment that a Ghost shows where it would be built.
/// </summary>
public class GhostSprite : BigPharmaBase {

	private tk2dSprite _sprite = null;
	public tk2dSprite sprite {
		get {
			if (_sprite == null) {
				_sprite = GetComponent<tk2dSprite>();
			}
			return _sprite;
		}
	}

	/// <summary>
	/// The equipment's sprite for its rotation: spriteName then the angle, e.g. "belt_90".
	/// </summary>
	public void SetEquipment(EquipmentSpec spec, int angle) {
		sprite.SetSprite(spec.spriteName + "_" + angle);
	}

	public void SetColor(Color color) {
		sprite.color = color;
	}
}
