// Stand-in for UnityEngine's runtime services: Application, Time, Screen, Input (nothing pressed), Debug, PlayerPrefs, Resources, LayerMask, Physics and the attributes src/ uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum ThreadPriority { High }

	public sealed class Application
	{
		internal static string _dataPath = Path.Combine(Directory.GetCurrentDirectory(), "Game_Data");
		internal static string _persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");

		/// <summary>A folder set by the player (or a test), as the game's data folder beside a built player.</summary>
		public static string dataPath { get { return _dataPath; } }
		public static string persistentDataPath { get { return _persistentDataPath; } }
		public static string version { get { return "1.0"; } }
		public static ThreadPriority backgroundLoadingPriority { get; set; }

		/// <summary>Ends the player's loop after this frame.</summary>
		public static void Quit() { EngineHost._quit = true; }
	}

	public sealed class Time
	{
		internal static float _deltaTime;
		/// <summary>Game time in seconds: 1/60 a frame, scaled by timeScale.</summary>
		public static float time { get { return (float)EngineHost._time; } }
		public static float deltaTime { get { return _deltaTime; } }
		public static float timeScale { get; set; }
		public static float fixedDeltaTime { get; set; }
		public static float maximumDeltaTime { get; set; }

		internal static void Reset()
		{
			_deltaTime = 0f;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	/// <summary>A 1280x720 window; SetResolution changes what it reports.</summary>
	public sealed class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static bool fullScreen { get; private set; }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public enum KeyCode { Space = 32, Escape = 27 }

	/// <summary>No device: a mouse where the host points it (EngineHost.MousePosition, the corner at first), and nothing pressed.</summary>
	public sealed class Input
	{
		public static bool mousePresent { get { return true; } }
		public static Vector3 mousePosition { get { return EngineHost.MousePosition; } }
		public static float GetAxis(string axisName) { return 0f; }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
	}

	/// <summary>Log to stdout; warnings and errors to stderr (errors and exceptions also kept in EngineHost.Errors). Drawing does nothing.</summary>
	public sealed class Debug
	{
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
		public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine(Text(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.Error.WriteLine(Text(message)); EngineHost.Errors.Add(Text(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		internal static void LogException(Exception e) { LogError(e.ToString()); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void Break() { }
		public static void DebugBreak() { }
	}

	/// <summary>Kept in memory; written to PlayerPrefs.txt in Application.persistentDataPath by Save() and at quit, read back at start.</summary>
	public sealed class PlayerPrefs
	{
		static readonly Dictionary<string, object> _prefs = new Dictionary<string, object>();
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		public static bool HasKey(string key) { return _prefs.ContainsKey(key); }
		public static int GetInt(string key) { object v; return _prefs.TryGetValue(key, out v) && v is int ? (int)v : 0; }
		public static string GetString(string key) { object v; return _prefs.TryGetValue(key, out v) && v is string ? (string)v : ""; }
		public static void SetInt(string key, int value) { _prefs[key] = value; }
		public static void SetString(string key, string value) { _prefs[key] = value; }
		public static void DeleteAll() { _prefs.Clear(); }

		public static void Save()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, object> p in _prefs)
				text.Append(Escape(p.Key)).Append('\t').Append(p.Value is int ? "i" : "s").Append('\t').Append(Escape(p.Value.ToString())).Append('\n');
			File.WriteAllText(FilePath, text.ToString());
		}

		internal static void Load()
		{
			_prefs.Clear();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				_prefs[Unescape(parts[0])] = parts[1] == "i" ? (object)int.Parse(parts[2]) : Unescape(parts[2]);
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }
	}

	public class TextAsset : Object
	{
		internal string _text = "";
		public string text { get { return _text; } }
	}

	/// <summary>
	/// Load(path, typeof(GameObject)) gives a blank prefab. Load(path) names no type: a TextAsset for a file in
	/// EngineHost.ResourcesFolder (Resources/ beside the program: Resources/Data/fixtures.txt for "Data/fixtures"); with no
	/// file there, a blank AudioClip, the one other kind of asset that src/ loads that way (music and sounds).
	/// </summary>
	public sealed class Resources
	{
		internal static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			Object found;
			if (_cache.TryGetValue(key, out found)) return found;
			string file = Path.Combine(EngineHost.ResourcesFolder, path + ".txt");
			string name = Path.GetFileName(path);
			if (systemTypeInstance == typeof(GameObject))
				found = Instances.Prefab(name);
			else if (File.Exists(file))
				found = new TextAsset { _text = File.ReadAllText(file) };
			else
				found = new AudioClip();
			found.name = name;
			_cache[key] = found;
			return found;
		}
	}

	public struct LayerMask
	{
		static readonly List<string> _layers = new List<string>();

		/// <summary>The game's own layers get the numbers from 8 on (those below are the engine's), in the order asked.</summary>
		public static int NameToLayer(string layerName)
		{
			if (!_layers.Contains(layerName)) _layers.Add(layerName);
			return 8 + _layers.IndexOf(layerName);
		}
	}

	/// <summary>A ray into the scene; no 3D physics runs here, so it is only handed to Physics.Raycast.</summary>
	public struct Ray { }

	public struct RaycastHit
	{
		public Transform transform { get { return null; } }
	}

	/// <summary>No 3D physics runs here: a ray hits nothing.</summary>
	public class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public class UnityException : SystemException { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	/// <summary>Marks a private field that a scene or prefab fills and that Instantiate copies.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
