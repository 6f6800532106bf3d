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

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal int resumeFrame;
		internal float resumeTime = -1f;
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

		static MethodInfo FindMethod(Type type, string name, int parameterCount) {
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
			return (Action)Delegate.CreateDelegate(typeof(Action), this, m);
		}

		internal void BindFrameMessages() {
			update = MakeAction("Update");
			lateUpdate = MakeAction("LateUpdate");
			onGUI = MakeAction("OnGUI");
			fixedUpdate = MakeAction("FixedUpdate");
			onRenderImage = FindMethod(GetType(), "OnRenderImage", 2);
		}

		// Calls a message (a method without arguments) by name, if the behaviour has it.
		internal void CallMessage(string name) {
			MethodInfo m = FindMethod(GetType(), name, 0);
			if (m == null) {
				return;
			}
			try {
				m.Invoke(this, null);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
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
			// The engine runs a Start that returns IEnumerator as a coroutine. Here the call's
			// return value is dropped, so the body of such a Start never runs.
			CallMessage("Start");
		}

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine) {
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

		public void StopAllCoroutines() {
			Engine.StopCoroutines(this);
		}
	}
}
