// Stand-in for the Unity player's services: Time (a fixed frame step, no real waiting), Debug
// (the console), Input and Screen (fed by the host), Application, SystemInfo, PlayerPrefs (a file
// in the data folder), Social (Google Play services off), GUI, LayerMask and the attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's player services for a host that drives the frames: Time moves only by the
	/// step the host passes, Input and Screen are set by the host, and PlayerPrefs keeps its
	/// strings in a JSON file.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min, max;

		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	public static class Time
	{
		private static float scale = 1f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return scale; }
			set { scale = Math.Max(0f, value); }
		}

		internal static void Advance(float step)
		{
			deltaTime = step * scale;
			time += deltaTime;
			// Real time grows here by the unscaled frame step rather than by the wall clock, as it
			// does in Unity, so it does not reflect how long a frame truly took.
			realtimeSinceStartup += step;
			frameCount++;
		}

		internal static void Reset()
		{
			time = deltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			scale = 1f;
		}
	}

	public static class Debug
	{
		/// <summary>
		/// Fixed false in this stub, whereas Unity gives true in the editor and in development
		/// builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public enum KeyCode { None = 0, Escape = 27 }

	/// <summary>Touches and keys of this frame, fed by the host.</summary>
	public static class Input
	{
		private static readonly List<Touch> touches = new List<Touch>();
		private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		/// <summary>The touches the next frame sees (host only).</summary>
		public static void SetTouches(params Touch[] frameTouches)
		{
			touches.Clear();
			touches.AddRange(frameTouches);
		}

		/// <summary>A key pressed in the next frame (host only).</summary>
		public static void PressKey(KeyCode key) { keysDown.Add(key); }

		internal static void EndFrame() { Clear(); }

		internal static void Clear()
		{
			touches.Clear();
			keysDown.Clear();
		}
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

	public struct Resolution
	{
		public int width, height;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	/// <summary>A phone's screen: 640x960 held upright, turned by the host.</summary>
	public static class Screen
	{
		private static ScreenOrientation requested = ScreenOrientation.Portrait;

		/// <summary>The way the device is held (the host sets it); it decides the orientation under AutoRotation.</summary>
		public static ScreenOrientation deviceOrientation = ScreenOrientation.Portrait;

		public static int sleepTimeout = SleepTimeout.SystemSetting;

		public static ScreenOrientation orientation
		{
			get { return requested == ScreenOrientation.AutoRotation ? deviceOrientation : requested; }
			set { requested = value; }
		}

		private static bool Landscape { get { return orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight; } }

		/// <summary>
		/// A fixed 640x960 screen in this stub, whereas Unity reports the actual display's size.
		/// </summary>
		public static int width { get { return Landscape ? 960 : 640; } }
		public static int height { get { return Landscape ? 640 : 960; } }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
	}

	public enum SystemLanguage { English = 10, Japanese = 22, Korean = 23, Russian = 30, Unknown = 42 }

	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public static class Application
	{
		public static bool runInBackground;
		public static ThreadPriority backgroundLoadingPriority = ThreadPriority.BelowNormal;

		/// <summary>The folder of the player's files: the GAME_DATA_DIR setting, or ~/.match3.</summary>
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".match3");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		/// <summary>
		/// Always English here, whereas Unity reports the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		/// <summary>There is no browser: the address is printed.</summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

		public static void Quit()
		{
			Engine.SendToAll("OnApplicationQuit");
			Engine.quitRequested = true;
		}
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return Environment.MachineName.ToLowerInvariant() + "-" + Environment.UserName; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static string deviceModel { get { return "Stand-in phone"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
	}

	/// <summary>Strings kept in prefs.json in the data folder; Save writes them.</summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }

		private static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }

		internal static void Reload() { values = null; }
	}

	public static class LayerMask
	{
		/// <summary>
		/// Only three of Unity's built-in layers are known here; "Ignore Raycast" and "Water",
		/// which Unity maps to 2 and 4, give -1 in this stub.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			switch (layerName)
			{
				case "Default": return 0;
				case "TransparentFX": return 1;
				case "UI": return 5;
				default: return -1;
			}
		}
	}

	public static class GUI
	{
		/// <summary>Nothing is drawn; the text comes back unchanged.</summary>
		public static string TextArea(Rect position, string text) { return text; }
	}

	/// <summary>Google Play games services, off on this phone: nobody signs in.</summary>
	public static class Social
	{
		public static SocialPlatforms.ILocalUser localUser { get; } = new SocialPlatforms.LocalUser();

		public static void ShowLeaderboardUI() { }
		public static void ShowAchievementsUI() { }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	internal class LocalUser : ILocalUser
	{
		public bool authenticated { get { return false; } }
		public void Authenticate(Action<bool> callback) { callback(false); }
	}
}
