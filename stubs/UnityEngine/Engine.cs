// Part of the engine stand-in (namespace UnityEngine): the player loop that the start drives, the
// levels and prefabs it registers, destroys at the end of a frame, and the static engine services
// (Time, Application, Screen, QualitySettings, PlayerPrefs, Debug, AudioListener).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> s_scene = new List<GameObject>();
		static readonly Dictionary<int, Action> s_levels = new Dictionary<int, Action>();
		internal static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
		static readonly List<KeyValuePair<Object, float>> s_toDestroy = new List<KeyValuePair<Object, float>>();
		static float s_fixedAccumulator;

		internal static bool BuildingAssets;
		internal static bool Loading;
		public static bool QuitRequested;
		public static Action<string> Output = Console.WriteLine;

		public static void Print(string line) { Output(line); }

		public static void RegisterLevel(int index, Action build) { s_levels[index] = build; }
		public static void RegisterPrefab(GameObject prefab) { s_prefabs[prefab.name] = prefab; }

		// Objects made inside build are assets (prefabs): never in the scene, never sent messages.
		public static void Assets(Action build)
		{
			bool was = BuildingAssets;
			BuildingAssets = true;
			try { build(); } finally { BuildingAssets = was; }
		}

		internal static void Register(GameObject go) { if (!go.m_asset) s_scene.Add(go); }

		internal static List<GameObject> SceneObjects()
		{
			s_scene.RemoveAll(go => go.m_destroyed || go.m_asset);
			return new List<GameObject>(s_scene);
		}

		internal static void LoadLevel(int index)
		{
			foreach (GameObject go in SceneObjects())
				if (go.transform.parent == null && !go.m_keep) DestroyNow(go);
			s_toDestroy.RemoveAll(p => p.Key.m_destroyed);
			Application.s_loadedLevel = index;
			Print("level loaded: " + index);
			Loading = true;
			try { s_levels[index](); }
			finally { Loading = false; }
			List<GameObject> built = SceneObjects();
			foreach (GameObject go in built) if (go.transform.parent == null) go.Awaken();
			foreach (GameObject go in built)
				foreach (Component c in go.m_components.ToArray()) if (c is MonoBehaviour && c.m_awake) c.Message("OnLevelWasLoaded", index);
		}

		internal static void DestroyLater(Object obj, float delay)
		{
			if (ReferenceEquals(obj, null) || obj.m_destroyed) return;
			s_toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Component c in go.AllInHierarchy())
				{
					if (!(c is Transform)) DestroyNow(c);
					else if (c.gameObject != go) c.gameObject.m_destroyed = true;
				}
				if (go.transform.parent != null) go.transform.parent.m_children.Remove(go.transform);
				go.m_destroyed = true;
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform) { DestroyNow(comp.gameObject); return; }
				if (comp.m_awake && comp.gameObject.activeInHierarchy)
				{
					if (comp is Behaviour && ((Behaviour)comp).enabled) comp.Message("OnDisable");
					comp.Message("OnDestroy");
				}
				comp.m_destroyed = true;
				comp.gameObject.m_components.Remove(comp);
				Network.Forget(comp);
				return;
			}
			obj.m_destroyed = true;
		}

		// Scripts that receive messages this frame: awake, enabled, on an active object.
		static List<MonoBehaviour> Live()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_enabled && mb.m_awake && !mb.m_destroyed) list.Add(mb);
				}
			}
			return list;
		}

		static void Send(List<MonoBehaviour> list, string message)
		{
			foreach (MonoBehaviour mb in list)
				if (mb.m_enabled && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
				{
					if (!mb.m_started) { mb.m_started = true; mb.Message("Start"); }
					if (mb.m_enabled && !mb.m_destroyed) mb.Message(message);
				}
		}

		// Sends a message to every live script, as the network messages are.
		public static void Broadcast(string message, object value = null)
		{
			foreach (MonoBehaviour mb in Live()) mb.Message(message, value);
		}

		// One frame of the player loop.
		public static void Step(float deltaTime)
		{
			Time.s_deltaTime = deltaTime;
			Time.s_time += deltaTime;
			Time.s_frameCount++;
			Network.Receive();
			s_fixedAccumulator += deltaTime;
			while (s_fixedAccumulator >= Time.fixedDeltaTime)
			{
				s_fixedAccumulator -= Time.fixedDeltaTime;
				float d = Time.s_deltaTime;
				// During the fixed steps only deltaTime is swapped for fixedDeltaTime, and
				// Time.time keeps the frame's value. In Unity, Time.time read inside FixedUpdate
				// returns Time.fixedTime instead.
				Time.s_deltaTime = Time.fixedDeltaTime;
				Send(Live(), "FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.s_deltaTime = d;
			}
			Send(Live(), "Update");
			foreach (MonoBehaviour mb in Live()) mb.StepCoroutines();
			Send(Live(), "LateUpdate");
			Network.Send();
			MasterServer.Tick();
			GUI.Pass(Live());
			Input.EndFrame();
			var due = s_toDestroy.FindAll(p => p.Value <= Time.time);
			s_toDestroy.RemoveAll(p => p.Value <= Time.time);
			foreach (var p in due) DestroyNow(p.Key);
		}
	}

	public static class Time
	{
		internal static float s_deltaTime, s_time;
		internal static int s_frameCount;
		public static float deltaTime { get { return s_deltaTime; } }
		public static float time { get { return s_time; } }
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount { get { return s_frameCount; } }
	}

	public static class Application
	{
		internal static int s_loadedLevel = -1;
		public static int loadedLevel { get { return s_loadedLevel; } }
		public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static void LoadLevel(int index) { Engine.LoadLevel(index); }
		/// <summary>
		/// Quit only sets QuitRequested and prints. The Unity player closes the application on
		/// Quit, but here the loop goes on until whatever calls Step reads the flag.
		/// </summary>
		public static void Quit() { Engine.QuitRequested = true; Engine.Print("quit"); }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() { return width + " x " + height; }
	}

	public static class Screen
	{
		public static int width = 1920, height = 1080;
		public static bool fullScreen, lockCursor, showCursor = true;
		/// <summary>
		/// This is a fixed list of four 60 Hz modes. Unity instead reports the modes the display
		/// supports.
		/// </summary>
		public static Resolution[] resolutions =
		{
			new Resolution { width = 1024, height = 768, refreshRate = 60 },
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1600, height = 900, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 },
		};
		public static void SetResolution(int w, int h, bool full)
		{
			// The new size shows in width and height at once. In Unity a resolution switch takes
			// effect only when the current frame is finished.
			width = w; height = h; fullScreen = full;
			Engine.Print("resolution: " + w + " x " + h + (full ? " fullscreen" : " windowed"));
		}
	}

	public static class QualitySettings
	{
		static int s_level = 5;
		public static int GetQualityLevel() { return s_level; }
		public static void SetQualityLevel(int index) { s_level = Mathf.Clamp(index, 0, 5); Engine.Print("quality: " + s_level); }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Print(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Engine.Print("warning: " + message); }
		public static void LogError(object message) { Engine.Print("error: " + message); }
		/// <summary>
		/// Only the first line of the stack trace is printed, while Unity logs the whole trace.
		/// </summary>
		public static void LogException(Exception e) { Engine.Print("exception: " + e.GetType().Name + ": " + e.Message + " " + FirstFrame(e)); }
		static string FirstFrame(Exception e)
		{
			string s = e.StackTrace ?? string.Empty;
			int i = s.IndexOf('\n');
			return (i < 0 ? s : s.Substring(0, i)).Trim();
		}
	}

	// Kept in the file the start names, written on every change.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> s_values = new Dictionary<string, string>();
		static string s_path;

		public static string path
		{
			get { return s_path; }
			set
			{
				s_path = value;
				s_values.Clear();
				if (value != null && File.Exists(value))
					foreach (string line in File.ReadAllLines(value))
					{
						int i = line.IndexOf('=');
						if (i > 0) s_values[line.Substring(0, i)] = line.Substring(i + 1);
					}
			}
		}

		static void Save()
		{
			if (s_path == null) return;
			var lines = new List<string>();
			foreach (var pair in s_values) lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(s_path, lines);
		}
		/// <summary>
		/// The argument is ignored; Unity's PlayerPrefs.Save takes none.
		/// </summary>
		public static void Save(bool unused = true) { Save(); }
		public static bool HasKey(string key) { return s_values.ContainsKey(key); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v; int i;
			return s_values.TryGetValue(key, out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			string v; float f;
			return s_values.TryGetValue(key, out v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : defaultValue;
		}
		public static string GetString(string key) { string v; return s_values.TryGetValue(key, out v) ? v : string.Empty; }
		public static void SetInt(string key, int value) { s_values[key] = value.ToString(CultureInfo.InvariantCulture); Save(); }
		public static void SetFloat(string key, float value) { s_values[key] = value.ToString("R", CultureInfo.InvariantCulture); Save(); }
	}
}
