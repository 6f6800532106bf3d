// Stand-in for the engine (UnityEngine): Transform, the parent/child tree with local and world
// position, rotation and scale (real maths), and Find by path (placeholders answer every path).
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component {
		internal List<Transform> children = new List<Transform>();
		Transform _parent;

		public Vector3 localPosition { get; set; } = Vector3.zero;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		internal override void ResetClone() {
			base.ResetClone();
			children = new List<Transform>();
			_parent = null;
		}

		// ---- hierarchy ----

		public Transform parent {
			get { return _parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p, bool worldPositionStays) {
			if (ReferenceEquals(p, _parent)) {
				return;
			}
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			AttachParent(p);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 parentScale = _parent == null ? Vector3.one : _parent.lossyScale;
				localScale = new Vector3(Div(scale.x, parentScale.x), Div(scale.y, parentScale.y), Div(scale.z, parentScale.z));
			}
			bool nowActive = gameObject.activeInHierarchy;
			if (nowActive && !wasActive) {
				GameObject.ActivateTree(gameObject);
			} else if (wasActive && !nowActive) {
				GameObject.DeactivateTree(gameObject);
			}
		}

		static float Div(float a, float b) {
			return b == 0f ? a : a / b;
		}

		// Re-links without touching local values or activation.
		internal void AttachParent(Transform p) {
			if (_parent != null) {
				_parent.children.Remove(this);
			}
			_parent = p;
			if (p != null) {
				p.children.Add(this);
			}
		}

		public int childCount {
			get { return children.Count; }
		}

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here, where the
		/// engine throws its own exception.
		/// </summary>
		public Transform GetChild(int index) {
			return children[index];
		}

		/// <summary>Finds a child by name or path ("A/B"). On a placeholder a missing child is made as a
		/// blank placeholder (with the parts of the path before it).</summary>
		public Transform Find(string name) {
			bool makesMissing = gameObject.isPlaceholder && !destroyed;
			Transform t = this;
			foreach (string part in name.Split('/')) {
				if (part.Length == 0) {
					continue;
				}
				Transform next = t.FindChildNamed(part);
				if (next == null) {
					if (!makesMissing) {
						return null;
					}
					GameObject child = GameObject.Placeholder(part);
					child.layer = gameObject.layer;
					child.transform.AttachParent(t);
					if (child.activeInHierarchy) {
						GameObject.ActivateTree(child);
					}
					next = child.transform;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) {
			return Find(name);
		}

		Transform FindChildNamed(string name) {
			foreach (Transform c in children) {
				if (c.gameObject.name == name && !c.destroyed) {
					return c;
				}
			}
			return null;
		}

		// ---- world space ----

		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 lossyScale {
			get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
		}

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
		}

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
			return _parent == null ? local : _parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 local = _parent == null ? p : _parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (local - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}

		public Vector3 TransformDirection(Vector3 d) {
			return rotation * d;
		}

		// Moves in the transform's own axes.
		public void Translate(Vector3 translation) {
			position += TransformDirection(translation);
		}

		public void Translate(float x, float y, float z) {
			Translate(new Vector3(x, y, z));
		}
	}
}
