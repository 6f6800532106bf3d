// Stand-in for the engine (UnityEngine): Input (fed by the Player and the tests through SetKey,
// SetMouseButton, SetScrollWheel and mousePosition) and KeyCode.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		static HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>();
		static HashSet<KeyCode> up = new HashSet<KeyCode>();
		static float scrollWheel;

		/// <summary>The mouse position in pixels (fed by the Player); it starts at the screen's centre.</summary>
		public static Vector3 mousePosition { get; set; } = ScreenCentre();

		static Vector3 ScreenCentre() {
			return new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		}

		/// <summary>Presses (true) or releases (false) a key; GetKeyDown/GetKeyUp answer true for the next frame.</summary>
		public static void SetKey(KeyCode key, bool isDown) {
			if (isDown) {
				if (held.Add(key)) {
					down.Add(key);
				}
			} else if (held.Remove(key)) {
				up.Add(key);
			}
		}

		/// <summary>Presses or releases a mouse button (0 left, 1 right, 2 middle).</summary>
		public static void SetMouseButton(int button, bool isDown) {
			SetKey(KeyCode.Mouse0 + button, isDown);
		}

		/// <summary>Turns the mouse wheel (positive away from the user; the engine gives 0.1 a notch):
		/// GetAxis("Mouse ScrollWheel") answers it for the next frame.</summary>
		public static void SetScrollWheel(float delta) {
			scrollWheel = delta;
		}

		internal static void EndFrame() {
			down.Clear();
			up.Clear();
			scrollWheel = 0f;
		}

		internal static void Reset() {
			held.Clear();
			EndFrame();
			mousePosition = ScreenCentre();
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKey(string name) { return held.Contains(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return down.Contains(KeyFromName(name)); }
		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
		public static bool anyKeyDown { get { return down.Count > 0; } }

		// The one axis the code reads is the wheel's.
		public static float GetAxis(string axisName) {
			if (axisName != "Mouse ScrollWheel") {
				throw new ArgumentException("Input Axis " + axisName + " is not setup");
			}
			return scrollWheel;
		}

		// The engine's key names the code uses ("e", "left shift", "left ctrl", "f4", "=", "-"). A single
		// character names the key whose code is that character ("=" Equals, "-" Minus).
		static KeyCode KeyFromName(string name) {
			string n = name.ToLowerInvariant().Trim();
			if (n.Length == 1 && Enum.IsDefined(typeof(KeyCode), (int)n[0])) {
				return (KeyCode)n[0];
			}
			switch (n) {
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
			}
			string compact = n.Replace(" ", "");
			foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) {
				if (k.ToString().ToLowerInvariant() == compact) {
					return k;
				}
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}

	public enum KeyCode {
		None = 0,
		Backspace = 8,
		Tab = 9,
		Clear = 12,
		Return = 13,
		Pause = 19,
		Escape = 27,
		Space = 32,
		Exclaim = 33,
		DoubleQuote = 34,
		Hash = 35,
		Dollar = 36,
		Ampersand = 38,
		Quote = 39,
		LeftParen = 40,
		RightParen = 41,
		Asterisk = 42,
		Plus = 43,
		Comma = 44,
		Minus = 45,
		Period = 46,
		Slash = 47,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		Colon = 58,
		Semicolon = 59,
		Less = 60,
		Equals = 61,
		Greater = 62,
		Question = 63,
		At = 64,
		LeftBracket = 91,
		Backslash = 92,
		RightBracket = 93,
		Caret = 94,
		Underscore = 95,
		BackQuote = 96,
		A = 97,
		B = 98,
		C = 99,
		D = 100,
		E = 101,
		F = 102,
		G = 103,
		H = 104,
		I = 105,
		J = 106,
		K = 107,
		L = 108,
		M = 109,
		N = 110,
		O = 111,
		P = 112,
		Q = 113,
		R = 114,
		S = 115,
		T = 116,
		U = 117,
		V = 118,
		W = 119,
		X = 120,
		Y = 121,
		Z = 122,
		Delete = 127,
		Keypad0 = 256,
		Keypad1 = 257,
		Keypad2 = 258,
		Keypad3 = 259,
		Keypad4 = 260,
		Keypad5 = 261,
		Keypad6 = 262,
		Keypad7 = 263,
		Keypad8 = 264,
		Keypad9 = 265,
		KeypadPeriod = 266,
		KeypadDivide = 267,
		KeypadMultiply = 268,
		KeypadMinus = 269,
		KeypadPlus = 270,
		KeypadEnter = 271,
		KeypadEquals = 272,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Insert = 277,
		Home = 278,
		End = 279,
		PageUp = 280,
		PageDown = 281,
		F1 = 282,
		F2 = 283,
		F3 = 284,
		F4 = 285,
		F5 = 286,
		F6 = 287,
		F7 = 288,
		F8 = 289,
		F9 = 290,
		F10 = 291,
		F11 = 292,
		F12 = 293,
		F13 = 294,
		F14 = 295,
		F15 = 296,
		Numlock = 300,
		CapsLock = 301,
		ScrollLock = 302,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		RightCommand = 309,
		LeftCommand = 310,
		LeftWindows = 311,
		RightWindows = 312,
		AltGr = 313,
		Help = 315,
		Print = 316,
		SysReq = 317,
		Break = 318,
		Menu = 319,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325,
		Mouse3 = 326,
		Mouse4 = 327,
		Mouse5 = 328,
		Mouse6 = 329,
		JoystickButton0 = 330,
		JoystickButton1 = 331,
		JoystickButton2 = 332,
		JoystickButton3 = 333,
		JoystickButton4 = 334,
		JoystickButton5 = 335,
		JoystickButton6 = 336,
		JoystickButton7 = 337,
		JoystickButton8 = 338,
		JoystickButton9 = 339,
		JoystickButton10 = 340,
		JoystickButton11 = 341,
		JoystickButton12 = 342,
		JoystickButton13 = 343,
		JoystickButton14 = 344,
		JoystickButton15 = 345,
		JoystickButton16 = 346,
		JoystickButton17 = 347,
		JoystickButton18 = 348,
		JoystickButton19 = 349
	}
}
