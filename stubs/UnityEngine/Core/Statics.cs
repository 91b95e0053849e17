// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		internal static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
	}

	public static class Application
	{
		public static string productName = "Game";
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		// The folder for saved data: UNITY_PERSISTENT_DATA, or one under the user's home.
		internal static string persistentDataPath
		{
			get
			{
				var p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA");
				if (string.IsNullOrEmpty(p))
					p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", productName);
				Directory.CreateDirectory(p);
				return p;
			}
		}
		/// <summary>
		/// Does nothing here. In a Unity player build, Quit ends the application.
		/// </summary>
		public static void Quit() { }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public static class Screen
	{
		public static int width = 1920, height = 1080;
		public static bool fullScreen = true;
		public static Resolution[] resolutions =
		{
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1600, height = 900, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 },
		};
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width; Screen.height = height; fullScreen = fullscreen;
		}
	}

	public enum CursorLockMode { None, Locked }
	public static class Cursor
	{
		public static CursorLockMode lockState;
		public static bool visible = true;
	}

	public static class QualitySettings
	{
		public static string[] names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
		public static int vSyncCount;
		/// <summary>
		/// The index is ignored and no quality level is applied, unlike Unity, which switches to
		/// the chosen level.
		/// </summary>
		public static void SetQualityLevel(int index) { }
	}

	public static class RenderSettings
	{
		public static Color ambientLight, fogColor = Color.white;
		public static bool fog;
		public static float fogEndDistance = 300f;
		public static Material skybox = new Material();
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		public static void Register(string path, Object asset) { registered[path] = asset; }
		public static Object Load(string path)
		{
			if (registered.TryGetValue(path, out var o)) return o;
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			return null;
		}
		public static Object Load(string path, Type systemTypeInstance)
		{
			var o = Load(path);
			return systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
	}

	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static string filePath;
		static Store store;

		public static string FilePath
		{
			get
			{
				if (filePath == null)
				{
					var env = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
					filePath = string.IsNullOrEmpty(env) ? Path.Combine(Application.persistentDataPath, "playerprefs.json") : env;
				}
				return filePath;
			}
			set { filePath = value; store = null; }
		}

		static Store Data
		{
			get
			{
				if (store != null) return store;
				var f = FilePath;
				store = File.Exists(f) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(f)) ?? new Store() : new Store();
				return store;
			}
		}

		public static void Save()
		{
			var f = FilePath;
			var dir = Path.GetDirectoryName(Path.GetFullPath(f));
			Directory.CreateDirectory(dir);
			File.WriteAllText(f, JsonSerializer.Serialize(Data));
		}

		public static bool HasKey(string key) { var d = Data; return d.ints.ContainsKey(key) || d.floats.ContainsKey(key) || d.strings.ContainsKey(key); }
		public static void DeleteKey(string key) { var d = Data; d.ints.Remove(key); d.floats.Remove(key); d.strings.Remove(key); Save(); }

		static void Set<T>(Dictionary<string, T> into, string key, T value)
		{
			var d = Data;
			d.ints.Remove(key); d.floats.Remove(key); d.strings.Remove(key);
			into[key] = value;
			// Every Set call writes the whole file at once, where Unity keeps changes in memory
			// until Save is called or the application quits.
			Save();
		}
		public static void SetInt(string key, int value) { Set(Data.ints, key, value); }
		public static void SetFloat(string key, float value) { Set(Data.floats, key, value); }
		public static void SetString(string key, string value) { Set(Data.strings, key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return Data.ints.TryGetValue(key, out var v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Data.floats.TryGetValue(key, out var v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Data.strings.TryGetValue(key, out var v) ? v : defaultValue; }
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		/// <summary>
		/// Serializes with System.Text.Json, which writes public properties as well as public
		/// fields and skips private fields marked SerializeField. Unity's JsonUtility does the
		/// opposite on both counts, so the output can differ for the same object.
		/// </summary>
		public static string ToJson(object obj) { return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options); }
		public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; }
		internal Scene(string name) { this.name = name; }
	}

	public static class SceneManager
	{
		internal static Scene active = new Scene("");
		/// <summary>Builds the named scene's objects (set by the example/tests).</summary>
		public static Action<string> sceneBuilder;
		/// <summary>Scene names by build index.</summary>
		public static List<string> buildScenes = new List<string>();

		public static Scene GetActiveScene() { return active; }
		public static void LoadScene(int sceneBuildIndex)
		{
			if (sceneBuildIndex < 0 || sceneBuildIndex >= buildScenes.Count)
			{
				Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded.");
				return;
			}
			LoadScene(buildScenes[sceneBuildIndex]);
		}
		public static void LoadScene(string sceneName)
		{
			// The old scene is destroyed and the new one built within this call, whereas Unity
			// finishes a LoadScene on the next frame.
			EngineLoop.RuntimeInit();
			foreach (var go in EngineLoop.objects.ToArray())
				if (go.tr.parentTr == null && !go.dontDestroy && go.IsLive) EngineLoop.DestroyNow(go);
			active = new Scene(sceneName);
			EngineLoop.holdAwake++;
			try { sceneBuilder?.Invoke(sceneName); }
			catch (Exception e) { Debug.LogException(e); }
			finally { EngineLoop.holdAwake--; }
			if (EngineLoop.holdAwake == 0)
				foreach (var go in EngineLoop.objects.ToArray())
					if (go.tr.parentTr == null && go.IsLive && go.activeSelf) EngineLoop.AwakenTree(go);
		}
	}
}
