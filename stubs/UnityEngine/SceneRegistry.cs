// Stand-in for the Unity engine: the scene registry (builders by name, loaded scenes, pending single and additive loads).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Keeps scene builders by name and queues load requests; a repeat of a pending name and mode
	/// returns the same operation. Each ProcessPending call loads due requests and moves
	/// asynchronous ones one step of three closer. Load runs the builder with TargetScene set to
	/// that scene. In single mode it first destroys root objects outside DontDestroyOnLoad.
	/// </summary>
	internal static class SceneRegistry
	{
		internal const string DontDestroyOnLoadScene = "DontDestroyOnLoad";

		class PendingLoad
		{
			internal string name;
			internal LoadSceneMode mode;
			internal AsyncOperation op;
			internal int framesLeft;
		}

		const int AsyncFrames = 3;

		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<string> loaded = new List<string>();
		static readonly List<PendingLoad> pending = new List<PendingLoad>();
		static string activeScene;
		static string building;

		/// <summary>The scene new objects join: the one being built, else the active one.</summary>
		internal static string TargetScene { get { return building ?? activeScene; } }

		internal static string ActiveScene { get { return activeScene; } }

		internal static string[] LoadedScenes { get { return loaded.ToArray(); } }

		internal static void Register(string name, Action build)
		{
			builders[name] = build;
		}

		internal static bool Has(string name)
		{
			return name != null && builders.ContainsKey(name);
		}

		internal static AsyncOperation Request(string name, LoadSceneMode mode, bool async)
		{
			if (!Has(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			foreach (PendingLoad p in pending)
			{
				if (p.name == name && p.mode == mode)
				{
					return p.op;
				}
			}
			PendingLoad load = new PendingLoad();
			load.name = name;
			load.mode = mode;
			load.op = new AsyncOperation();
			load.framesLeft = async ? AsyncFrames : 0;
			pending.Add(load);
			return load.op;
		}

		/// <summary>End of frame: synchronous loads happen now, asynchronous ones advance and finish after a few frames.</summary>
		internal static void ProcessPending()
		{
			foreach (PendingLoad p in pending.ToArray())
			{
				if (p.framesLeft > 0)
				{
					p.framesLeft--;
					p.op.progress = 0.9f * (AsyncFrames - p.framesLeft) / AsyncFrames;
					continue;
				}
				pending.Remove(p);
				Load(p.name, p.mode);
				p.op.progress = 1f;
				p.op.isDone = true;
			}
		}

		/// <summary>Loads a scene at once: single mode first destroys every object not marked DontDestroyOnLoad.</summary>
		internal static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in PlayerLoop.AllGameObjects())
				{
					if (!go.destroyed && !go.isPrefab && go.transform.parent == null && go.sceneName != DontDestroyOnLoadScene)
					{
						PlayerLoop.DestroyNow(go);
					}
				}
				loaded.Clear();
				activeScene = name;
			}
			else if (activeScene == null)
			{
				activeScene = name;
			}
			loaded.Remove(name);
			loaded.Add(name);
			string previous = building;
			building = name;
			PlayerLoop.BeginDeferral();
			try
			{
				builders[name]();
			}
			catch (Exception e)
			{
				EngineHost.RecordException(e);
			}
			finally
			{
				building = previous;
			}
			EngineHost.RaiseSceneLoaded(name, mode);
			PlayerLoop.EndDeferral();
		}

		internal static void ResetState()
		{
			loaded.Clear();
			pending.Clear();
			activeScene = null;
			building = null;
		}
	}
}
