// Stand-in for the Unity engine's static services (UnityEngine): simulated Time, Application and
// its scenes, Input fed by the start program, Screen, Debug printing to standard output,
// PlayerPrefs in a JSON file, Resources read from the copied src/Resources folder, and the
// immediate-mode GUI of the cheats panel; WWW makes its request for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;

		internal static void Advance(float step)
		{
			frameCount++;
			realtimeSinceStartup += step;
			deltaTime = step * timeScale;
			time += deltaTime;
		}
	}

	public enum SystemLanguage { Belarusian, English, French, German, Korean, Russian, Spanish, Thai, Chinese, Ukrainian, Unknown }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }
		public static bool isEditor { get { return false; } }
		/// <summary>A mobile player unless the start program plays a desktop one.</summary>
		public static bool isMobilePlatform { get; set; } = true;
		public static bool runInBackground;
		/// <summary>Licence checks keep refusing here.</summary>
		public static bool genuineCheckAvailable { get { return true; } }
		public static bool genuine { get { return false; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		public static void Quit() { Engine.RequestQuit(); }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation { onComplete = () => Engine.LoadScene(name) };
			Engine.AddOperation(op);
			return op;
		}
	}

	public enum KeyCode { None, Return, KeypadEnter, Escape, Space, S, I, F1, F2, F3, F4, F5, F6, F7, Mouse0 }

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		public static Vector3 mousePosition;
		public static Vector3 acceleration;
		public static bool multiTouchEnabled;
		public static bool GetKey(KeyCode k) { return held.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
		public static bool GetMouseButton(int b) { return GetKey(KeyCode.Mouse0 + b); }
		public static bool GetMouseButtonDown(int b) { return GetKeyDown(KeyCode.Mouse0 + b); }
		public static bool GetMouseButtonUp(int b) { return GetKeyUp(KeyCode.Mouse0 + b); }

		/// <summary>The start program's input: a key goes down or up in the next frame.</summary>
		public static void Press(KeyCode k, bool pressed)
		{
			if (pressed) { held.Add(k); down.Add(k); }
			else { held.Remove(k); up.Add(k); }
		}
		internal static void EndFrame() { down.Clear(); up.Clear(); }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int width = 1024, height = 768;
		public static bool fullScreen = true;
		public static int sleepTimeout;
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return "stand-in-device"; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + " " + FirstFrame(e)); }
		public static void DrawLine(Vector3 a, Vector3 b, Color c = default(Color), float duration = 0) { }
		static string FirstFrame(Exception e)
		{
			string trace = e.StackTrace ?? "";
			return (trace.Split('\n').FirstOrDefault() ?? "").Trim();
		}
	}

	/// <summary>Player preferences kept in one JSON file in the folder the start program names.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		public static string Folder = Path.Combine(Path.GetTempPath(), "prefs");
		static string FilePath { get { return Path.Combine(Folder, "playerprefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static string GetString(string key, string def = "") { object v; return Values.TryGetValue(key, out v) ? Convert.ToString(v) : def; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void Save()
		{
			Directory.CreateDirectory(Folder);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			if (type == typeof(TextAsset)) return LoadText(path);
			GameObject prefab = Engine.Prefab(path);
			if (prefab != null || type == typeof(GameObject)) return prefab;
			return LoadText(path);
		}
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var request = new ResourceRequest();
			request.onComplete = () => request.loaded = Load(path, type);
			Engine.AddOperation(request);
			return request;
		}
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			Engine.AddOperation(op);
			return op;
		}

		/// <summary>A folder whose files are read before the game's own, as another build's data would be (the start program's --data).</summary>
		public static string DataFolder;

		static TextAsset LoadText(string path)
		{
			return (DataFolder == null ? null : LoadText(DataFolder, path)) ?? LoadText(Path.Combine(AppContext.BaseDirectory, "Resources"), path);
		}

		static TextAsset LoadText(string root, string path)
		{
			string full = Path.Combine(root, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault();
			return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
		}
	}

	/// <summary>
	/// Network download: the constructor makes a GET request (through http_proxy when that is set) and
	/// waits for its answer, a few seconds at most, so a run stays the same from frame to frame.
	/// error is null on a success status, else the status or the failure's message.
	/// </summary>
	public class WWW
	{
		static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(3) };

		public WWW(string url)
		{
			this.url = url;
			try
			{
				using (var response = client.GetAsync(url).GetAwaiter().GetResult())
				{
					bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) { error = e.Message; }
		}
		public string url { get; private set; }
		public bool isDone { get { return true; } }
		public string error { get; private set; }
		public byte[] bytes { get; private set; } = new byte[0];
	}

	/// <summary>Immediate-mode GUI: a button or toggle is pressed when the start program's gui command names its label in that frame.</summary>
	public static class GUI
	{
		public static bool enabled = true;
		static string pressLabel, typeLabel, typeText;
		static string lastLabel, frameLabel, frameTypeLabel, frameTypeText;

		/// <summary>The start program's gui command: press LABEL, or type TEXT into the field after label LABEL, in the next frame.</summary>
		public static void Command(string label, string text)
		{
			if (text == null) pressLabel = label;
			else { typeLabel = label; typeText = text; }
		}
		internal static void BeginFrame()
		{
			frameLabel = pressLabel; frameTypeLabel = typeLabel; frameTypeText = typeText;
			pressLabel = typeLabel = typeText = null;
			lastLabel = null;
		}
		internal static void EndFrame() { frameLabel = frameTypeLabel = frameTypeText = null; }
		internal static bool Pressed(string label) { lastLabel = label; return enabled && label != null && label == frameLabel; }
		internal static void Label(string text) { lastLabel = text; }
		internal static string Field(string text) { return frameTypeLabel != null && frameTypeLabel == lastLabel ? frameTypeText : text; }
	}

	public static class GUILayout
	{
		public static bool Button(string text) { return GUI.Pressed(text); }
		public static bool Toggle(bool value, string text) { return GUI.Pressed(text) ? !value : value; }
		public static void Label(string text) { GUI.Label(text); }
		public static string TextField(string text) { return GUI.Field(text); }
		public static void BeginArea(Rect r) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 pos) { return pos; }
		public static void EndScrollView() { }
	}
}
