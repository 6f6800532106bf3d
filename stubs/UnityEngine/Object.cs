// Stand-in for the engine (UnityEngine): the base Object with the engine's null semantics,
// Instantiate (deep clone of a GameObject hierarchy), Destroy and the Find functions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public enum HideFlags {
		HideAndDontSave = 61
	}

	public class Object {
		static int nextId = 0;
		int instanceId = ++nextId;
		string _name = "";
		// Really destroyed (the engine's "fake null").
		internal bool destroyed;
		// Destroy was called; removal happens at the end of the frame.
		internal bool destroyPending;

		public HideFlags hideFlags { get; set; }

		public virtual string name {
			get { return _name; }
			set { _name = value; }
		}

		public override string ToString() {
			return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other) {
			if (other == null) {
				return destroyed;
			}
			Object o = other as Object;
			return o != null && this == o;
		}

		public override int GetHashCode() {
			return instanceId;
		}

		internal static bool IsNull(Object o) {
			return (object)o == null || o.destroyed;
		}

		public static bool operator ==(Object x, Object y) {
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull) {
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) {
			return !(x == y);
		}

		// ---- Destroy ----

		public static void Destroy(Object obj) {
			if (IsNull(obj) || obj.destroyPending) {
				return;
			}
			obj.destroyPending = true;
			Engine.QueueDestroy(obj);
		}

		public static void DestroyImmediate(Object obj) {
			if (IsNull(obj)) {
				return;
			}
			Engine.DestroyNow(obj);
		}

		// Called when the object is really removed.
		internal virtual void DestroyInternal() {
			destroyed = true;
		}

		// ---- Find ----

		public static T FindObjectOfType<T>() where T : Object {
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type) {
			foreach (Object o in Engine.FindLive(type)) {
				return o;
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			List<T> list = new List<T>();
			foreach (Object o in Engine.FindLive(typeof(T))) {
				list.Add((T)o);
			}
			return list.ToArray();
		}

		// ---- Instantiate ----

		public static T Instantiate<T>(T original) where T : Object {
			return (T)CloneObject(original);
		}

		// Called on a fresh memberwise copy: give it its own identity.
		internal virtual void ResetClone() {
			instanceId = ++nextId;
			destroyed = false;
			destroyPending = false;
		}

		internal Object ShallowCopy() {
			Object copy = (Object)MemberwiseClone();
			copy.ResetClone();
			return copy;
		}

		static Object CloneObject(Object original) {
			if (IsNull(original)) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null) {
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject sourceRoot = go != null ? go : comp.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject cloneRoot = CloneHierarchy(sourceRoot, map);
			cloneRoot.name = sourceRoot.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map) {
				Component c = pair.Value as Component;
				if (c != null && !(c is Transform)) {
					RemapFields(c, map);
				}
			}
			Transform t = cloneRoot.transform;
			Transform src = sourceRoot.transform;
			t.localPosition = src.position;
			t.localRotation = src.rotation;
			cloneRoot.RunActivation();
			if (comp != null) {
				return map[comp];
			}
			return cloneRoot;
		}

		static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map) {
			GameObject clone = new GameObject(source.name);
			map[source] = clone;
			clone.CopySettingsFrom(source);
			Transform st = source.transform;
			Transform ct = clone.transform;
			map[st] = ct;
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			foreach (Component c in source.components) {
				if (c is Transform || IsNull(c)) {
					continue;
				}
				// The engine copies only serialized fields and leaves the others at their initial
				// values. This memberwise copy carries every field, private ones included.
				Component copy = (Component)c.ShallowCopy();
				copy.AttachTo(clone);
				map[c] = copy;
			}
			for (int i = 0; i < st.childCount; i++) {
				GameObject child = CloneHierarchy(st.GetChild(i).gameObject, map);
				child.transform.AttachParent(ct);
			}
			return clone;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] CloneFields(Type type) {
			FieldInfo[] fields;
			if (fieldCache.TryGetValue(type, out fields)) {
				return fields;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
					&& t != typeof(Component) && t != typeof(Object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && f.FieldType != typeof(string)) {
						list.Add(f);
					}
				}
			}
			fields = list.ToArray();
			fieldCache[type] = fields;
			return fields;
		}

		// Point the copied fields of a cloned component at the clones of objects inside the copied
		// hierarchy; give it its own arrays and lists; drop delegates (the engine never copies them).
		static void RemapFields(Component c, Dictionary<Object, Object> map) {
			foreach (FieldInfo f in CloneFields(c.GetType())) {
				object v = f.GetValue(c);
				if (v == null) {
					continue;
				}
				object remapped = RemapValue(v, map);
				if (!ReferenceEquals(remapped, v)) {
					f.SetValue(c, remapped);
				}
			}
		}

		static object RemapValue(object v, Dictionary<Object, Object> map) {
			if (v is Object) {
				Object mapped;
				return map.TryGetValue((Object)v, out mapped) ? mapped : v;
			}
			if (v is Delegate) {
				return null;
			}
			if (v is Array) {
				Array a = (Array)((Array)v).Clone();
				if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType) {
					for (int i = 0; i < a.Length; i++) {
						object e = a.GetValue(i);
						if (e is Object) {
							a.SetValue(RemapValue(e, map), i);
						}
					}
				}
				return a;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList list = (IList)Activator.CreateInstance(t, v);
				for (int i = 0; i < list.Count; i++) {
					if (list[i] is Object) {
						list[i] = RemapValue(list[i], map);
					}
				}
				return list;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) {
				// The engine does not copy dictionaries or sets at all. Here the clone gets a copy
				// of the same entries, and no Objects in them are remapped.
				return t.GetConstructor(new Type[] { typeof(IDictionary<,>).MakeGenericType(t.GetGenericArguments()) }).Invoke(new object[] { v });
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(HashSet<>)) {
				return t.GetConstructor(new Type[] { typeof(IEnumerable<>).MakeGenericType(t.GetGenericArguments()) }).Invoke(new object[] { v });
			}
			// An instance of any other class is shared with the original. The engine instead gives
			// the clone its own copy of a serializable class.
			return v;
		}
	}
}
