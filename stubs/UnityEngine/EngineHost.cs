// Stand-in for the Unity engine: EngineHost, the public driver the host program and the tests use (scenes, frames, logs, reset).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>The real time one Frame() advances by.</summary>
		public const float DefaultStep = 1f / 60f;

		static readonly List<Exception> exceptions = new List<Exception>();

		/// <summary>Receives every Debug.Log/LogWarning/LogError line (warnings prefixed "WARNING: ", errors "ERROR: ").</summary>
		public static Action<string> Log;

		/// <summary>Raised after a scene's builder has run (before its objects get Awake).</summary>
		public static event Action<string, LoadSceneMode> SceneLoaded;

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		public static int FrameCount { get { return Time.frameCount; } }

		/// <summary>The active scene (the last single load, or the first scene loaded).</summary>
		public static string CurrentSceneName { get { return SceneRegistry.ActiveScene; } }

		public static string[] LoadedSceneNames { get { return SceneRegistry.LoadedScenes; } }

		/// <summary>Exceptions thrown by game code inside messages, coroutines or builders since the last Reset (each also logged).</summary>
		public static IReadOnlyList<Exception> Exceptions { get { return exceptions; } }

		/// <summary>The root GameObjects of the loaded scenes (DontDestroyOnLoad ones included, prefabs not), active or not.</summary>
		public static GameObject[] RootObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in PlayerLoop.AllGameObjects())
			{
				if (!go.destroyed && !go.isPrefab && go.transform.parent == null)
				{
					roots.Add(go);
				}
			}
			return roots.ToArray();
		}

		/// <summary>The builder creates the scene's GameObjects in code; it runs on every load of that name.</summary>
		public static void RegisterScene(string name, Action build)
		{
			SceneRegistry.Register(name, build);
		}

		/// <summary>Loads a scene at once, in single mode, outside any frame; false (and an error logged) when unknown.</summary>
		public static bool LoadFirstScene(string name)
		{
			if (!SceneRegistry.Has(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return false;
			}
			SceneRegistry.Load(name, LoadSceneMode.Single);
			return true;
		}

		public static void Frame()
		{
			PlayerLoop.RunFrame(DefaultStep);
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Frame();
			}
		}

		/// <summary>
		/// Makes a builder-made object a prefab: out of the scene (no messages, not found by FindObjectOfType, kept across
		/// scene loads), and inactive. Instantiate gives a clone whose active flag is the one the root had before this call;
		/// SetActive on the prefab afterwards changes that flag (as on a Unity prefab asset).
		/// </summary>
		public static GameObject MakePrefab(GameObject go)
		{
			bool wasActive = go.activeSelf;
			go.SetActive(false);
			MarkPrefab(go);
			go.prefabActive = wasActive;
			go.sceneName = null;
			return go;
		}

		static void MarkPrefab(GameObject go)
		{
			go.prefabActive = go.activeSelf;
			go.isPrefab = true;
			foreach (Transform child in go.transform.children)
			{
				MarkPrefab(child.gameObject);
			}
		}

		/// <summary>Destroys every object (DontDestroyOnLoad ones and prefabs too), resets clocks, timeScale, input, pending loads; keeps the builders.</summary>
		public static void Reset()
		{
			PlayerLoop.ResetState();
			Coroutines.ResetState();
			SceneRegistry.ResetState();
			Time.ResetClock();
			Input.ResetState();
			Screen.ResetState();
			Random.InitState(0);
			QuitRequested = false;
			exceptions.Clear();
		}

		internal static void Write(string line)
		{
			Action<string> log = Log;
			if (log != null)
			{
				log(line);
			}
		}

		internal static void RecordException(Exception e)
		{
			exceptions.Add(e);
			Debug.LogException(e);
		}

		internal static void RaiseSceneLoaded(string name, LoadSceneMode mode)
		{
			Action<string, LoadSceneMode> handler = SceneLoaded;
			if (handler != null)
			{
				handler(name, mode);
			}
		}
	}
}
