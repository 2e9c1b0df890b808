// Stand-in for UnityEngine.Input: keys and mouse buttons the console presses (SimulateKey, SimulateClick), axes, location.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Exclaim = 33, Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47, Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57, Colon = 58, Semicolon = 59, Equals = 61, Question = 63, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96, A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109, N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122, Delete = 127, Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281, F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325 }

	public static class Input
	{
		static readonly ConcurrentQueue<(KeyCode key, float seconds)> s_pending = new ConcurrentQueue<(KeyCode, float)>();
		static readonly Dictionary<KeyCode, (int down, double until)> s_held = new Dictionary<KeyCode, (int, double)>();
		static readonly Dictionary<KeyCode, int> s_up = new Dictionary<KeyCode, int>();
		/// <summary>
		/// Fixed at the screen centre unless code assigns it, whereas Unity reports the real
		/// pointer position each frame.
		/// </summary>
		public static Vector3 mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		public static LocationService location { get; } = new LocationService();

		// the console's key: held from the next frame for that many seconds (one frame when 0)
		public static void SimulateKey(KeyCode key, float seconds) { s_pending.Enqueue((key, seconds)); }
		public static void SimulateClick() { SimulateKey(KeyCode.Mouse0, 0f); }

		internal static void BeginFrame()
		{
			double now = Time.realtimeSinceStartupAsDouble;
			foreach (var k in new List<KeyCode>(s_held.Keys))
				if (s_held[k].down < Time.frameCount && now >= s_held[k].until)
				{
					s_held.Remove(k);
					s_up[k] = Time.frameCount;
				}
			while (s_pending.TryDequeue(out var p))
				s_held[p.key] = (Time.frameCount, now + p.seconds);
		}
		internal static void ResetState() { s_held.Clear(); s_up.Clear(); while (s_pending.TryDequeue(out _)) { } }

		public static bool GetKey(KeyCode key) { return s_held.ContainsKey(key); }
		public static bool GetKeyDown(KeyCode key) { return s_held.TryGetValue(key, out var h) && h.down == Time.frameCount; }
		public static bool GetKeyUp(KeyCode key) { return s_up.TryGetValue(key, out int f) && f == Time.frameCount; }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		public static float GetAxisRaw(string axis)
		{
			switch (axis)
			{
				case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
				case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
				// Only these two axes are known here and any other name gives 0, whereas Unity
				// throws an ArgumentException for an axis that is not set up in the input manager.
				default: return 0f;
			}
		}
	}

	public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }
	public struct LocationInfo { }

	// this machine has no location device: location is off
	public class LocationService
	{
		public bool isEnabledByUser { get { return false; } }
		public LocationServiceStatus status { get; private set; }
		public LocationInfo lastData { get { return new LocationInfo(); } }
		public void Start() { status = LocationServiceStatus.Failed; }
		public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters = 10f) { Start(); }
		public void Stop() { status = LocationServiceStatus.Stopped; }
	}
}
