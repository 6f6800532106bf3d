// Stand-in for the engine (UnityEngine): the engine's main loop, driven by the Player and the tests.
// Engine.Frame() plays one frame; Engine.Reset() throws everything away.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public static class Engine {
		public const float FrameTime = 1f / 60f;

		static List<GameObject> gameObjects = new List<GameObject>();
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Object> destroyQueue = new List<Object>();
		static List<KeyValuePair<float, Object>> delayedDestroys = new List<KeyValuePair<float, Object>>();
		static bool endOfFrameDone;

		internal static void Register(GameObject go) {
			gameObjects.Add(go);
		}

		internal static void RegisterComponent(Component c) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) {
				mb.BindFrameMessages();
				behaviours.Add(mb);
				pendingStart.Add(mb);
			}
		}

		/// <summary>The scene's root objects (live, active or not; prefabs left out), oldest first.</summary>
		public static GameObject[] RootObjects() {
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject g in gameObjects) {
				if (!g.destroyed && !g.isAsset && g.transform.parent == null) {
					roots.Add(g);
				}
			}
			return roots.ToArray();
		}

		internal static IEnumerable<GameObject> LiveGameObjects() {
			foreach (GameObject g in gameObjects.ToArray()) {
				if (!g.destroyed) {
					yield return g;
				}
			}
		}

		// Live components of a type on active objects (or live GameObjects).
		internal static IEnumerable<Object> FindLive(Type type) {
			foreach (GameObject g in gameObjects.ToArray()) {
				if (g.destroyed || !g.activeInHierarchy) {
					continue;
				}
				if (type.IsInstanceOfType(g)) {
					yield return g;
				}
				foreach (Component c in g.components.ToArray()) {
					if (!c.destroyed && type.IsInstanceOfType(c)) {
						yield return c;
					}
				}
			}
		}

		/// <summary>Plays one frame: time, Start, Update, coroutines, LateUpdate, OnGUI, end-of-frame
		/// coroutines, then the destroys of the frame; then the input edges are cleared.</summary>
		public static void Frame() {
			Time.Advance(FrameTime);
			endOfFrameDone = false;
			Compact();

			RunPendingStarts();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time) {
				Time.BeginFixedStep();
				RunPendingStarts();
				foreach (MonoBehaviour mb in behaviours.ToArray()) {
					if (mb.fixedUpdate != null && mb.started && Alive(mb) && mb.enabled) {
						Call(mb.fixedUpdate);
					}
				}
				Time.EndFixedStep();
			}
			RunPendingStarts();
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				if (mb.update != null && mb.started && Alive(mb) && mb.enabled) {
					Call(mb.update);
				}
			}
			RunDelayedDestroys();
			foreach (Coroutine c in coroutines.ToArray()) {
				if (!c.done && !c.endOfFrame && c.waitingOn == null && c.resumeFrame <= Time.frameCount
						&& (c.resumeTime < 0f || Time.time >= c.resumeTime) && Alive(c.owner)) {
					StepCoroutine(c);
				}
			}
			RunPendingStarts();
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				if (mb.lateUpdate != null && mb.started && Alive(mb) && mb.enabled) {
					Call(mb.lateUpdate);
				}
			}
			RenderCameras();
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				if (mb.onGUI != null && mb.started && Alive(mb) && mb.enabled) {
					Call(mb.onGUI);
				}
			}
			foreach (Coroutine c in coroutines.ToArray()) {
				if (!c.done && c.endOfFrame && c.waitingOn == null && c.resumeFrame <= Time.frameCount && Alive(c.owner)) {
					StepCoroutine(c);
				}
			}
			endOfFrameDone = true;
			ProcessDestroyQueue();
			Input.EndFrame();
		}

		/// <summary>Destroys every object at once (OnDisable/OnDestroy run) and resets Time, Input,
		/// Screen, Resources and Random.</summary>
		public static void Reset() {
			foreach (GameObject g in gameObjects.ToArray()) {
				if (!g.destroyed && g.transform.parent == null) {
					DestroyNow(g);
				}
			}
			foreach (GameObject g in gameObjects.ToArray()) {
				if (!g.destroyed) {
					DestroyNow(g);
				}
			}
			gameObjects.Clear();
			behaviours.Clear();
			pendingStart.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			delayedDestroys.Clear();
			endOfFrameDone = false;
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Resources.Reset();
			Random.seed = 0;
			Application.quitRequested = false;
			RenderTexture.active = null;
		}

		// Start runs before a behaviour's first FixedUpdate, Update or LateUpdate, once.
		static void RunPendingStarts() {
			if (pendingStart.Count == 0) {
				return;
			}
			MonoBehaviour[] pending = pendingStart.ToArray();
			pendingStart.Clear();
			foreach (MonoBehaviour mb in pending) {
				if (mb.destroyed || mb.started) {
					continue;
				}
				if (mb.awoken && Alive(mb) && mb.enabled) {
					Call(mb.RunStart);
				} else {
					pendingStart.Add(mb);
				}
			}
		}

		static RenderTexture screenTexture;

		// Nothing is drawn, but the image effects on enabled cameras (OnRenderImage) run, in camera depth order.
		static void RenderCameras() {
			List<KeyValuePair<float, MonoBehaviour>> effects = new List<KeyValuePair<float, MonoBehaviour>>();
			foreach (MonoBehaviour mb in behaviours) {
				if (mb.onRenderImage != null && mb.started && Alive(mb) && mb.enabled) {
					Camera cam = mb.gameObject.GetComponent(typeof(Camera), false) as Camera;
					if (cam != null && cam.enabled) {
						effects.Add(new KeyValuePair<float, MonoBehaviour>(cam.depth, mb));
					}
				}
			}
			if (effects.Count == 0) {
				return;
			}
			if (screenTexture == null || screenTexture.width != Screen.width || screenTexture.height != Screen.height) {
				screenTexture = new RenderTexture(Screen.width, Screen.height, 24);
			}
			List<KeyValuePair<float, MonoBehaviour>> sorted = new List<KeyValuePair<float, MonoBehaviour>>();
			foreach (KeyValuePair<float, MonoBehaviour> e in effects) {
				int i = sorted.Count;
				while (i > 0 && sorted[i - 1].Key > e.Key) {
					i--;
				}
				sorted.Insert(i, e);
			}
			foreach (KeyValuePair<float, MonoBehaviour> e in sorted) {
				MonoBehaviour mb = e.Value;
				if (!Alive(mb) || !mb.enabled) {
					continue;
				}
				Camera cam = mb.gameObject.GetComponent(typeof(Camera), false) as Camera;
				try {
					mb.onRenderImage.Invoke(mb, new object[] { screenTexture, cam == null ? null : cam.targetTexture });
				} catch (System.Reflection.TargetInvocationException ex) {
					Debug.LogException(ex.InnerException);
				}
			}
		}

		static bool Alive(MonoBehaviour mb) {
			return !mb.destroyed && mb.gameObject != null && mb.gameObject.activeInHierarchy;
		}

		static void Call(Action a) {
			try {
				a();
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}

		static void Compact() {
			gameObjects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			coroutines.RemoveAll(c => c.done);
		}

		// ---- destroy ----

		internal static void QueueDestroy(Object obj) {
			destroyQueue.Add(obj);
		}

		internal static void DestroyLater(Object obj, float time) {
			delayedDestroys.Add(new KeyValuePair<float, Object>(time, obj));
		}

		static void RunDelayedDestroys() {
			if (delayedDestroys.Count == 0) {
				return;
			}
			foreach (KeyValuePair<float, Object> pair in delayedDestroys.ToArray()) {
				if (Time.time >= pair.Key) {
					delayedDestroys.Remove(pair);
					Object.Destroy(pair.Value);
				}
			}
		}

		static void ProcessDestroyQueue() {
			while (destroyQueue.Count > 0) {
				Object[] queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queue) {
					DestroyNow(o);
				}
			}
		}

		internal static void DestroyNow(Object obj) {
			if (obj.destroyed) {
				return;
			}
			obj.destroyPending = true;
			GameObject go = obj as GameObject;
			if (go != null) {
				if (go.activeInHierarchy) {
					GameObject.DeactivateTree(go);
				}
				CallOnDestroyTree(go);
				if (go.transform.parent != null) {
					go.transform.AttachParent(null);
				}
				go.DestroyInternal();
				return;
			}
			Component c = obj as Component;
			if (c != null) {
				if (c is Transform) {
					Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
					obj.destroyPending = false;
					return;
				}
				Call(c.CallOnDestroy);
				if (c.gameObject != null) {
					c.gameObject.components.Remove(c);
				}
				c.DestroyInternal();
				return;
			}
			obj.DestroyInternal();
		}

		static void CallOnDestroyTree(GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				Call(c.CallOnDestroy);
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				child.gameObject.destroyPending = true;
				CallOnDestroyTree(child.gameObject);
				child.gameObject.DestroyInternal();
			}
		}

		// ---- coroutines ----

		internal static void AddCoroutine(Coroutine c) {
			coroutines.Add(c);
		}

		internal static void StepCoroutine(Coroutine c) {
			if (c.done) {
				return;
			}
			object current;
			try {
				if (!c.routine.MoveNext()) {
					Finish(c);
					return;
				}
				current = c.routine.Current;
			} catch (Exception e) {
				Debug.LogException(e);
				Finish(c);
				return;
			}
			if (c.done) {
				return;
			}
			c.waitingOn = null;
			c.endOfFrame = false;
			c.resumeTime = -1f;
			c.resumeFrame = Time.frameCount + 1;
			if (current is WaitForSeconds) {
				c.resumeTime = Time.time + ((WaitForSeconds)current).seconds;
			} else if (current is WaitForEndOfFrame) {
				c.endOfFrame = true;
				c.resumeFrame = endOfFrameDone ? Time.frameCount + 1 : Time.frameCount;
			} else if (current is IEnumerator || current is Coroutine) {
				Coroutine child = current as Coroutine;
				if (child == null) {
					child = c.owner.StartCoroutine((IEnumerator)current);
				}
				if (child == null || child.done) {
					StepCoroutine(c);
				} else {
					if (child.waiters == null) {
						child.waiters = new List<Coroutine>();
					}
					child.waiters.Add(c);
					c.waitingOn = child;
				}
			}
		}

		static void Finish(Coroutine c) {
			c.done = true;
			if (c.waiters == null) {
				return;
			}
			foreach (Coroutine w in c.waiters) {
				if (!w.done && w.waitingOn == c) {
					w.waitingOn = null;
					StepCoroutine(w);
				}
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match) {
			foreach (Coroutine c in coroutines) {
				if (ReferenceEquals(c.owner, owner) && !c.done && match(c)) {
					c.done = true;
				}
			}
		}

	}
}
