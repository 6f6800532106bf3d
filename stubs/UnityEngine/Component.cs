// Stand-in for the engine (UnityEngine): Component and Behaviour.
using System;

namespace UnityEngine {
	public class Component : Object {
		GameObject _gameObject;

		public Component() {
			_gameObject = GameObject.constructing;
		}

		internal void AttachTo(GameObject go) {
			_gameObject = go;
			go.components.Add(this);
			Engine.RegisterComponent(this);
		}

		internal override void ResetClone() {
			base.ResetClone();
			_gameObject = null;
		}

		// Awake/OnEnable when the object becomes active (MonoBehaviour overrides).
		internal virtual void Activate() {
		}

		// OnDisable when the object becomes inactive.
		internal virtual void Deactivate() {
		}

		// OnDestroy when removed.
		internal virtual void CallOnDestroy() {
		}

		public GameObject gameObject {
			get { return _gameObject; }
		}

		public Transform transform {
			get { return _gameObject == null ? null : _gameObject.transform; }
		}

		public override string name {
			get { return _gameObject == null ? base.name : _gameObject.name; }
			set {
				if (_gameObject == null) {
					base.name = value;
				} else {
					_gameObject.name = value;
				}
			}
		}

		// The old engine's shortcuts for GetComponent (so a placeholder answers them too).
		public Collider collider {
			get { return _gameObject.GetComponent(typeof(Collider)) as Collider; }
		}

		public Camera camera {
			get { return _gameObject.GetComponent(typeof(Camera)) as Camera; }
		}

		public T GetComponent<T>() {
			return _gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type) {
			return _gameObject.GetComponent(type);
		}

		public T GetComponentInChildren<T>() {
			return _gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() {
			return _gameObject.GetComponentsInChildren<T>();
		}
	}

	public class Behaviour : Component {
		bool _enabled = true;

		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value) {
					return;
				}
				_enabled = value;
				OnEnabledChanged();
			}
		}

		public bool isActiveAndEnabled {
			get { return _enabled && gameObject != null && gameObject.activeInHierarchy; }
		}

		internal virtual void OnEnabledChanged() {
		}
	}
}
