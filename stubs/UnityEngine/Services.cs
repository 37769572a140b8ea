// Stand-in for the Unity engine's static services: Time, Screen, Application, Input, PlayerPrefs (kept in a
// plain text file), Debug and GUI. The host sets the input, the network state and the prefs file. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 960 by 640 here, whereas Unity reports the current screen or window size.
		/// </summary>
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
	}

	public enum RuntimePlatform { Android, IPhonePlayer }
	public enum SystemLanguage { Chinese, English, Japanese, Korean }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>
		/// Always Android and always English here, whereas Unity reports the device's own platform
		/// and language.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int loadedLevel { get; internal set; } = -1;

		/// <summary>The level loads at the end of the frame.</summary>
		public static void LoadLevel(int index) { Engine.s_pendingLevel = index; }

		public static void Quit() { Engine.Quitting = true; Engine.Print("Application.Quit"); }

		public static void OpenURL(string url) { Engine.Print("OpenURL " + url); }
	}

	public enum KeyCode { Escape }
	public struct Touch
	{
		public Vector2 position { get; set; }
	}

	public static class Input
	{
		static readonly List<Touch> s_touches = new List<Touch>();
		static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();

		public static int touchCount { get { return s_touches.Count; } }
		public static Touch[] touches { get { return s_touches.ToArray(); } }
		/// <summary>
		/// This stub has no mouse: the position is always zero and no button is ever down, unlike
		/// Unity, which reads the real mouse.
		/// </summary>
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetKey(KeyCode key) { return s_keys.Contains(key); }

		/// <summary>Host side: one finger down at a screen position for the coming frames.</summary>
		public static void SetTouch(Vector2 position)
		{
			s_touches.Clear();
			s_touches.Add(new Touch { position = position });
		}

		public static void SetKey(KeyCode key, bool down) { if (down) s_keys.Add(key); else s_keys.Remove(key); }

		public static void Clear() { s_touches.Clear(); s_keys.Clear(); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_values;
		static string s_path = "playerprefs.txt";

		/// <summary>The file that keeps the keys, one "key=value" a line; the host names it.</summary>
		public static string FilePath
		{
			get { return s_path; }
			set { s_path = value; s_values = null; }
		}

		static Dictionary<string, string> Values()
		{
			if (s_values == null)
			{
				s_values = new Dictionary<string, string>();
				if (File.Exists(s_path))
					foreach (string line in File.ReadAllLines(s_path))
					{
						int eq = line.IndexOf('=');
						if (eq > 0) s_values[line.Substring(0, eq)] = line.Substring(eq + 1);
					}
			}
			return s_values;
		}

		static void Set(string key, string value)
		{
			Values()[key] = value;
			// Every Set rewrites the whole file at once, whereas Unity's PlayerPrefs keeps changes
			// in memory until Save is called or the application quits.
			File.WriteAllLines(s_path, s_values.Select(p => p.Key + "=" + p.Value));
		}

		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static void SetString(string key, string value) { Set(key, value); }

		public static int GetInt(string key, int defaultValue)
		{
			return Values().TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
		}

		public static string GetString(string key) { return Values().TryGetValue(key, out string v) ? v : ""; }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Print(message?.ToString()); }

		public static void LogError(object message)
		{
			Engine.Errors.Add(message?.ToString());
			Engine.Print("Error: " + message);
		}
	}

	public static class GUI
	{
		/// <summary>Nothing is drawn.</summary>
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) { }
	}
}
