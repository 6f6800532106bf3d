// Stand-in for the engine (UnityEngine): the engine's main loop, driven by the Player and the tests.
// Engine.Frame() plays one frame; Engine.Reset() throws everything away.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class Engine {
		public const float FrameTime = 1f / 60f;

		static List<GameObject> gameObjects = new List<GameObject>();
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Object> destroyQueue = new List<Object>();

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

		// The finds below are read through without the scene changing, so they walk the lists as they are.
		internal static IEnumerable<GameObject> LiveGameObjects() {
			foreach (GameObject g in gameObjects) {
				if (!g.destroyed) {
					yield return g;
				}
			}
		}

		// Live components of a type on active objects (or live GameObjects).
		internal static IEnumerable<Object> FindLive(Type type) {
			foreach (GameObject g in gameObjects) {
				if (g.destroyed || !g.activeInHierarchy) {
					continue;
				}
				if (type.IsInstanceOfType(g)) {
					yield return g;
				}
				foreach (Component c in g.components) {
					if (!c.destroyed && type.IsInstanceOfType(c)) {
						yield return c;
					}
				}
			}
		}

		/// <summary>Plays one frame: time, Start, Update, coroutines, LateUpdate, OnGUI (what it draws is
		/// kept in GUI.drawn until the next frame's), then the destroys of the frame; then the input
		/// edges are cleared.</summary>
		public static void Frame() {
			Time.Advance(FrameTime);
			Compact();

			RunPendingStarts();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time) {
				Time.BeginFixedStep();
				RunPendingStarts();
				CallEach(mb => mb.fixedUpdate);
				Time.EndFixedStep();
			}
			RunPendingStarts();
			CallEach(mb => mb.update);
			foreach (Coroutine c in coroutines.ToArray()) {
				if (!c.done && c.resumeFrame <= Time.frameCount
						&& (c.resumeTime < 0f || Time.time >= c.resumeTime) && Alive(c.owner)) {
					StepCoroutine(c);
				}
			}
			RunPendingStarts();
			CallEach(mb => mb.lateUpdate);
			RenderCameras();
			GUI.drawn.Clear();
			CallEach(mb => mb.onGUI);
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
			Time.Reset();
			Screen.Reset();
			Input.Reset();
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

		// Nothing is drawn, but the image effects on enabled cameras (OnRenderImage) run (every camera
		// has the same depth here, so in the order they were added).
		static void RenderCameras() {
			List<MonoBehaviour> effects = new List<MonoBehaviour>();
			foreach (MonoBehaviour mb in behaviours) {
				if (mb.onRenderImage != null && mb.started && Alive(mb) && mb.enabled) {
					Camera cam = mb.gameObject.GetComponent(typeof(Camera), false) as Camera;
					if (cam != null && cam.enabled) {
						effects.Add(mb);
					}
				}
			}
			if (effects.Count == 0) {
				return;
			}
			if (screenTexture == null || screenTexture.width != Screen.width || screenTexture.height != Screen.height) {
				screenTexture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.Default);
			}
			foreach (MonoBehaviour mb in effects) {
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

		// Calls a frame message (Update, LateUpdate...) on each started, live, enabled behaviour that
		// has it; behaviours added meanwhile wait for the next message.
		static void CallEach(Func<MonoBehaviour, Action> message) {
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				Action a = message(mb);
				if (a != null && mb.started && Alive(mb) && mb.enabled) {
					Call(a);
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
					c.done = true;
					return;
				}
				current = c.routine.Current;
			} catch (Exception e) {
				Debug.LogException(e);
				c.done = true;
				return;
			}
			if (c.done) {
				return;
			}
			c.resumeTime = -1f;
			c.resumeFrame = Time.frameCount + 1;
			if (current is WaitForSeconds) {
				c.resumeTime = Time.time + ((WaitForSeconds)current).seconds;
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner) {
			foreach (Coroutine c in coroutines) {
				if (ReferenceEquals(c.owner, owner) && !c.done) {
					c.done = true;
				}
			}
		}

	}
}
