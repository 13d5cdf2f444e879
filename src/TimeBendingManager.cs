/*
 * Keeps one persistent object that sets Unity's global time scale each frame to the lowest of the
 * default scale and all active slow-down events. Events come from a pool and run on unscaled time,
 * so they last real seconds however slow the game is. They go back to the pool when they expire.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimeBendingManager : MonoBehaviour 
{
	static TimeBendingManager instance = null;

	List<SlowDownTimeEvent> slowDownEvents = new List<SlowDownTimeEvent>(16);
	BasicPool<SlowDownTimeEvent> poolEvents = new BasicPool<SlowDownTimeEvent>(16);

	float defaultTimeScale = 1f;

	public static TimeBendingManager Instance { get { return instance; } }

	public static void Create() 
	{
		if(instance == null)
		{
			instance = new GameObject("Time Bending Manager").AddComponent<TimeBendingManager>();
		}
	}

	public float DefaultTimeScale 
	{ 
		get { return defaultTimeScale; } 
		set { defaultTimeScale = value; } 
	}
	
	// Use this for initialization
	void Start () 
	{
		// A second instance destroys its own object, so only the first survives scene loads.
		if (instance != null && instance != this)
		{
		    Destroy(gameObject);
		    return;
		}
		else
		{
		    instance = this;
		}

		DontDestroyOnLoad(gameObject);

		Time.timeScale = 1f;
	}

	// Update is called once per frame
	void Update () 
	{
		float dt = Time.unscaledDeltaTime;
		float newTimeScale = defaultTimeScale;

		// Iterates backwards so RemoveAt skips nothing. E.g. default 1 with events at 0.5 and 0.3
		// gives 0.3, and an event adds nothing on the frame it expires.
		for (int i = slowDownEvents.Count - 1; i >= 0; --i)
		{
			SlowDownTimeEvent evt = slowDownEvents[i];
			bool expired = evt.Update(dt);

			if (expired)
			{
				slowDownEvents.RemoveAt(i);
				poolEvents.Push(evt);
			}
			else
			{
				newTimeScale = Mathf.Min(newTimeScale, evt.timeScale);
			}
		}

		DebugUtils.Assert(newTimeScale >= 0f, "We don't allow negative values");
		Time.timeScale = newTimeScale;
	}

	public void Reset()
	{
		defaultTimeScale = 1f;
		slowDownEvents.Clear();
	}

	public void AddSlowDownTimeEvent(float duration, float timeScale)
	{
		SlowDownTimeEvent evt = poolEvents.Pop();
		evt.Reset(duration, timeScale);
		slowDownEvents.Add(evt);
	}

	public class SlowDownTimeEvent
	{
		float timer = 0f;

		public float duration = 0.25f;
		public float timeScale = 0.5f;

		public bool Update(float dt)
		{
			timer += dt;
			return timer >= duration;
		}

		public void Reset(float duration, float timeScale)
		{
			this.duration = duration;
			this.timeScale = timeScale;
			timer = 0f;
		}
	}

}
