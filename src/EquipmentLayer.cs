using UnityEngine;

/// <summary>
/// One animated sprite layer of a piece of equipment (body, belt surface, hatch, shadow, mask,
/// worker...). The layer's name is a clip name pattern: "&lt;a&gt;" stands for the equipment's
/// angle and "&lt;anim&gt;" for the animation asked for, so "port_b_&lt;a&gt;_&lt;anim&gt;" at 90
/// playing "open" plays the clip "port_b_90_open". Mask and shadow layers use the spec's mask and
/// shadow clips instead.
/// </summary>
public class EquipmentLayer : BigPharmaBase
{
	/// <summary>
	/// Layer offsets are given in pixels; this is one pixel in world units.
	/// </summary>
	private const float PIXEL_SIZE = 0.01f;
	private const float COLOR_TWEEN_TIME = 0.5f;

	public EquipmentSpec.LayerInfo layerInfo;

	private EquipmentSpec equipmentSpec;
	private int angle;
	private string currentClip;

	private tk2dSpriteAnimator _animator = null;
	public tk2dSpriteAnimator animator {
		get {
			if (_animator == null) {
				_animator = GetComponent<tk2dSpriteAnimator>();
			}
			return _animator;
		}
	}

	/// <summary>
	/// The layer's library is the one its info names, or else the spec's. It starts on its default
	/// animation, stopped; character layers are registered with the character manager.
	/// </summary>
	public void SetLayerInfo(EquipmentSpec spec, EquipmentSpec.LayerInfo info, int angle)
	{
		equipmentSpec = spec;
		layerInfo = info;
		this.angle = angle;
		gameObject.name = info.name;

		string libraryId = info.animationLibraryId != null ? info.animationLibraryId : spec.animCollection;
		tk2dSpriteAnimation library;
		if (libraryId != null && backbone.animCollectionById.TryGetValue(libraryId, out library)) {
			animator.Library = library;
		}

		transform.localPosition += new Vector3(info.x * PIXEL_SIZE, info.y * PIXEL_SIZE, 0f);

		if (info.order != -1) {
			animator.Sprite.SortingOrder = info.order;
		}

		if (info.cha) {
			backbone.gameScene.characterManager.RegisterCharacter(this);
		}

		SetAnimation(info.defaultAnim, false);
	}

	/// <summary>
	/// Switches to the clip for animation (null keeps the default animation). With play false the
	/// clip is only shown, not run.
	/// </summary>
	public void SetAnimation(string animation, bool play)
	{
		currentClip = GetClipName(animation);
		animator.Play(currentClip);
		if (!play) {
			animator.Pause();
		}
	}

	public void Play(float speed)
	{
		if (currentClip == null) {
			return;
		}
		animator.Play(currentClip);
		animator.ClipFps = animator.ClipFps * speed;
	}

	public void Pause()
	{
		animator.Pause();
	}

	public void Stop()
	{
		animator.Stop();
	}

	public void SetColor(Color c)
	{
		Go.killAllTweensWithTarget(animator.Sprite);
		animator.Sprite.color = c;
	}

	public void TweenColor(Color startColor, Color endColor)
	{
		Go.killAllTweensWithTarget(animator.Sprite);
		animator.Sprite.color = startColor;
		Go.to(animator.Sprite, COLOR_TWEEN_TIME, new GoTweenConfig().colorProp("color", endColor, false).setEaseType(GoEaseType.QuadInOut));
	}

	private string GetClipName(string animation)
	{
		if (animation == null) {
			animation = layerInfo.defaultAnim;
		}
		if (layerInfo.mask) {
			return equipmentSpec.GetMaskAnimation(angle, animation);
		}
		if (layerInfo.shadow) {
			return equipmentSpec.GetShadowAnimation(angle);
		}
		string clip = layerInfo.name.Replace("<a>", angle.ToString());
		if (animation != null) {
			clip = clip.Replace("<anim>", animation);
		}
		return clip;
	}
}
