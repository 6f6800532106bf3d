// Stand-in for the engine (UnityEngine): colliders and audio as plain holders (no physics, no sound).
using System;

namespace UnityEngine {
	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		public virtual Bounds bounds {
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds {
			get {
				Vector3 s = Vector3.Scale(transform.lossyScale, size);
				return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public class AudioClip : Object {
		public float length { get; set; }
		public int samples { get; set; }
		public int channels { get; set; } = 1;
		public int frequency { get; set; } = 44100;
	}

	/// <summary>Plays nothing: a holder of its settings and of whether it is "playing".</summary>
	public class AudioSource : Behaviour {
		bool playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }
		public bool ignoreListenerVolume { get; set; }

		public bool isPlaying {
			get { return playing && enabled && gameObject.activeInHierarchy; }
		}

		public void Play() {
			playing = true;
			time = 0f;
		}

		public void Play(ulong delay) {
			Play();
		}

		public void PlayDelayed(float delay) {
			Play();
		}

		public void PlayOneShot(AudioClip clip) {
		}

		public void PlayOneShot(AudioClip clip, float volumeScale) {
		}

		public void Stop() {
			playing = false;
		}

		public void Pause() {
			playing = false;
		}

		public void UnPause() {
			playing = true;
		}
	}

	public class AudioListener : Behaviour {
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
