// Stand-in for the Unity engine: the player loop (lifecycle messages, fixed steps, Update, coroutines, LateUpdate, deferred destruction).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class PlayerLoop
	{
		static readonly List<GameObject> gameObjects = new List<GameObject>();
		static readonly List<Component> components = new List<Component>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<GameObject> deferred = new List<GameObject>();
		static int deferDepth;
		static float fixedAccumulator;

		internal static void Register(GameObject go)
		{
			go.sceneName = SceneRegistry.TargetScene;
			gameObjects.Add(go);
			if (deferDepth > 0)
			{
				deferred.Add(go);
			}
		}

		internal static void Register(Component c)
		{
			components.Add(c);
		}

		/// <summary>While deferred (scene building, cloning), Awake/OnEnable wait until the fields are set.</summary>
		internal static void BeginDeferral()
		{
			deferDepth++;
		}

		internal static void EndDeferral()
		{
			deferDepth--;
			if (deferDepth > 0)
			{
				return;
			}
			GameObject[] list = deferred.ToArray();
			deferred.Clear();
			foreach (GameObject go in list)
			{
				if (!go.destroyed)
				{
					RefreshActivation(go);
				}
			}
		}

		/// <summary>Sends Awake/OnEnable/OnDisable to the object and its children as their active state now requires.</summary>
		internal static void RefreshActivation(GameObject go)
		{
			if (deferDepth > 0)
			{
				if (!deferred.Contains(go))
				{
					deferred.Add(go);
				}
				return;
			}
			if (go.destroyed || go.isPrefab)
			{
				return;
			}
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed || !ReferenceEquals(c.gameObject, go))
				{
					continue;
				}
				if (!c.awakeDone && go.activeInHierarchy && !go.destroyPending)
				{
					c.awakeDone = true;
					Messages.Send(c, "Awake");
				}
				if (c.destroyed)
				{
					continue;
				}
				bool shouldEnable = go.activeInHierarchy && c.IsEnabledFlag && c.awakeDone;
				if (shouldEnable && !c.enableDone)
				{
					c.enableDone = true;
					Messages.Send(c, "OnEnable");
				}
				else if (!shouldEnable && c.enableDone)
				{
					c.enableDone = false;
					Messages.Send(c, "OnDisable");
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				RefreshActivation(child.gameObject);
			}
		}

		/// <summary>Scene objects (not prefabs, not destroyed) on active GameObjects whose type matches.</summary>
		internal static IEnumerable<Object> LiveObjects(Type type)
		{
			if (typeof(GameObject).IsAssignableFrom(type))
			{
				foreach (GameObject go in gameObjects.ToArray())
				{
					if (!go.destroyed && go.activeInHierarchy && !go.isPrefab)
					{
						yield return go;
					}
				}
				yield break;
			}
			foreach (Component c in components.ToArray())
			{
				if (!c.destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy && !c.gameObject.isPrefab)
				{
					yield return c;
				}
			}
		}

		internal static IEnumerable<GameObject> AllGameObjects()
		{
			return gameObjects.ToArray();
		}

		internal static void RequestDestroy(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed || obj.destroyPending)
			{
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
				return;
			}
			obj.destroyPending = true;
			pendingDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				obj.destroyPending = true;
				List<GameObject> all = new List<GameObject>();
				CollectHierarchy(go, all);
				foreach (GameObject g in all)
				{
					g.destroyPending = true;
					foreach (Component c in g.components.ToArray())
					{
						if (c.enableDone && !c.destroyed)
						{
							c.enableDone = false;
							Messages.Send(c, "OnDisable");
						}
					}
				}
				foreach (GameObject g in all)
				{
					foreach (Component c in g.components.ToArray())
					{
						if (c.awakeDone && !c.destroyed)
						{
							Messages.Send(c, "OnDestroy");
						}
					}
				}
				go.transform.DetachFromParent();
				foreach (GameObject g in all)
				{
					foreach (Component c in g.components)
					{
						c.destroyed = true;
					}
					g.destroyed = true;
				}
				gameObjects.RemoveAll(g => g.destroyed);
				components.RemoveAll(c => c.destroyed);
			}
			else if (comp != null)
			{
				comp.destroyPending = true;
				if (comp.enableDone)
				{
					comp.enableDone = false;
					Messages.Send(comp, "OnDisable");
				}
				if (comp.awakeDone)
				{
					Messages.Send(comp, "OnDestroy");
				}
				comp.destroyed = true;
				if (comp.gameObject != null)
				{
					comp.gameObject.components.Remove(comp);
				}
				components.Remove(comp);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void CollectHierarchy(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform child in go.transform.children)
			{
				CollectHierarchy(child.gameObject, all);
			}
		}

		internal static void FlushDestroy()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list)
				{
					DestroyNow(o);
				}
			}
		}

		static bool Runs(Component c)
		{
			return !c.destroyed && c.startDone && c.enableDone;
		}

		static void Broadcast(string message)
		{
			foreach (Component c in components.ToArray())
			{
				if (Runs(c))
				{
					Messages.Send(c, message);
				}
			}
		}

		static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (Component c in components.ToArray())
				{
					if (!c.destroyed && c.enableDone && !c.startDone)
					{
						c.startDone = true;
						any = true;
						Messages.Send(c, "Start");
					}
				}
			}
		}

		/// <summary>One frame in Unity's order.</summary>
		internal static void RunFrame(float realStep)
		{
			Input.Latch();
			Time.Advance(realStep);
			RunStarts();

			fixedAccumulator += Time.deltaTime;
			float step = Time.fixedDeltaTime;
			while (step > 0 && fixedAccumulator >= step - 1e-6f)
			{
				fixedAccumulator -= step;
				Time.fixedTimeValue += step;
				Time.inFixedStep = true;
				try
				{
					Broadcast("FixedUpdate");
					LoopHooks.AfterFixedUpdate(step);
				}
				finally
				{
					Time.inFixedStep = false;
				}
				RunStarts();
			}

			RunStarts();
			Broadcast("Update");
			Coroutines.RunAll();
			LoopHooks.AfterUpdate(Time.deltaTime);
			Broadcast("LateUpdate");
			FlushDestroy();
			SceneRegistry.ProcessPending();
		}

		/// <summary>Destroys everything, prefabs and DontDestroyOnLoad objects too (OnDisable/OnDestroy as usual).</summary>
		internal static void ResetState()
		{
			deferDepth = 0;
			deferred.Clear();
			foreach (GameObject go in gameObjects.ToArray())
			{
				if (!go.destroyed && go.transform.parent == null)
				{
					DestroyNow(go);
				}
			}
			foreach (GameObject go in gameObjects)
			{
				go.destroyed = true;
			}
			foreach (Component c in components)
			{
				c.destroyed = true;
			}
			gameObjects.Clear();
			components.Clear();
			pendingDestroy.Clear();
			fixedAccumulator = 0;
		}
	}
}
