// Stand-in for the engine (UnityEngine): colliders and audio as plain holders (no physics, no sound).
using System;

namespace UnityEngine {
	public class Collider : Component {
		public bool enabled { get; set; } = true;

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
	}

	/// <summary>Plays nothing: a holder of its settings and of whether it is "playing".</summary>
	public class AudioSource : Behaviour {
		bool playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }

		public bool isPlaying {
			get { return playing && enabled && gameObject.activeInHierarchy; }
		}

		// Without a clip nothing plays, as in the engine.
		public void Play() {
			playing = clip != null;
		}

		public void PlayDelayed(float delay) {
			Play();
		}

		public void Stop() {
			playing = false;
		}
	}
}
