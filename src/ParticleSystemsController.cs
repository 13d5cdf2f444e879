/*
 * Steps the child particle systems by a shared static time scale, instead of letting them play
 * normally, whenever that scale is not 1.
 */
using UnityEngine;

public class ParticleSystemsController : MonoBehaviour 
{
	protected ParticleSystem[] systems;
	protected float lastTimeScale = 1f;

	protected static float timeScale = 1f;
	public static float TimeScale
	{
		set
		{ 
			timeScale = value;
		}

		get
		{ 
			return timeScale; 
		}
	}

	void Start()
	{
		Init();
	}

	void Update()
	{
		DoUpdate();
	}

	protected virtual void Init()
	{
		systems = GetComponentsInChildren<ParticleSystem>();
	}

	protected virtual void DoUpdate()
	{
		// Also runs for one frame after the scale returns to 1; Simulate leaves a system paused,
		// so Play then resumes normal playback.
		if (timeScale != 1f || timeScale != lastTimeScale)
		{
			float scaledDeltaTime = timeScale * Time.deltaTime;

			if (timeScale != 1f)
			{
				foreach (ParticleSystem system in systems)
				{
					system.Simulate(scaledDeltaTime, false, false);
				}
			}
			else
			{
				foreach (ParticleSystem system in systems)
				{
					system.Simulate(scaledDeltaTime, false, false);
					system.Play();
				}
			}
		}

		lastTimeScale = timeScale;
	}
}
