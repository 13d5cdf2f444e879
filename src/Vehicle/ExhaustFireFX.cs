using UnityEngine;

namespace Vehicle
{
/// <summary>
/// Exhaust flame: plays the particle systems under it, tinted, until stopped or for a given time.
/// </summary>
public class ExhaustFireFX : MonoBehaviour
{
	ParticleSystem[] particleSystems;
	bool timed;
	float timeLeft;

	public Color TintColor
	{
		set
		{
			foreach (ParticleSystem system in ParticleSystems)
			{
				system.startColor = value;
			}
		}
	}

	ParticleSystem[] ParticleSystems
	{
		get
		{
			if (particleSystems == null)
			{
				particleSystems = GetComponentsInChildren<ParticleSystem>(true);
			}
			return particleSystems;
		}
	}

	// Plays until Stop.
	public void Play(Color tint)
	{
		TintColor = tint;
		timed = false;
		PlayAll();
	}

	// Plays for the given seconds with the current tint.
	public void Play(float duration)
	{
		timed = true;
		timeLeft = duration;
		PlayAll();
	}

	public void Stop()
	{
		timed = false;
		foreach (ParticleSystem system in ParticleSystems)
		{
			system.Stop();
		}
	}

	void PlayAll()
	{
		foreach (ParticleSystem system in ParticleSystems)
		{
			system.Play();
		}
	}

	void Update()
	{
		if (!timed)
		{
			return;
		}
		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0.0f)
		{
			Stop();
		}
	}
}
} // namespace Vehicle
