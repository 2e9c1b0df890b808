// Stand-in for UnityEngine's platform services: Time, Debug, Application, Screen, QualitySettings, SystemInfo, PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Time
	{
		static double s_time, s_unscaled, s_delta, s_unscaledDelta, s_levelLoad;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float maximumDeltaTime = 0.3333333f;
		public static int frameCount { get; private set; }
		public static float time { get { return (float)s_time; } }
		public static double timeAsDouble { get { return s_time; } }
		public static float unscaledTime { get { return (float)s_unscaled; } }
		public static float deltaTime { get { return (float)s_delta; } }
		public static float unscaledDeltaTime { get { return (float)s_unscaledDelta; } }
		/// <summary>
		/// This equals deltaTime, with no smoothing across frames, unlike Unity, which averages
		/// recent frame times.
		/// </summary>
		public static float smoothDeltaTime { get { return (float)s_delta; } }
		public static float realtimeSinceStartup { get { return (float)Engine.s_clock.Elapsed.TotalSeconds; } }
		public static double realtimeSinceStartupAsDouble { get { return Engine.s_clock.Elapsed.TotalSeconds; } }

		internal static void Advance()
		{
			double now = Engine.s_clock.Elapsed.TotalSeconds;
			s_unscaledDelta = Engine.s_lastFrame < 0 ? 1.0 / 60 : Math.Min(now - Engine.s_lastFrame, maximumDeltaTime);
			Engine.s_lastFrame = now;
			s_delta = s_unscaledDelta * timeScale;
			s_unscaled += s_unscaledDelta;
			s_time += s_delta;
			frameCount++;
		}
		internal static void LevelLoaded() { s_levelLoad = s_time; }
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public interface ILogger { void Log(LogType logType, object message); bool logEnabled { get; set; } }
	class ConsoleLogger : ILogger
	{
		public bool logEnabled { get; set; } = true;
		public void Log(LogType logType, object message) { Debug.Write(logType, message?.ToString() ?? "Null", ""); }
	}

	public static class Debug
	{
		public static ILogger unityLogger { get; } = new ConsoleLogger();

		internal static void Write(LogType type, string msg, string trace)
		{
			if (!unityLogger.logEnabled) return;
			string prefix = type == LogType.Log ? "" : type + ": ";
			lock (unityLogger) Console.WriteLine(prefix + msg);
			Application.Raise(msg, trace, type);
		}
		static string S(object o) { return o == null ? "Null" : o.ToString(); }
		static string Trace() { return Environment.StackTrace; }
		/// <summary>
		/// Log and LogWarning hand an empty stack trace to logMessageReceived listeners, whereas
		/// Unity normally passes one for these too.
		/// </summary>
		public static void Log(object message) { Write(LogType.Log, S(message), ""); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, S(message), ""); }
		public static void LogError(object message) { Write(LogType.Error, S(message), Trace()); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace ?? ""); }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;
		public static event Action quitting;

		/// <summary>
		/// This is fixed at Android whatever the host, unlike Unity, which reports the platform the
		/// player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		public static string version = "1.0.0";
		public static string identifier = "com.game.client";
		public static int targetFrameRate = -1;
		public static bool runInBackground;
		public static SystemLanguage systemLanguage
		{
			get
			{
				string l = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
				// Only these languages are recognised: any other culture gives English, and every
				// Chinese culture gives ChineseSimplified. Unity reports the device language and
				// tells Simplified from Traditional.
				switch (l)
				{
					case "ko": return SystemLanguage.Korean;
					case "ja": return SystemLanguage.Japanese;
					case "zh": return SystemLanguage.ChineseSimplified;
					case "de": return SystemLanguage.German;
					case "fr": return SystemLanguage.French;
					case "es": return SystemLanguage.Spanish;
					case "id": return SystemLanguage.Indonesian;
					case "th": return SystemLanguage.Thai;
					default: return SystemLanguage.English;
				}
			}
		}
		public static string temporaryCachePath { get { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-cache")).FullName; } }

		internal static string Data()
		{
			string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
			if (string.IsNullOrEmpty(dir))
				dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-standin");
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static void Quit()
		{
			if (Engine.Quit) return;
			Engine.SendToAll("OnApplicationQuit", null);
			quitting?.Invoke();
			Engine.Quit = true;
		}
		// the browser comes to the front: the app pauses, and resumes when the player comes back
		public static void OpenURL(string url) { Debug.Log("[OpenURL] " + url); Engine.SendToAll("OnApplicationPause", true); Engine.Post(() => Engine.SendToAll("OnApplicationPause", false)); }
		internal static void Raise(string msg, string trace, LogType type)
		{
			logMessageReceived?.Invoke(msg, trace, type);
			logMessageReceivedThreaded?.Invoke(msg, trace, type);
		}
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static bool fullScreen = true;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static class QualitySettings
	{
		static int s_level = 2;
		public static int antiAliasing;
		/// <summary>
		/// This only records the index and ignores applyExpensiveChanges; unlike Unity, no quality
		/// settings change with it.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_level = index; }
	}

	public static class SystemInfo
	{
		// stable per machine: a hash of the machine id (or the host name)
		public static string deviceUniqueIdentifier
		{
			get
			{
				string seed = Environment.MachineName;
				foreach (string p in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
					if (File.Exists(p)) { seed = File.ReadAllText(p).Trim(); break; }
				using (var sha = SHA1.Create())
					return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(seed)).Select(b => b.ToString("x2")));
			}
		}
		/// <summary>
		/// This is a fixed string, unlike Unity, which reports the real device; operatingSystem
		/// below is fixed the same way.
		/// </summary>
		public static string deviceModel { get { return "Stand-in Android Device"; } }
		public static string operatingSystem { get { return "Android OS 9 / API-28"; } }
	}

	// Persisted as JSON in a file: FilePath if set, else PLAYERPREFS_FILE, else playerprefs.json under the data folder (GAME_DATA_DIR or ~/.local/share/game-standin).
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values;
		static string s_path;
		public static string FilePath
		{
			get
			{
				if (s_path != null) return s_path;
				string p = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
				return string.IsNullOrEmpty(p) ? Path.Combine(Application.Data(), "playerprefs.json") : p;
			}
			set { s_path = value; s_values = null; }
		}
		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values == null)
				{
					s_values = new Dictionary<string, object>();
					try
					{
						if (File.Exists(FilePath))
							s_values = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? s_values;
					}
					catch (Exception e) { Debug.LogWarning("PlayerPrefs: " + e.Message); }
				}
				return s_values;
			}
		}
		/// <summary>
		/// Each set writes the whole file at once through Save, unlike Unity, which keeps changes
		/// in memory until Save is called or the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = (long)value; Save(); }
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static int GetInt(string key, int defaultValue = 0) { object v; return Values.TryGetValue(key, out v) && (v is long || v is double) ? Convert.ToInt32(v) : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
		public static void Save()
		{
			string dir = Path.GetDirectoryName(FilePath);
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
		}
	}
}
