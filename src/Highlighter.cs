using UnityEngine;

/// <summary>
/// The single-tile highlight a tool shows under the cursor. It sits in the game scene; tools move
/// it with gameObject.transform.position and tint it through sprite.
/// </summary>
public class Highlighter : BigPharmaBase {

	private tk2dSprite _sprite = null;
	public tk2dSprite sprite {
		get {
			if (_sprite == null) {
				_sprite = transform.Find("Sprite").GetComponent<tk2dSprite>();
			}
			return _sprite;
		}
	}

	public bool tileHighlightVisible {
		set {
			sprite.gameObject.SetActive(value);
		}
	}
}
