// Stand-in for the Unity engine: ParticleSystem in its Unity 5.3 form (configured start values, a play clock, and particles that are stored, aged and moved; nothing is emitted or drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// The particles are the ones given to SetParticles (the stand-in emits none). While the system plays or is
	/// stopped, each frame after Update (LoopHooks.StepMedia, scaled time) every particle loses lifetime, moves by its
	/// velocity and turns by its angular velocity, and particles whose lifetime runs out are removed (the others keep
	/// their order); a paused system leaves them alone. A playing system's time runs to its duration and wraps when it
	/// loops; a non-looping one stops once its duration is over and no particle is left. An active system with
	/// playOnAwake starts playing when it is enabled.
	/// </summary>
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }

			/// <summary>Seconds of life left.</summary>
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
			public Color32 startColor { get; set; }
			public float startSize { get; set; }

			/// <summary>Degrees.</summary>
			public float rotation { get; set; }

			/// <summary>Degrees per second.</summary>
			public float angularVelocity { get; set; }
			public uint randomSeed { get; set; }
		}

		enum PlayState
		{
			Stopped,
			Playing,
			Paused
		}

		[NonSerialized]
		static readonly List<ParticleSystem> live = new List<ParticleSystem>();

		[NonSerialized]
		PlayState playState;
		[NonSerialized]
		float playTime;
		[NonSerialized]
		Particle[] particles;
		[NonSerialized]
		int count;

		public float startLifetime { get; set; } = 5.0f;
		public float startSize { get; } = 1.0f;
		public Color startColor { get; set; } = Color.white;
		public int maxParticles { get; } = 1000;

		/// <summary>Seconds of one cycle (read-only in Unity; the stand-in lets a scene builder set it).</summary>
		public float duration { get; set; } = 5.0f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;

		public bool isPlaying { get { return playState == PlayState.Playing; } }
		public int particleCount { get { return count; } }

		/// <summary>Starts from the beginning when stopped, resumes when paused.</summary>
		public void Play()
		{
			if (playState == PlayState.Stopped)
			{
				playTime = 0.0f;
			}
			playState = PlayState.Playing;
		}

		public void Pause()
		{
			playState = PlayState.Paused;
		}

		/// <summary>Stops the clock; the particles left live out their lifetime.</summary>
		public void Stop()
		{
			playState = PlayState.Stopped;
		}

		public void Clear()
		{
			count = 0;
		}

		/// <summary>Advances this system (and its active child systems, if asked) by t seconds and pauses it, as Unity does; restart first clears it and rewinds its clock.</summary>
		public void Simulate(float t, bool withChildren, bool restart)
		{
			if (withChildren)
			{
				foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
				{
					if (child != this)
					{
						child.Simulate(t, false, restart);
					}
				}
			}
			if (restart)
			{
				Clear();
				playTime = 0.0f;
			}
			playState = PlayState.Playing;
			Advance(t);
			playState = PlayState.Paused;
		}

		/// <summary>Copies the live particles into the array (as many as fit) and returns how many were copied.</summary>
		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(count, particles.Length);
			if (n > 0)
			{
				Array.Copy(this.particles, particles, n);
			}
			return n;
		}

		/// <summary>Replaces the live particles with the first size ones of the array (at most maxParticles).</summary>
		public void SetParticles(Particle[] particles, int size)
		{
			int n = Math.Max(0, Math.Min(Math.Min(size, particles.Length), maxParticles));
			if (this.particles == null || this.particles.Length < n)
			{
				this.particles = new Particle[n];
			}
			Array.Copy(particles, this.particles, n);
			count = n;
		}

		void Advance(float dt)
		{
			if (playState == PlayState.Paused)
			{
				return;
			}
			int kept = 0;
			for (int i = 0; i < count; ++i)
			{
				Particle p = particles[i];
				p.lifetime -= dt;
				if (p.lifetime <= 0.0f)
				{
					continue;
				}
				p.position += dt * p.velocity;
				p.rotation += dt * p.angularVelocity;
				particles[kept++] = p;
			}
			count = kept;
			if (playState == PlayState.Playing)
			{
				playTime += dt;
				if (playTime >= duration)
				{
					if (loop && duration > 0.0f)
					{
						playTime %= duration;
					}
					else
					{
						playTime = duration;
						if (count == 0)
						{
							playState = PlayState.Stopped;
						}
					}
				}
			}
		}

		void OnEnable()
		{
			live.Add(this);
			if (playOnAwake)
			{
				Play();
			}
		}

		/// <summary>Deactivation stops the system and clears its particles.</summary>
		void OnDisable()
		{
			live.Remove(this);
			playState = PlayState.Stopped;
			Clear();
		}

		/// <summary>Called once a frame by LoopHooks.StepMedia with the scaled frame time.</summary>
		internal static void StepAll(float dt)
		{
			for (int i = live.Count - 1; i >= 0; --i)
			{
				live[i].Advance(dt);
			}
		}
	}
}
