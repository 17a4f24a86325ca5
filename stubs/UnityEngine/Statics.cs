// Stand-in for the engine (Unity): part of the plain stand-in written for this project from the game's callers.
// Time, Application, Input, PlayerPrefs, Debug, Shader and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float time => (float)Host.time;
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup => (float)Host.realtime;
		public static float timeScale = 1f;
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static bool isPlaying => true;
		public static RuntimePlatform platform => Host.platform;
		public static NetworkReachability internetReachability => Host.reachability;
		public static void Quit() { Host.quitCalled = true; }
	}

	public enum KeyCode { Escape = 27 }

	/// <summary>State comes from Host.SetMouse / Host.SetKey and takes effect at the next frame.</summary>
	public static class Input
	{
		internal static bool mouseNext, mouseNow, mouseBefore;
		internal static Vector3 mouseNextPos;
		internal static HashSet<KeyCode> keysNext = new HashSet<KeyCode>(), keysNow = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; internal set; }
		internal static void NextFrame()
		{
			mouseBefore = mouseNow; mouseNow = mouseNext; mousePosition = mouseNextPos;
			keysBefore = keysNow; keysNow = new HashSet<KeyCode>(keysNext);
		}
		internal static void Clear()
		{
			mouseNext = mouseNow = mouseBefore = false; mouseNextPos = Vector3.zero; mousePosition = Vector3.zero;
			keysNext.Clear(); keysNow.Clear(); keysBefore.Clear();
		}
		/// <summary>
		/// Only button 0 is tracked, so buttons 1 and 2 always give false here. Unity also reports
		/// the right and middle buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseNow && !mouseBefore;
		public static bool GetMouseButtonUp(int button) => button == 0 && !mouseNow && mouseBefore;
		public static bool GetKeyUp(KeyCode key) => !keysNow.Contains(key) && keysBefore.Contains(key);
	}

	/// <summary>In-memory values; Save writes them to Host.prefsFile (one line a key: type, key, value, tab-separated, escaped).</summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> values = new Dictionary<string, object>();
		public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value ?? ""; }
		public static void Save()
		{
			if (Host.prefsFile == null) return;
			var sb = new StringBuilder();
			foreach (var kv in values)
			{
				string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(t).Append('\t').Append(Esc(kv.Key)).Append('\t').Append(Esc(v)).Append('\n');
			}
			File.WriteAllText(Host.prefsFile, sb.ToString());
		}
		internal static void Load()
		{
			values.Clear();
			if (Host.prefsFile == null || !File.Exists(Host.prefsFile)) return;
			foreach (string line in File.ReadAllLines(Host.prefsFile))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string k = Unesc(p[1]), v = Unesc(p[2]);
				values[k] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? (object)float.Parse(v, CultureInfo.InvariantCulture) : v;
			}
		}
		static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unesc(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}

	/// <summary>Log is silent; errors go to standard error.</summary>
	public static class Debug
	{
		public static void Log(object message) { }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	/// <summary>Nothing is drawn: the shader values go nowhere.</summary>
	public class Shader : Object
	{
		public static void SetGlobalFloat(string name, float value) { }
		public static void SetGlobalVector(string name, Vector4 value) { }
	}

	public sealed class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForSecondsRealtime { internal float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }
	public sealed class WaitForFixedUpdate { }
	public sealed class WaitForEndOfFrame { }

	/// <summary>A running routine of one MonoBehaviour: a stack of nested enumerators and what it waits for.</summary>
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal string name;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal double until;
		internal int frame;
		internal bool done;
	}
}
