// Stand-in for 2D Toolkit (tk2d): tk2dSpriteAnimator, which plays a clip of its animation library on
// the sprite beside it. No frames are loaded here, so it keeps only the library and the clip's rate.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour {
	// A clip's frame rate when it starts.
	const float DEFAULT_CLIP_FPS = 30f;

	tk2dSpriteAnimation library;
	tk2dBaseSprite _sprite;
	float clipFps = DEFAULT_CLIP_FPS;

	public tk2dSpriteAnimation Library {
		get { return library; }
		set { library = value; }
	}

	// The sprite on this object that shows the frames.
	public tk2dBaseSprite Sprite {
		get {
			if (_sprite == null) {
				_sprite = GetComponent<tk2dBaseSprite>();
				if (_sprite == null) {
					_sprite = gameObject.AddComponent<tk2dSprite>();
				}
			}
			return _sprite;
		}
	}

	// Frames a second of the playing clip; Play resets it to the clip's own rate.
	public float ClipFps {
		get { return clipFps; }
		set { clipFps = value; }
	}

	// Starts the named clip from its first frame (and unpauses).
	public void Play(string name) {
		clipFps = DEFAULT_CLIP_FPS;
	}

	public void Pause() {
	}

	public void Stop() {
	}
}
