// Stand-in for the game engine's static services: Time, Input (set by the player), Screen,
// Application, PlayerPrefs kept in a file, WWW as a real HTTP GET, GUI, Debug and Social.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1;
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; }
		internal static void BeginFrame()
		{
			frameCount++;
			deltaTime = Engine.FrameTime * timeScale;
			time += deltaTime;
			realtimeSinceStartup += Engine.FrameTime;
		}
	}

	public enum KeyCode { None, A, Space, PageUp, PageDown, LeftArrow, RightArrow, UpArrow, DownArrow, Escape, BackQuote }
	public enum TouchPhase { Began, Moved, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
		public int tapCount;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>();
		public static Touch[] touches { get; private set; } = new Touch[0];
		public static int touchCount => touches.Length;
		public static bool GetKey(KeyCode key) => s_held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);

		/// <summary>For the player: holds or releases a key; a key newly held is down for one frame.</summary>
		public static void SetKey(KeyCode key, bool held)
		{
			if (held && s_held.Add(key)) s_down.Add(key);
			if (!held) s_held.Remove(key);
		}
		/// <summary>For the player: the touches of the next frame.</summary>
		public static void SetTouches(params Touch[] value) => touches = value;
		internal static void EndFrame() => s_down.Clear();
		internal static void Reset() { s_held.Clear(); s_down.Clear(); touches = new Touch[0]; }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}

	public static class Application
	{
		public static string loadedLevelName { get; set; } = "";
		/// <summary>Set by Quit; the player stops reading commands.</summary>
		public static bool isQuitting { get; set; }
		public static void Quit() { Debug.Log("Application.Quit"); isQuitting = true; }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
		static string s_path;

		/// <summary>For the player and tests: keeps the preferences in this file (none: in memory only) and loads it.</summary>
		public static void Open(string path)
		{
			s_values.Clear();
			s_path = path;
			if (path == null || !File.Exists(path)) return;
			foreach (string[] p in File.ReadAllLines(path).Select(l => l.Split('\t')).Where(p => p.Length == 3))
				s_values[p[0]] = p[1] == "i" ? int.Parse(p[2], CultureInfo.InvariantCulture)
					: p[1] == "f" ? float.Parse(p[2], CultureInfo.InvariantCulture) : (object)p[2];
		}

		public static int GetInt(string key, int defaultValue = 0) => s_values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => s_values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => s_values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) => s_values[key] = value;
		public static void SetFloat(string key, float value) => s_values[key] = value;

		public static void Save()
		{
			if (s_path == null) return;
			File.WriteAllLines(s_path, s_values.Select(p => p.Key + "\t" + (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t"
				+ Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
		}
	}

	public sealed class WWW
	{
		static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
		readonly System.Threading.Tasks.Task m_request;
		public string text { get; private set; } = "";

		public WWW(string url)
		{
			m_request = s_http.GetStringAsync(url).ContinueWith(t => { if (t.IsCompletedSuccessfully) text = t.Result; });
		}

		/// <summary>Waits for the reply (a coroutine that yields a WWW resumes in the next frame with it).</summary>
		internal bool Finish()
		{
			m_request.Wait();
			return true;
		}
	}

	public static class GUI
	{
		public static GUISkin skin;
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) =>
			Mathf.Clamp(value, Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue));
		public static void Label(Rect position, string text) => Engine.GuiLabels.Add(text);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	/// <summary>The platform's sign-in service stand-in: nobody is signed in, so every report fails.</summary>
	public static class Social
	{
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
	}
}
