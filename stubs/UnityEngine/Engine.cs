// Stand-in for UnityEngine (Unity 4/5 engine API): the player loop the host drives (Engine), Time, Application, scenes, Resources, Debug, Screen, SystemInfo, Caching.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	// What Unity's player did: frames, scenes, prefabs and the objects alive; the host calls this.
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> pendingDestroy = new List<Object>();
		internal static int deferDepth, assetDepth;
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static string pendingScene;
		static AsyncOperation pendingOperation;

		public static int FrameCount { get; private set; }
		public static bool QuitRequested { get; internal set; }

		public static void SetPaths(string persistentDataPath, string streamingAssetsPath)
		{
			Application.persistentDataPath = persistentDataPath;
			Application.streamingAssetsPath = streamingAssetsPath;
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void RegisterPrefab(string path, Func<GameObject> build) { prefabs[path] = build; }
		public static void RegisterAsset(string path, Object asset) { assets[path] = asset; }

		// Built once, on first use; its objects are assets: outside the scene, no life cycle.
		public static GameObject Prefab(string path)
		{
			Object cached;
			if (assets.TryGetValue(path, out cached)) return cached as GameObject;
			Func<GameObject> build;
			if (!prefabs.TryGetValue(path, out build)) return null;
			assetDepth++;
			try { var go = build(); assets[path] = go; return go; }
			finally { assetDepth--; }
		}

		// Objects made inside the action wake (Awake, OnEnable) after it returns, in creation order.
		public static void Build(Action build)
		{
			deferDepth++;
			try { build(); }
			finally { deferDepth--; }
			if (deferDepth == 0) foreach (var b in behaviours.ToList()) b.Sync();
		}

		public static IList<GameObject> SceneRoots { get { return objects.Where(g => g.transform.parent == null).ToList(); } }

		// Every object not under DontDestroyOnLoad is destroyed, then the scene's builder runs.
		public static void LoadScene(string name)
		{
			foreach (var g in SceneRoots.Where(g => !g.dontDestroyOnLoad)) DestroyNow(g);
			Application.loadedLevelName = name;
			Action build;
			if (scenes.TryGetValue(name, out build)) Build(build);
			else Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
		}

		internal static AsyncOperation RequestScene(string name)
		{
			pendingScene = name;
			return pendingOperation = new AsyncOperation();
		}

		public static void Run(float seconds) { for (int i = (int)Math.Round(seconds * 60); i > 0 && !QuitRequested; i--) Step(); }

		// One frame: Start, FixedUpdate + physics, Update, coroutines, animation events, LateUpdate, visibility,
		// end-of-frame coroutines, then destruction and a requested scene load.
		public static void Step()
		{
			FrameCount++;
			// Each frame advances game time by exactly timeScale/60 seconds, where Unity measures
			// the real frame time instead.
			Time.deltaTime = Time.timeScale / 60f;
			Time.time += Time.deltaTime;
			Input.BeginFrame();
			foreach (var b in behaviours.ToList())
				if (b.enabledState && !b.started && !b.destroyed) { b.started = true; b.Message("Start"); }
			// FixedUpdate and the physics step run exactly once per frame while timeScale is above
			// zero, where Unity runs them zero or more times per frame from accumulated time.
			if (Time.timeScale > 0)
			{
				Each("FixedUpdate");
				Physics2D.Step();
			}
			Each("Update");
			Resume(false);
			Animator.Tick();
			Each("LateUpdate");
			Renderer.CheckVisibility();
			Resume(true);
			while (pendingDestroy.Count > 0)
			{
				var o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				DestroyNow(o);
			}
			if (pendingScene != null)
			{
				string name = pendingScene;
				var op = pendingOperation;
				pendingScene = null;
				LoadScene(name);
				op.isDone = true;
			}
		}

		static void Each(string message)
		{
			foreach (var b in behaviours.ToList())
				if (b.enabledState && b.started && !b.destroyed) b.Message(message);
		}

		static void Resume(bool endOfFrame)
		{
			foreach (var c in coroutines.ToList())
				if (!c.done && c.Ready(endOfFrame)) c.Advance();
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			var g = o as GameObject;
			if (g != null)
			{
				foreach (Transform child in g.transform) DestroyNow(child.gameObject);
				foreach (var c in g.components.ToList()) DestroyComponent(c);
				g.destroyed = true;
				g.transform.SetParentRaw(null);
				objects.Remove(g);
			}
			else if (o is Transform) return;
			else if (o is Component) { DestroyComponent((Component)o); ((Component)o).go.components.Remove((Component)o); }
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			var b = c as MonoBehaviour;
			if (b != null)
			{
				b.StopAllCoroutines();
				if (b.enabledState) { b.enabledState = false; b.Message("OnDisable"); }
				if (b.awoken) b.Message("OnDestroy");
				behaviours.Remove(b);
			}
			c.destroyed = true;
		}

		public static void AddAnimationEvent(string state, float time, string method, object arg = null) { Animator.AddEvent(state, time, method, arg); }
		public static void PressKey(KeyCode key) { Input.Press(key); }
		public static void SetTouches(params Touch[] touches) { Input.SetTouches(touches); }

		// Everything goes: scene, DontDestroyOnLoad and asset objects, registrations, prefs, time, input.
		public static void Reset()
		{
			foreach (var g in objects.ToList()) DestroyNow(g);
			foreach (var a in assets.Values) a.destroyed = true;
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); pendingDestroy.Clear();
			scenes.Clear(); prefabs.Clear(); assets.Clear(); Resources.cache.Clear();
			deferDepth = assetDepth = 0; pendingScene = null; FrameCount = 0; QuitRequested = false;
			Time.time = Time.deltaTime = 0; Time.timeScale = 1;
			Application.loadedLevelName = "";
			PlayerPrefs.prefs = null;
			Input.Reset(); Animator.Reset(); Physics2D.Reset();
			Random.rng = new System.Random(1);
		}

		internal static void LogException(Exception e)
		{
			var lines = (e.StackTrace ?? "").Split('\n').Take(3).Select(l => l.TrimEnd());
			Console.Out.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", lines));
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale = 1;
		/// <summary>
		/// Fixed at 1/60 and read-only here, whereas Unity's defaults to 0.02 and can be set.
		/// </summary>
		public static float fixedDeltaTime { get { return 1 / 60f; } }
	}

	public enum SystemLanguage { Belarusian = 3, English = 10, Russian = 30, Ukrainian = 38 }
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public static class Application
	{
		public static string persistentDataPath { get; internal set; }
		public static string streamingAssetsPath { get; internal set; }
		public static string loadedLevelName { get; internal set; } = "";
		/// <summary>
		/// Always English here, while Unity reports the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static bool runInBackground { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; }

		// The scene loads at the end of this frame.
		public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.RequestScene(levelName); }
		public static void LoadLevel(string levelName) { Engine.RequestScene(levelName); }

		/// <summary>
		/// Only prints the url, whereas Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }

		public static void Quit()
		{
			foreach (var b in Engine.behaviours.ToList().Where(b => b.awoken && !b.destroyed)) b.Message("OnApplicationPause", true);
			foreach (var b in Engine.behaviours.ToList().Where(b => b.awoken && !b.destroyed)) b.Message("OnApplicationQuit");
			PlayerPrefs.Save();
			Engine.QuitRequested = true;
		}
	}

	namespace SceneManagement
	{
		public static class SceneManager
		{
			public static void LoadScene(string sceneName) { Application.LoadLevel(sceneName); }
		}
	}

	// The host's registered prefab or asset; otherwise a blank placeholder (missing art), cached per path.
	public static class Resources
	{
		internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			Object o = Engine.Prefab(path);
			if (o == null) Engine.assets.TryGetValue(path, out o);
			if (o != null && type.IsInstanceOfType(o)) return o;
			string key = path + "|" + type.Name;
			if (cache.TryGetValue(key, out o)) return o;
			string name = path.Split('/').Last();
			// A path with nothing registered yields a blank Sprite, AudioClip or GameObject named
			// after its last segment and cached per path and type, where Unity's Resources.Load
			// returns null.
			if (type == typeof(Sprite)) o = Sprite.Create(null, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
			else if (type == typeof(AudioClip)) o = new AudioClip();
			else { Engine.assetDepth++; o = new GameObject(name); Engine.assetDepth--; }
			o.name = name;
			return cache[key] = o;
		}
	}

	public static class Debug
	{
		/// <summary>
		/// Always true here, while Unity's is false in release builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		public static bool developerConsoleVisible { get; set; }
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogError(object message) { Log(message); }
		public static void LogError(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Log(message); }
		public static void LogWarning(object message, Object context) { Log(message); }
		/// <summary>
		/// DrawLine and Break do nothing here, whereas in the Unity editor they draw a line and
		/// pause play.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0, bool depthTest = true) { }
		public static void Break() { }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 720 by 1280 here, while Unity reports the real screen.
		/// </summary>
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; }

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	// The stand-in device: a fixed model and system.
	public static class SystemInfo
	{
		// A data folder is one device: its id is made once and kept there.
		public static string deviceUniqueIdentifier
		{
			get
			{
				// Unity takes this id from the device; here a random id is written once to a file
				// under persistentDataPath and read back, so a new data folder means a new id.
				var path = Path.Combine(Application.persistentDataPath ?? ".", "deviceUniqueIdentifier");
				if (!File.Exists(path))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
					File.WriteAllText(path, Guid.NewGuid().ToString("N"));
				}
				return File.ReadAllText(path);
			}
		}
		public static string deviceModel { get { return "Stand-in Phone"; } }
		public static string deviceName { get { return "stand-in"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
	}

	// The bundles WWW.LoadFromCacheOrDownload fetched, kept on the device: a file a url and version under Application.persistentDataPath/Cache.
	public static class Caching
	{
		static string Folder { get { return Path.Combine(Application.persistentDataPath ?? ".", "Cache"); } }
		internal static string FilePath(string url, int version) { return Path.Combine(Folder, Uri.EscapeDataString(url) + "@" + version); }
		public static bool ready { get { return true; } }
		public static bool IsVersionCached(string url, int version) { return File.Exists(FilePath(url, version)); }
		public static bool CleanCache() { if (Directory.Exists(Folder)) Directory.Delete(Folder, true); return true; }
	}
}
