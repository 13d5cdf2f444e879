using UnityEngine;

/// <summary>
/// A pooled one-shot particle effect (steps, landings, hook hits, ball bounces). PlayFX starts its
/// particle systems tinted by the surface that caused it; once the longest of them has had time to
/// finish (its duration plus its particles' lifetime) the effect goes back to its pool.
/// </summary>
public class PooledParticleFX : PooledObject
{
	private ParticleSystem[] particleSystems;
	private Color[] defaultColors;
	private float lifeTime;
	private float timer;
	private bool playing;

	public void PlayFX(Surface surface)
	{
		PlayFX(surface, 0.0f);
	}

	/// <summary>
	/// Plays the effect turned rotationDeg degrees around z; surface may be null (no tint).
	/// </summary>
	public void PlayFX(Surface surface, float rotationDeg)
	{
		FindParticleSystems();

		transform.localEulerAngles = new Vector3(0.0f, 0.0f, rotationDeg);

		lifeTime = 0.0f;
		for (int i = 0; i < particleSystems.Length; ++i)
		{
			ParticleSystem ps = particleSystems[i];
			Color color = defaultColors[i];
			if (surface != null)
			{
				Color tint = surface.particlesColor;
				color = new Color(color.r * tint.r, color.g * tint.g, color.b * tint.b, color.a * tint.a);
			}
			ps.startColor = color;
			ps.Play();

			lifeTime = Mathf.Max(lifeTime, ps.duration + ps.startLifetime);
		}

		timer = 0.0f;
		playing = true;
	}

	public override void Reset()
	{
		base.Reset();
		timer = 0.0f;
		playing = false;
	}

	private void Update()
	{
		if (!playing)
		{
			return;
		}

		timer += Time.deltaTime;
		if (timer >= lifeTime)
		{
			playing = false;
			for (int i = 0; i < particleSystems.Length; ++i)
			{
				particleSystems[i].Stop();
			}
			Release();
		}
	}

	// The systems and their configured colours are read once, before any tint is applied.
	private void FindParticleSystems()
	{
		if (particleSystems != null)
		{
			return;
		}

		particleSystems = GetComponentsInChildren<ParticleSystem>(true);
		defaultColors = new Color[particleSystems.Length];
		for (int i = 0; i < particleSystems.Length; ++i)
		{
			defaultColors[i] = particleSystems[i].startColor;
		}
	}
}
