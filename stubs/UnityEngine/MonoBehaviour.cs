// Stand-in for the engine (UnityEngine): MonoBehaviour (the engine's messages, called by
// reflection) and coroutines with their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class YieldInstruction {
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction {
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal int resumeFrame;
		internal float resumeTime = -1f;
		internal bool endOfFrame;
		internal Coroutine waitingOn;
		internal List<Coroutine> waiters;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;
		// OnEnable was called and OnDisable not since.
		internal bool live;
		internal Action update;
		internal Action lateUpdate;
		internal Action onGUI;
		internal Action fixedUpdate;
		internal MethodInfo onRenderImage;

		internal override void ResetClone() {
			base.ResetClone();
			awoken = false;
			started = false;
			live = false;
			update = lateUpdate = onGUI = fixedUpdate = null;
			onRenderImage = null;
		}

		// ---- the engine's messages ----

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static MethodInfo FindMethod(Type type, string name, int parameterCount) {
			Dictionary<string, MethodInfo> methods;
			if (!messageCache.TryGetValue(type, out methods)) {
				methods = new Dictionary<string, MethodInfo>();
				messageCache[type] = methods;
			}
			string key = name + "/" + parameterCount;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) {
				return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition) {
						found = m;
						break;
					}
				}
				if (found != null) {
					break;
				}
			}
			methods[key] = found;
			return found;
		}

		Action MakeAction(string name) {
			MethodInfo m = FindMethod(GetType(), name, 0);
			if (m == null) {
				return null;
			}
			if (m.ReturnType == typeof(void)) {
				return (Action)Delegate.CreateDelegate(typeof(Action), this, m);
			}
			return delegate { m.Invoke(this, null); };
		}

		internal void BindFrameMessages() {
			update = MakeAction("Update");
			lateUpdate = MakeAction("LateUpdate");
			onGUI = MakeAction("OnGUI");
			fixedUpdate = MakeAction("FixedUpdate");
			onRenderImage = FindMethod(GetType(), "OnRenderImage", 2);
		}

		// Calls a message by name (no argument, or one if the method takes one). False if there's none.
		internal bool CallMessage(string name, object arg) {
			MethodInfo m = arg == null ? null : FindMethod(GetType(), name, 1);
			object[] args = m == null ? null : new object[] { arg };
			if (m == null) {
				m = FindMethod(GetType(), name, 0);
			}
			if (m == null && arg == null) {
				m = FindMethod(GetType(), name, 1);
				args = new object[] { null };
			}
			if (m == null) {
				return false;
			}
			try {
				object result = m.Invoke(this, args);
				if (result is IEnumerator) {
					StartCoroutine((IEnumerator)result);
				}
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			} catch (Exception e) {
				Debug.LogException(e);
			}
			return true;
		}

		internal bool CallMessage(string name) {
			return CallMessage(name, null);
		}

		internal override void Activate() {
			if (!awoken) {
				awoken = true;
				CallMessage("Awake");
				if (destroyed || destroyPending || !gameObject.activeInHierarchy) {
					return;
				}
			}
			if (enabled && !live) {
				live = true;
				CallMessage("OnEnable");
			}
		}

		internal override void Deactivate() {
			StopAllCoroutines();
			if (live) {
				live = false;
				CallMessage("OnDisable");
			}
		}

		internal override void OnEnabledChanged() {
			if (gameObject == null || !gameObject.activeInHierarchy || !awoken) {
				return;
			}
			if (enabled && !live) {
				live = true;
				CallMessage("OnEnable");
			} else if (!enabled && live) {
				live = false;
				CallMessage("OnDisable");
			}
		}

		internal override void CallOnDestroy() {
			if (live) {
				live = false;
				CallMessage("OnDisable");
			}
			StopAllCoroutines();
			if (awoken) {
				CallMessage("OnDestroy");
			}
		}

		// Start runs before the first Update, once, when enabled and active.
		internal void RunStart() {
			started = true;
			CallMessage("Start");
		}

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) {
				return null;
			}
			if (gameObject == null || !gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.owner = this;
			c.routine = routine;
			Engine.AddCoroutine(c);
			Engine.StepCoroutine(c);
			return c;
		}

		public Coroutine StartCoroutine(string methodName) {
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value) {
			MethodInfo m = value == null ? FindMethod(GetType(), methodName, 0) : FindMethod(GetType(), methodName, 1);
			if (m == null) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)m.Invoke(this, value == null ? null : new object[] { value });
			Coroutine c = StartCoroutine(routine);
			if (c != null) {
				c.methodName = methodName;
			}
			return c;
		}

		public void StopCoroutine(IEnumerator routine) {
			Engine.StopCoroutines(this, c => c.routine == routine);
		}

		public void StopCoroutine(Coroutine routine) {
			Engine.StopCoroutines(this, c => c == routine);
		}

		public void StopCoroutine(string methodName) {
			Engine.StopCoroutines(this, c => c.methodName == methodName);
		}

		public void StopAllCoroutines() {
			Engine.StopCoroutines(this, c => true);
		}

		public static void print(object message) {
			Debug.Log(message);
		}
	}
}
