// A plain stand-in for the Unity engine's player loop, scenes and services, not Unity itself.
// Engine is for the host only: it builds each scene's objects through BuildScene and runs the frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> loading;
		public static Action<int> BuildScene;

		internal static T[] Live<T>() => objects.SelectMany(g => g.components).OfType<T>().ToArray();

		public static void Reset()
		{
			objects.Clear();
			SceneManager.sceneLoaded = null;
			SceneManager.pending = -1;
		}

		public static void Frame(float deltaTime = 1 / 60f)
		{
			Time.deltaTime = deltaTime;
			foreach (Animator a in Live<Animator>()) a.Step();
			if (SceneManager.pending >= 0) Load(SceneManager.pending);
			foreach (MonoBehaviour m in Live<MonoBehaviour>())
				if (m && !m.started) { m.started = true; m.Send("Start"); }
			Send("Update");
			// Physics steps here, after Update; Unity runs its physics steps before Update, at a
			// fixed interval.
			Rigidbody.Step(deltaTime);
			Send("LateUpdate");
			Time.timeSinceLevelLoad += deltaTime;
		}

		static void Send(string message)
		{
			foreach (MonoBehaviour m in Live<MonoBehaviour>())
				if (m) m.Send(message);
		}

		static void Load(int buildIndex)
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.keep) Object.Destroy(g);
			SceneManager.pending = -1;
			SceneManager.active = buildIndex;
			Time.timeSinceLevelLoad = 0;
			loading = new List<MonoBehaviour>();
			BuildScene(buildIndex);
			List<MonoBehaviour> made = loading;
			loading = null;
			foreach (MonoBehaviour m in made)
				if (m) m.Send("Awake");
			SceneManager.sceneLoaded?.Invoke(new Scene { buildIndex = buildIndex }, LoadSceneMode.Single);
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
	}

	// Set by the host, which calls the ball's pointer events itself: no button is held here.
	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool GetMouseButton(int button) => false;
		public static bool GetMouseButtonDown(int button) => false;
		public static bool GetMouseButtonUp(int button) => false;
	}

	// Set by the host.
	public static class Screen
	{
		public static int width = 1280, height = 720;
	}

	public static class Application
	{
		public static string persistentDataPath { get; set; }

		/// <summary>
		/// Only sends OnApplicationQuit to each object; unlike Unity, the program keeps running
		/// afterwards, and the tests start the engine again after it.
		/// </summary>
		public static void Quit()
		{
			foreach (GameObject g in Engine.objects.ToArray()) g.Send("OnApplicationQuit");
		}
	}

	// Kept in a file under persistentDataPath, so that they last from one run to the next.
	public static class PlayerPrefs
	{
		static string path => Path.Combine(Application.persistentDataPath, "prefs.json");
		static Dictionary<string, float> Values() =>
			File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, float>>(File.ReadAllText(path)) : new Dictionary<string, float>();

		public static float GetFloat(string key, float defaultValue) => Values().GetValueOrDefault(key, defaultValue);
		public static int GetInt(string key, int defaultValue) => (int)GetFloat(key, defaultValue);
		public static void SetInt(string key, int value) => SetFloat(key, value);
		public static void SetFloat(string key, float value)
		{
			Dictionary<string, float> values = Values();
			values[key] = value;
			File.WriteAllText(path, JsonSerializer.Serialize(values));
		}
	}

	// The console is the standard error, apart from what the game shows.
	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
		public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		/// <summary>
		/// System.Text.Json also writes public properties, which Unity's JsonUtility leaves out, as
		/// it writes only fields.
		/// </summary>
		public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

		public static T FromJson<T>(string json)
		{
			try { return JsonSerializer.Deserialize<T>(json, options); }
			catch (JsonException e) { throw new ArgumentException(e.Message); }
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex;
	}

	public enum LoadSceneMode { Single }

	// A load takes effect at the next frame.
	public static class SceneManager
	{
		internal static int active, pending = -1;
		public static UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;
		public static Scene GetActiveScene() => new Scene { buildIndex = active };
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public class UnityEvent
	{
		UnityAction calls;
		public void AddListener(UnityAction call) => calls += call;
		public void Invoke() => calls?.Invoke();
	}

	public class UnityEvent<T0>
	{
		UnityAction<T0> calls;
		public void AddListener(UnityAction<T0> call) => calls += call;
		public void Invoke(T0 arg0) => calls?.Invoke(arg0);
	}
}
