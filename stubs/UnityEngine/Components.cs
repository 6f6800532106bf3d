// Stand-in for the engine (UnityEngine): colliders and audio as plain holders (no physics, no sound).
namespace UnityEngine {
	public class Collider : Component {
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider {
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class AudioClip : Object {
	}

	/// <summary>Plays nothing: a holder of its settings.</summary>
	public class AudioSource : Behaviour {
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }

		public void Play() {
		}

		public void PlayDelayed(float delay) {
		}

		public void Stop() {
		}
	}
}
