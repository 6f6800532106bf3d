// Stand-in for the engine (UnityEngine): Time, Screen, Application, QualitySettings, Resources,
// Debug, PlayerPrefs, SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class Time {
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get; private set; }
		static float frameDeltaTime;
		public static float smoothDeltaTime { get { return deltaTime; } }

		internal static void Advance(float frameTime) {
			unscaledDeltaTime = frameTime;
			deltaTime = frameTime * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
			unscaledTime += frameTime;
			realtimeSinceStartup += frameTime;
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
			deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public struct Resolution {
		public int width;
		public int height;
		public int refreshRate;

		public override string ToString() {
			return width + " x " + height + " @ " + refreshRate + "Hz";
		}
	}

	public enum ScreenOrientation {
		Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5
	}

	public static class Screen {
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;
		public static float dpi { get { return 96f; } }
		public static bool showCursor { get; set; } = true;

		public static Resolution currentResolution {
			get {
				Resolution r = new Resolution();
				r.width = width;
				r.height = height;
				r.refreshRate = 60;
				return r;
			}
		}

		public static Resolution[] resolutions {
			get {
				int[,] sizes = { { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };
				Resolution[] list = new Resolution[sizes.GetLength(0)];
				for (int i = 0; i < list.Length; i++) {
					list[i].width = sizes[i, 0];
					list[i].height = sizes[i, 1];
					list[i].refreshRate = 60;
				}
				return list;
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
			Screen.fullScreen = fullscreen;
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) {
			SetResolution(width, height, fullscreen);
		}

		internal static void Reset() {
			width = 1920;
			height = 1080;
			fullScreen = true;
		}
	}

	public enum RuntimePlatform {
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16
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

		public static string persistentDataPath {
			get {
				string home = Environment.GetEnvironmentVariable("HOME");
				if (string.IsNullOrEmpty(home)) {
					home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
				}
				return Path.Combine(home, ".config", "unity3d", companyName, productName);
			}
		}

		public static string temporaryCachePath {
			get { return Path.GetTempPath(); }
		}

		public static string streamingAssetsPath {
			get { return Path.Combine(dataPath, "StreamingAssets"); }
		}

		public static string companyName { get { return "DefaultCompany"; } }
		public static string productName { get { return "Game"; } }
		public static string version { get { return "1.0"; } }
		public static string unityVersion { get { return "5.3.0f1"; } }
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return false; } }
		public static bool isFocused { get { return true; } }
		public static string loadedLevelName { get { return "Main"; } }
		public static int loadedLevel { get { return 0; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		public static RuntimePlatform platform {
			get {
				if (OperatingSystem.IsWindows()) {
					return RuntimePlatform.WindowsPlayer;
				}
				return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			}
		}

		/// <summary>Set when Quit was called (the Player stops).</summary>
		public static bool quitRequested { get; internal set; }

		public static void Quit() {
			quitRequested = true;
			Debug.Log("Application.Quit");
		}

		public static void CaptureScreenshot(string filename) {
			Debug.Log("Application.CaptureScreenshot " + filename + " (nothing drawn)");
		}

		public static void CaptureScreenshot(string filename, int superSize) {
			CaptureScreenshot(filename);
		}

		public static void OpenURL(string url) {
			Debug.Log("Application.OpenURL " + url);
		}

		public static void LoadLevel(int index) {
		}

		public static void LoadLevel(string name) {
		}
	}

	public enum SystemLanguage {
		English = 10, French = 14, German = 15, Spanish = 34, Unknown = 42
	}

	public static class QualitySettings {
		public static int vSyncCount { get; set; } = 1;
		public static int antiAliasing { get; set; }
		static int level = 3;

		public static void SetQualityLevel(int index) {
			level = index;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges) {
			level = index;
		}

		public static int GetQualityLevel() {
			return level;
		}

		public static string[] names {
			get { return new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; }
		}
	}

	public class AsyncOperation : YieldInstruction {
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
	}

	/// <summary>The engine's bundled assets: none are here, so LoadAll finds nothing and Load answers null.</summary>
	public static class Resources {
		public static Object[] LoadAll(string path) {
			return new Object[0];
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance) {
			return new Object[0];
		}

		public static T[] LoadAll<T>(string path) where T : Object {
			return new T[0];
		}

		public static Object Load(string path) {
			return null;
		}

		public static Object Load(string path, Type systemTypeInstance) {
			return null;
		}

		public static T Load<T>(string path) where T : Object {
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets() {
			return new AsyncOperation();
		}

		public static void UnloadAsset(Object assetToUnload) {
		}
	}

	public enum LogType {
		Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4
	}

	/// <summary>Prints to standard output.</summary>
	public static class Debug {
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) {
			Console.WriteLine(message);
		}

		public static void Log(object message, Object context) {
			Console.WriteLine(message);
		}

		public static void LogFormat(string format, params object[] args) {
			Console.WriteLine(string.Format(format, args));
		}

		public static void LogWarning(object message) {
			Console.WriteLine("Warning: " + message);
		}

		public static void LogWarning(object message, Object context) {
			LogWarning(message);
		}

		public static void LogWarningFormat(string format, params object[] args) {
			LogWarning(string.Format(format, args));
		}

		public static void LogError(object message) {
			Console.WriteLine("Error: " + message);
		}

		public static void LogError(object message, Object context) {
			LogError(message);
		}

		public static void LogErrorFormat(string format, params object[] args) {
			LogError(string.Format(format, args));
		}

		public static void LogException(Exception exception) {
			Console.WriteLine("Exception: " + exception);
		}

		public static void LogException(Exception exception, Object context) {
			LogException(exception);
		}

		public static void Assert(bool condition) {
			if (!condition) {
				Console.WriteLine("Assertion failed");
			}
		}

		public static void Assert(bool condition, object message) {
			if (!condition) {
				Console.WriteLine("Assertion failed: " + message);
			}
		}

		public static void DrawLine(Vector3 start, Vector3 end) {
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color) {
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) {
		}

		public static void DrawRay(Vector3 start, Vector3 dir) {
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color) {
		}

		public static void Break() {
		}
	}

	/// <summary>Kept in memory.</summary>
	public static class PlayerPrefs {
		static Dictionary<string, object> values = new Dictionary<string, object>();

		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }

		public static int GetInt(string key, int defaultValue = 0) {
			object v;
			return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f) {
			object v;
			return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "") {
			object v;
			return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }
		public static void Save() { }
	}

	public static class SystemInfo {
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string deviceUniqueIdentifier { get { return "0000000000000000"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel { get { return "PC"; } }
		public static int systemMemorySize { get { return 8192; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static string graphicsDeviceName { get { return "None"; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return "CPU"; } }
		public static bool supportsRenderTextures { get { return true; } }
	}
}
