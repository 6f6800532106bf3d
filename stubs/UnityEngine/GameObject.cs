// Stand-in for the engine (UnityEngine): GameObject, with components, activation, Find, and the
// blank placeholders that stand for the engine's prefabs.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public sealed class GameObject : Object {
		// The object a component being constructed belongs to (read by Component's constructor).
		[ThreadStatic] internal static GameObject constructing;

		internal List<Component> components = new List<Component>();
		bool _activeSelf = true;
		Transform _transform;

		public int layer { get; set; }
		// A blank placeholder for a prefab or scene object that isn't written.
		public bool isPlaceholder;
		// A prefab (an asset, not in the scene): never active, not found; its clones are scene objects.
		internal bool isAsset;

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) {
			this.name = name;
			GameObject prev = constructing;
			constructing = this;
			try {
				_transform = new Transform();
			} finally {
				constructing = prev;
			}
			_transform.AttachTo(this);
			Engine.Register(this);
		}

		/// <summary>Makes a blank placeholder object (the stand-in for a prefab that isn't written).</summary>
		public static GameObject Placeholder(string name) {
			GameObject go = new GameObject(name);
			go.isPlaceholder = true;
			return go;
		}

		internal void CopySettingsFrom(GameObject source) {
			_activeSelf = source._activeSelf;
			layer = source.layer;
			isPlaceholder = source.isPlaceholder;
			hideFlags = source.hideFlags;
		}

		public Transform transform {
			get { return _transform; }
		}

		// ---- activation ----

		public bool activeSelf {
			get { return _activeSelf; }
		}

		public bool activeInHierarchy {
			get {
				if (!_activeSelf || destroyed || isAsset) {
					return false;
				}
				Transform p = _transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value) {
			if (value == _activeSelf) {
				return;
			}
			bool was = activeInHierarchy;
			_activeSelf = value;
			bool now = activeInHierarchy;
			if (now && !was) {
				ActivateTree(this);
			} else if (was && !now) {
				DeactivateTree(this);
			}
		}

		// Runs Awake/OnEnable on this object and its active children, if it is active in the hierarchy.
		internal void RunActivation() {
			if (activeInHierarchy) {
				ActivateTree(this);
			}
		}

		internal static void ActivateTree(GameObject g) {
			if (!g._activeSelf || g.destroyed) {
				return;
			}
			foreach (Component c in g.components.ToArray()) {
				if (!g.activeInHierarchy) {
					return;
				}
				if (!c.destroyed) {
					c.Activate();
				}
			}
			foreach (Transform child in g._transform.children.ToArray()) {
				if (child.parent == g._transform) {
					ActivateTree(child.gameObject);
				}
			}
		}

		// OnDisable on the object (whose own flag may just have been cleared) and its active children.
		internal static void DeactivateTree(GameObject g) {
			if (g.destroyed) {
				return;
			}
			foreach (Component c in g.components.ToArray()) {
				if (!c.destroyed) {
					c.Deactivate();
				}
			}
			foreach (Transform child in g._transform.children.ToArray()) {
				if (child.gameObject._activeSelf) {
					DeactivateTree(child.gameObject);
				}
			}
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			return AddComponent(type, false);
		}

		// fromPrefab: added as a prefab holds it (the Player's add), so the engine's serializer has given
		// its public array and list fields empty values before Awake.
		public Component AddComponent(Type type, bool fromPrefab) {
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(req.m_Type0, false) == null) {
					AddComponent(req.m_Type0);
				}
			}
			Component c;
			GameObject prev = constructing;
			constructing = this;
			try {
				c = (Component)Activator.CreateInstance(type, true);
			} catch (TargetInvocationException e) {
				throw e.InnerException;
			} finally {
				constructing = prev;
			}
			c.AttachTo(this);
			if (fromPrefab) {
				FillEmptyCollections(c);
			}
			if (isPlaceholder) {
				FillPrefabFields(c);
			}
			if (activeInHierarchy) {
				c.Activate();
			}
			return c;
		}

		// The engine's serializer gives a prefab's component empty arrays and lists for the public array
		// and list fields that nothing set.
		static void FillEmptyCollections(Component c) {
			for (Type t = c.GetType(); t.Assembly != typeof(GameObject).Assembly; t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
					Type ft = f.FieldType;
					bool list = ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>);
					if ((ft.IsSZArray || list) && !f.IsInitOnly && !f.IsNotSerialized && f.GetValue(c) == null) {
						f.SetValue(c, list ? Activator.CreateInstance(ft) : Array.CreateInstance(ft.GetElementType(), 0));
					}
				}
			}
		}

		// A component on a placeholder stands for one set up in the editor, so each GameObject field the
		// editor would have set (a public one) that is still null is filled with a blank
		// placeholder named after the field without "Prefab" (mainMenuPrefab -> MainMenu): a prefab
		// (not in the scene) for a field ending in "Prefab", else a child of the component's object.
		// The same goes for such a field typed as a UI group the editor links a component to (a type
		// marked [EditorLinked]: tk2d's toggle-button group and scrollable area, which the code reads
		// and never sets): it is filled with a blank child named after the field (toggleGroup ->
		// ToggleGroup) holding that component. Other component-typed fields are left null: the code
		// sets them itself, and null may mean "none" (a selected button, an open dialog).
		static readonly Dictionary<Type, FieldInfo[]> editorFields = new Dictionary<Type, FieldInfo[]>();

		static void FillPrefabFields(Component c) {
			FieldInfo[] fields;
			if (!editorFields.TryGetValue(c.GetType(), out fields)) {
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = c.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						bool linked = f.FieldType == typeof(GameObject) || f.FieldType.IsDefined(typeof(EditorLinkedAttribute), false);
						if (linked && !f.IsInitOnly && !f.IsNotSerialized && f.IsPublic) {
							list.Add(f);
						}
					}
				}
				fields = list.ToArray();
				editorFields[c.GetType()] = fields;
			}
			foreach (FieldInfo f in fields) {
				if (f.GetValue(c) != null) {
					continue;
				}
				bool isPrefab = f.FieldType == typeof(GameObject) && f.Name.EndsWith("Prefab") && f.Name.Length > 6;
				string placeholderName = isPrefab ? f.Name.Substring(0, f.Name.Length - 6) : f.Name;
				placeholderName = char.ToUpperInvariant(placeholderName[0]) + placeholderName.Substring(1);
				if (isPrefab) {
					GameObject prefab = Placeholder(placeholderName);
					prefab.isAsset = true;
					f.SetValue(c, prefab);
				} else if (f.FieldType == typeof(GameObject)) {
					f.SetValue(c, c.transform.Find(placeholderName).gameObject);
				} else {
					f.SetValue(c, c.transform.Find(placeholderName).GetComponent(f.FieldType));
				}
			}
		}

		public T GetComponent<T>() {
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type) {
			return GetComponent(type, true);
		}

		internal Component GetComponent(Type type, bool placeholderAdds) {
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c) && !c.destroyed) {
					return c;
				}
			}
			if (placeholderAdds && isPlaceholder && !destroyed && !type.IsAbstract && !type.IsInterface
					&& typeof(Component).IsAssignableFrom(type)) {
				Component added = AddComponent(type);
				foreach (Type companion in CompanionsOf(type)) {
					if (GetComponent(companion, false) == null) {
						AddComponent(companion);
					}
				}
				return added;
			}
			return null;
		}

		// A component a placeholder adds on request comes with the stand-in components marked
		// [AddedWith] its type: in this tk2d game every camera is a tk2dCamera, so a Camera asked of a
		// placeholder comes with its tk2dCamera.
		static Dictionary<Type, List<Type>> companions;

		static List<Type> CompanionsOf(Type type) {
			if (companions == null) {
				companions = new Dictionary<Type, List<Type>>();
				foreach (Type t in typeof(GameObject).Assembly.GetTypes()) {
					foreach (AddedWithAttribute a in t.GetCustomAttributes(typeof(AddedWithAttribute), false)) {
						if (!companions.ContainsKey(a.type)) {
							companions[a.type] = new List<Type>();
						}
						companions[a.type].Add(t);
					}
				}
			}
			List<Type> list;
			return companions.TryGetValue(type, out list) ? list : new List<Type>();
		}

		public Component GetComponent(string type) {
			foreach (Component c in components) {
				if (!c.destroyed && c.GetType().Name == type) {
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>() {
			List<T> list = new List<T>();
			foreach (Component c in components) {
				if (c is T && !c.destroyed) {
					list.Add((T)(object)c);
				}
			}
			return list.ToArray();
		}

		// Active objects only, as in the engine; a placeholder with none answers as GetComponent does.
		public T GetComponentInChildren<T>() {
			List<Component> list = new List<Component>();
			CollectInChildren(this, typeof(T), list, true);
			if (list.Count > 0) {
				return (T)(object)list[0];
			}
			return isPlaceholder ? GetComponent<T>() : default(T);
		}

		public T[] GetComponentsInChildren<T>() {
			List<Component> list = new List<Component>();
			CollectInChildren(this, typeof(T), list, false);
			T[] result = new T[list.Count];
			for (int i = 0; i < result.Length; i++) {
				result[i] = (T)(object)list[i];
			}
			return result;
		}

		static bool CollectInChildren(GameObject g, Type type, List<Component> list, bool firstOnly) {
			if (!g.activeInHierarchy) {
				return false;
			}
			foreach (Component c in g.components) {
				if (type.IsInstanceOfType(c) && !c.destroyed) {
					list.Add(c);
					if (firstOnly) {
						return true;
					}
				}
			}
			foreach (Transform child in g._transform.children) {
				if (CollectInChildren(child.gameObject, type, list, firstOnly)) {
					return true;
				}
			}
			return false;
		}

		// ---- find ----

		/// <summary>Finds an active object by name.</summary>
		public static GameObject Find(string name) {
			foreach (GameObject g in Engine.LiveGameObjects()) {
				if (g.name == name && g.activeInHierarchy) {
					return g;
				}
			}
			return null;
		}

		internal override void DestroyInternal() {
			base.DestroyInternal();
			foreach (Component c in components) {
				c.DestroyInternal();
			}
		}
	}

	// Marks a component type that the editor links other components to by a field (see
	// FillPrefabFields): a placeholder fills such a null field with a blank child holding one.
	[AttributeUsage(AttributeTargets.Class)]
	internal sealed class EditorLinkedAttribute : Attribute {
	}

	// Marks a stand-in component that a placeholder adds along with a component of the given type
	// (see CompanionsOf).
	[AttributeUsage(AttributeTargets.Class)]
	internal sealed class AddedWithAttribute : Attribute {
		public readonly Type type;

		public AddedWithAttribute(Type type) {
			this.type = type;
		}
	}
}
