using UnityEngine;

/// <summary>
/// One puff of steam: it waits out its delay, then drifts and fades away and destroys itself.
/// </summary>
public class Steam : BigPharmaBase {

	private const float LIFETIME = 0.8f;
	private const float RISE_SPEED = 0.6f;

	private float delay;
	private float age;
	private Color color = Color.white;
	private Vector3 drift = Vector3.zero;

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
	/// clip is a steam animation name such as "steam_comp01"; drift is the sideways movement per
	/// second in world units; delay is in seconds.
	/// </summary>
	public void Play(string clip, Color color, Vector3 drift, float delay) {
		this.color = color;
		this.drift = drift;
		this.delay = delay;
		age = 0;
		sprite.SetSprite(clip + "_0000");
		sprite.color = new Color(color.r, color.g, color.b, 0);
	}

	private void Update() {
		if (delay > 0) {
			delay -= Time.deltaTime;
			return;
		}
		age += Time.deltaTime;
		if (age >= LIFETIME) {
			Destroy(gameObject);
			return;
		}
		float t = age / LIFETIME;
		transform.position += (drift + Vector3.up * RISE_SPEED) * Time.deltaTime;
		// Full strength at once, then fading linearly to nothing.
		sprite.color = new Color(color.r, color.g, color.b, color.a * (1 - t));
	}
}
