// Stand-in for the engine (UnityEngine): Time, Screen, Application, QualitySettings, Resources,
// Debug.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class Time {
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get; private set; }
		static float frameDeltaTime;

		internal static void Advance(float frameTime) {
			deltaTime = frameTime;
			time += deltaTime;
			frameCount++;
		}

		// Inside FixedUpdate, deltaTime is the fixed step, as in the engine.
		internal static void BeginFixedStep() {
			fixedTime += fixedDeltaTime;
			frameDeltaTime = deltaTime;
			deltaTime = fixedDeltaTime;
		}

		internal static void EndFixedStep() {
			deltaTime = frameDeltaTime;
		}

		internal static void Reset() {
			fixedTime = 0f;
			fixedDeltaTime = 0.02f;
			deltaTime = time = 0f;
			frameCount = 0;
		}
	}

	public struct Resolution {
		public int width;
		public int height;
	}

	public static class Screen {
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;

		public static Resolution currentResolution {
			get {
				Resolution r = new Resolution();
				r.width = width;
				r.height = height;
				return r;
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
			Screen.fullScreen = fullscreen;
		}

		internal static void Reset() {
			width = 1920;
			height = 1080;
			fullScreen = true;
		}
	}

	public static class Application {
		static string _dataPath;

		/// <summary>The repo's Data folder: GAME_DATA_ROOT if set, else the "Data" folder next to Game.slnx.</summary>
		public static string dataPath {
			get {
				if (_dataPath == null) {
					_dataPath = FindDataPath();
				}
				return _dataPath;
			}
		}

		static string FindDataPath() {
			string env = Environment.GetEnvironmentVariable("GAME_DATA_ROOT");
			if (!string.IsNullOrEmpty(env)) {
				return env.TrimEnd('/', '\\');
			}
			foreach (string start in new string[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() }) {
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent) {
					if (File.Exists(Path.Combine(d.FullName, "Game.slnx"))) {
						return Path.Combine(d.FullName, "Data");
					}
				}
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "Data");
		}

		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>Set when Quit was called (the Player stops).</summary>
		public static bool quitRequested { get; internal set; }

		public static void Quit() {
			quitRequested = true;
			Debug.Log("Application.Quit");
		}

		// Nothing is drawn: the file is the blank screen, Screen.width x Screen.height, as a PNG.
		public static void CaptureScreenshot(string filename) {
			Texture2D shot = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
			shot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			File.WriteAllBytes(filename, shot.EncodeToPNG());
		}
	}

	public static class QualitySettings {
		public static int vSyncCount { get; set; } = 1;

		// Nothing is drawn, so there is no quality to set.
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) {
		}
	}

	public class AsyncOperation : YieldInstruction {
	}

	/// <summary>The engine's bundled assets (the project's Resources folders). Their art isn't here: the
	/// host puts in blank placeholder prefabs where the code loads prefabs by folder and name
	/// (AddPlaceholder); LoadAll finds those of the asked type in the folder, and nothing else; Load
	/// answers null.</summary>
	public static class Resources {
		static readonly Dictionary<string, List<Object>> folders = new Dictionary<string, List<Object>>();

		/// <summary>Not part of the engine (the host's part): a blank placeholder prefab at "Folder/Name".</summary>
		public static GameObject AddPlaceholder(string path) {
			int slash = path.LastIndexOf('/');
			string folder = slash < 0 ? "" : path.Substring(0, slash);
			GameObject prefab = GameObject.Placeholder(path.Substring(slash + 1));
			prefab.isAsset = true;
			if (!folders.ContainsKey(folder)) {
				folders[folder] = new List<Object>();
			}
			folders[folder].Add(prefab);
			return prefab;
		}

		internal static void Reset() {
			folders.Clear();
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance) {
			List<Object> found = new List<Object>();
			List<Object> assets;
			if (folders.TryGetValue(path.Trim('/'), out assets)) {
				foreach (Object o in assets) {
					if (systemTypeInstance.IsInstanceOfType(o)) {
						found.Add(o);
					}
				}
			}
			return found.ToArray();
		}

		public static Object Load(string path, Type systemTypeInstance) {
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets() {
			return new AsyncOperation();
		}
	}

	/// <summary>Prints to standard output.</summary>
	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}

		public static void LogWarning(object message) {
			Console.WriteLine(message);
		}

		public static void LogError(object message) {
			Console.WriteLine("Error: " + message);
		}

		public static void LogException(Exception exception) {
			Console.WriteLine("Exception: " + exception);
		}
	}
}
