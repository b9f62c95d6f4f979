// Stand-in for the Unity engine (UnityEngine): Application, Time, Screen, Debug and the other small
// engine statics. The platform is a desktop player (WindowsPlayer), so the game takes its desktop
// branches. Levels load through Player's scene table.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsEditor = 7,
		IPhonePlayer = 8,
		WindowsPlayer = 2,
		Android = 11
	}

	public sealed class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }

		public static bool isPlaying { get { return true; } }

		/// IXTAVEL_DATA_DIR, or the folder ixtavel-data in the system temp folder; made when missing.
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("IXTAVEL_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "ixtavel-data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static string loadedLevelName { get { return Player.s_loadedLevelName; } }

		public static bool isLoadingLevel { get { return Player.IsLoadingLevel; } }

		/// Loads the level at the end of the current frame.
		public static void LoadLevel(string name) { Player.RequestLoad(name, null); }

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			Player.RequestLoad(levelName, op);
			return op;
		}

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static void Quit() { Player.Quit(); }
	}

	public sealed class Time
	{
		internal static int s_frameCount;

		/// Time at the start of this frame: frames so far times the fixed step.
		internal static float s_time { get { return (float)(s_frameCount * (double)Player.TimeStep); } }

		public static float time { get { return s_time; } }
		public static float deltaTime { get { return Player.TimeStep; } }
		/// The same stepped clock as time: a run is the same whatever the machine's speed.
		public static float realtimeSinceStartup { get { return s_time; } }
		internal static int frameCount { get { return s_frameCount; } }
	}

	public sealed class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 960; } }
		public static bool fullScreen { get; set; }
	}

	public sealed class Debug
	{
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Player.Log?.Invoke(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Log("Warning: " + message); }
		public static void LogError(object message) { Log("Error: " + message); }

		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public sealed class Gizmos
	{
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public sealed class Handheld
	{
		public static void Vibrate() { }
	}

	public struct LayerMask
	{
		/// Layer numbers by name: Unity's built-in ones, and the game's own from 8 on, by first ask.
		static readonly System.Collections.Generic.List<string> s_layers = new System.Collections.Generic.List<string>
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
		};

		public static int NameToLayer(string layerName)
		{
			int i = s_layers.IndexOf(layerName);
			if (i >= 0 && layerName.Length > 0) return i;
			if (s_layers.Count >= 32) return -1;
			s_layers.Add(layerName);
			return s_layers.Count - 1;
		}
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0,
		NumberPad = 4
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		readonly GUIStyleState m_normal = new GUIStyleState();

		public GUIStyleState normal { get { return m_normal; } set { } }
	}

	public class GUI
	{
		public static int depth { get; set; }

		public static void Label(Rect position, Texture image, GUIStyle style) { }
	}
}
