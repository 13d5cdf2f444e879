using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of copies of a prefab, kept inactive under a container object until they are popped.
///
/// The sizes: GameObjectPool(prefab, maxSize, initialSize). The order follows the callers that
/// name their arguments (PowerUpManager passes MaxPoolSize, InitialPoolSize) and all the others
/// but one pass the bigger number first. initialSize copies are created up front; Pop creates
/// more on demand while the pool holds fewer than maxSize. A caller that asks for more up front
/// than its maximum (LogicPlayer's step FX, 32 and 128) gets the initialSize copies and no growth.
/// With only a prefab the pool starts empty and grows without limit.
/// When every copy is in use and the pool may not grow, Pop returns null.
/// </summary>
public class GameObjectPool
{
	private GameObject prefab;
	private int maxSize;
	private Transform container;

	// Instances owned by the pool (in use or free), and the free ones.
	private List<GameObject> instances;
	private List<GameObject> freeInstances;

	public GameObjectPool(GameObject prefab) : this(prefab, int.MaxValue, 0)
	{
	}

	public GameObjectPool(GameObject prefab, int maxSize, int initialSize)
	{
		this.prefab = prefab;
		this.maxSize = maxSize;

		int capacity = Mathf.Min(Mathf.Max(initialSize, 0), 1024);
		instances = new List<GameObject>(capacity);
		freeInstances = new List<GameObject>(capacity);

		container = new GameObject(prefab.name + " Pool").transform;

		for (int i = 0; i < initialSize; ++i)
		{
			freeInstances.Add(CreateInstance());
		}
	}

	/// <summary>
	/// Takes a free copy, or creates one if the pool may still grow; null when exhausted. The copy
	/// comes back active, still under the pool's container, after Reset has run on its
	/// ResetteableComp components (the PooledObject and, e.g., a hook's cable).
	/// </summary>
	public GameObject Pop()
	{
		GameObject obj = null;
		while (obj == null && freeInstances.Count > 0)
		{
			obj = freeInstances[freeInstances.Count - 1];
			freeInstances.RemoveAt(freeInstances.Count - 1);
			if (obj == null)
			{
				// Destroyed while waiting in the pool (e.g. with its scene): forget it.
				RemoveDestroyedInstances();
			}
		}

		if (obj == null)
		{
			if (instances.Count >= maxSize)
			{
				return null;
			}
			obj = CreateInstance();
		}

		obj.SetActive(true);

		ResetteableComp[] resetteables = obj.GetComponentsInChildren<ResetteableComp>(true);
		for (int i = 0; i < resetteables.Length; ++i)
		{
			resetteables[i].Reset();
		}

		return obj;
	}

	/// <summary>
	/// Gives an object back: it is deactivated and put under the pool's container until it is
	/// popped again. Objects the pool did not create (e.g. placed in the scene and given this pool
	/// through PooledObject.Init) join it. Pushing an object that is already free does nothing.
	/// </summary>
	public void Push(GameObject obj)
	{
		if (obj == null || freeInstances.Contains(obj))
		{
			return;
		}

		obj.SetActive(false);
		if (container != null)
		{
			obj.transform.parent = container;
		}

		if (!instances.Contains(obj))
		{
			instances.Add(obj);
		}
		freeInstances.Add(obj);
	}

	// Creates an inactive copy under the container and hands it this pool. The prefab is made
	// inactive while it is copied, so the copy gets no Awake/OnEnable before it is first popped.
	// A copy that still comes out active (a prefab that reports itself inactive but copies as
	// active) is deactivated at once: it has had Awake/OnEnable, then gets OnDisable, and Start
	// waits until it is popped.
	private GameObject CreateInstance()
	{
		bool prefabWasActive = prefab.activeSelf;
		if (prefabWasActive)
		{
			prefab.SetActive(false);
		}

		GameObject obj;
		try
		{
			obj = Object.Instantiate<GameObject>(prefab);
		}
		finally
		{
			if (prefabWasActive)
			{
				prefab.SetActive(true);
			}
		}

		if (obj.activeSelf)
		{
			obj.SetActive(false);
		}

		if (container == null)
		{
			container = new GameObject(prefab.name + " Pool").transform;
		}
		obj.transform.parent = container;
		instances.Add(obj);

		PooledObject[] pooledObjs = obj.GetComponents<PooledObject>();
		for (int i = 0; i < pooledObjs.Length; ++i)
		{
			pooledObjs[i].Init(this);
		}

		return obj;
	}

	private void RemoveDestroyedInstances()
	{
		instances.RemoveAll(IsDestroyed);
		freeInstances.RemoveAll(IsDestroyed);
	}

	private static bool IsDestroyed(GameObject obj)
	{
		return obj == null;
	}
}
