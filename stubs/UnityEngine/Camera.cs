// Stand-in for the engine (UnityEngine): Camera. Orthographic views: screen, viewport and world
// points and rays are worked out from the camera transform's position and rotation.

namespace UnityEngine {
	/// <summary>
	/// Every conversion here uses orthographic math and a viewport fixed to the whole target,
	/// whereas a Unity camera can also be perspective (its default) and has a settable viewport
	/// rect.
	/// </summary>
	public class Camera : Behaviour {
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public RenderTexture targetTexture { get; set; }
		// The viewport: the whole screen.
		Rect rect = new Rect(0f, 0f, 1f, 1f);

		int targetWidth {
			get { return targetTexture != null ? targetTexture.width : Screen.width; }
		}

		int targetHeight {
			get { return targetTexture != null ? targetTexture.height : Screen.height; }
		}

		public int pixelWidth {
			get { return (int)(rect.width * targetWidth); }
		}

		public int pixelHeight {
			get { return (int)(rect.height * targetHeight); }
		}

		Rect pixelRect {
			get { return new Rect(rect.x * targetWidth, rect.y * targetHeight, pixelWidth, pixelHeight); }
		}

		public float aspect {
			get { return pixelHeight == 0 ? 1f : pixelWidth / (float)pixelHeight; }
		}

		// ---- points and rays ----

		public Vector3 ViewportToScreenPoint(Vector3 p) {
			Rect r = pixelRect;
			return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 p) {
			float h = orthographicSize;
			Vector3 local = new Vector3((p.x - 0.5f) * 2f * h * aspect, (p.y - 0.5f) * 2f * h, p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 p) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = orthographicSize;
			return new Vector3(local.x / (2f * h * aspect) + 0.5f, local.y / (2f * h) + 0.5f, local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p) {
			return ViewportToScreenPoint(WorldToViewportPoint(p));
		}

		public Ray ViewportPointToRay(Vector3 p) {
			Vector3 origin = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
			return new Ray(origin, transform.forward);
		}
	}
}
