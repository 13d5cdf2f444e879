/*
 * Animates falling leaves by simulating particles in script and writing them into a Unity
 * ParticleSystem that is paused at Start. Two arrays share indices: particles holds the simulation
 * state, and parts holds the engine particles sent each frame with SetParticles. Each leaf drifts
 * along its velocity under a shared force blended between random targets. It swings like a
 * pendulum and now and then turns a full loop. Particles stay in age order, oldest first, so
 * Update drops dead ones as a block from the front.
 */
using UnityEngine;

public class FallingLeavesPartSystem : MonoBehaviour 
{
	public float emissionRate = 20f;
	public Vector3 emissionMinBounds = new Vector3(-250f, 0f, 0f); 
	public Vector3 emissionMaxBounds = new Vector3(250f, 0f, 0f); 

	public Vector3 minIniVel = new Vector3(-2.5f, -7.5f, 0f);
	public Vector3 maxIniVel = new Vector3(-5f, -7.5f, 0f);

	public float minBalanceRadius = 0.5f;
	public float maxBalanceRadius = 1f;

	public float minBalanceDuration = 1f;
	public float maxBalanceDuration = 1.5f;

	public float minBalanceAngle = 15f;
	public float maxBalanceAngle = 30f;

	public Vector3 minForce = new Vector3(0f, 0f, 0f);
	public Vector3 maxForce = new Vector3(-1f, 0f, 0f);
	public float timeToReevaluateForce = 1f;

	public float loopDuration = 5f;
	public float timeToReevaluateLoop = 2.5f;
	public float minTimeToEvaluateLoop = 10f;
	public float loopChances = 0.01f;
	public float velXAfterLoop = -2f;

	/// <summary>
	/// Fractional particles owed by the emission rate, carried over between frames.
	/// </summary>
	private float emissionPart = 0f;

	private ParticleSystem system;
	/// <summary>
	/// Indices below numParticles are live in both arrays; while startLifetime stays the same,
	/// lifeLeft never decreases along the index.
	/// </summary>
	private Particle[] particles;
	private ParticleSystem.Particle[] parts;
	private int numParticles = 0;
	private float forceTimer = 0f;

	private Vector3 lastForce = new Vector3(0f, 0f, 0f);
	private Vector3 nextForce = new Vector3(0f, 0f, 0f);
	private Vector3 currForce = new Vector3(0f, 0f, 0f);

	public struct Particle 
	{
		public Vector3 pos;
		public Vector3 vel;
		public Color col;
		public float lifeLeft;
		public float angle;
		public ParticleState state;
		public float balanceT;
		public float balanceRadius;
		public float balanceDuration;
		public float balanceAngle;
		public float loopEvalTimer;

		public static int Compare(Particle a, Particle b)
		{
			if (a.lifeLeft < b.lifeLeft)
			{ 
				return -1;
			}
			else if (a.lifeLeft > b.lifeLeft)
			{
				return 1;
			}

			return 0;
		}
	}

	public enum ParticleState
	{
		Balancing,
		Looping,
		Count
	}

	void Start() 
	{
		system = GetComponent<ParticleSystem>();

		parts = new ParticleSystem.Particle[system.maxParticles];

		system.GetParticles(parts);
		numParticles = 0;
		system.Pause();

		particles = new Particle[system.maxParticles];
		PopulateInitialParticles();
		// With nextForce still zero, this first call sets the current force to zero and picks a
		// target, so the force ramps in over the first interval.
		CalculateNewForce();
	}

	void Update() 
	{
		// Move them around
		float dt = Time.deltaTime;

		UpdateForce(dt);

		int	lastDeadIndex = 0;

		// Walks newest to oldest; the first dead particle means all older ones are dead too, so
		// lastDeadIndex becomes the dead count.
		for (int i = numParticles - 1; i >= 0; --i)
		{
			bool hasLife = UpdateParticle(dt, i);
			if (!hasLife)
			{
				lastDeadIndex = i + 1;
				break;
			}
		}

		// Move surviving particles to the front
		for (int i = lastDeadIndex; i < numParticles; ++i) 
		{
			// E.g. with 3 dead out of 10, survivors at 3 to 9 move to 0 to 6.
			particles[i - lastDeadIndex] = particles[i];
			parts[i - lastDeadIndex] = parts[i];
		}

		numParticles -= lastDeadIndex;

		// Emit particles
		emissionPart += dt * emissionRate;
		// E.g. rate 20 and dt 0.016 add 0.32 a frame; after four frames, 1.28 emits one particle
		// and keeps 0.28.
		int numParticlesToEmit = (int)emissionPart;
		emissionPart -= numParticlesToEmit;

		for (int i = 0; i < numParticlesToEmit; ++i)
		{
			CreateNewParticle();
		}
		system.SetParticles(parts, numParticles);
	}

	private void PopulateInitialParticles()
	{
		// Prewarms with as many leaves as a full lifetime of emission would produce, capped at
		// maxParticles.
		int numPopulatedParticles = Mathf.Min(system.maxParticles, (int)(emissionRate * system.startLifetime));
		float timeBetweenParticles = 1f / emissionRate;
		float timeOffset = 0f;

		numParticles = 0;

		for (int i = 0; i < numPopulatedParticles; ++i)
		{
			timeOffset += timeBetweenParticles;
			CreateNewParticle();

			// Particle i is treated as (lifetime - (i+1)/rate) seconds old: its position advances
			// by that age and lifeLeft holds the rest, so index 0 is oldest.
			float distOffset = system.startLifetime - timeOffset;
			Particle p = particles[i];
			p.pos += distOffset * p.vel;
			p.lifeLeft = timeOffset;

			// Leaves already past the initial wait get a short random one, so their loops can
			// start soon.
			if (distOffset > minTimeToEvaluateLoop)
			{
				p.loopEvalTimer = Random.Range(0f, timeToReevaluateLoop);
			}

			particles[i] = p;
			UpdateParticleSystemPart(i);
		}
	}

	private void CreateNewParticle()
	{
		if (numParticles >= system.maxParticles)
		{
			return;
		}

		Particle p = new Particle();
		p.pos = new Vector3(Random.Range(emissionMinBounds.x, emissionMaxBounds.x), 
							Random.Range(emissionMinBounds.y, emissionMaxBounds.y),
							Random.Range(emissionMinBounds.z, emissionMaxBounds.z));

		p.vel = new Vector3(Random.Range(minIniVel.x, maxIniVel.x), 
							Random.Range(minIniVel.y, maxIniVel.y),
							Random.Range(minIniVel.z, maxIniVel.z));

		p.lifeLeft = system.startLifetime;
		p.col = system.startColor;
		p.angle = 0f;

		p.balanceT = Random.value;
		p.balanceRadius = Random.Range(minBalanceRadius, maxBalanceRadius);
		p.balanceDuration = Random.Range(minBalanceDuration, maxBalanceDuration);
		p.balanceAngle = Random.Range(minBalanceAngle, maxBalanceAngle);
		p.state = ParticleState.Balancing;

		p.loopEvalTimer = minTimeToEvaluateLoop;

		particles[numParticles] = p;
		numParticles++;

		UpdateParticleSystemPart(numParticles - 1);

		parts[numParticles - 1].startColor = system.startColor;
		parts[numParticles - 1].startSize = system.startSize;
		parts[numParticles - 1].startLifetime = system.startLifetime;
	}

	private Particle CopyFromPartSystem(ParticleSystem.Particle part)
	{
		Particle p = new Particle();

		p.pos = part.position;
		p.vel = part.velocity;
		p.angle = part.rotation;
		p.col = part.startColor;
		p.lifeLeft = part.lifetime;
		p.state = ParticleState.Balancing;
		p.balanceRadius = Random.Range(minBalanceRadius, maxBalanceRadius);
		p.balanceDuration = Random.Range(minBalanceDuration, maxBalanceDuration);
		p.balanceAngle = Random.Range(minBalanceAngle, maxBalanceAngle);
		p.balanceT = Random.value < 0.5f ? 0.25f : 0.75f;
		p.loopEvalTimer = Random.Range(0f, timeToReevaluateLoop);

		return p;
	}

	private bool UpdateParticle(float dt, int index)
	{
		Particle p = particles[index];
		p.vel += currForce * dt;
		p.pos += p.vel * dt;

		if (p.state == ParticleState.Balancing)
		{
			// balanceT is the swing phase from 0 to 1; advancing it in seconds and subtracting 1
			// once wraps it, assuming dt is below balanceDuration.
			float acc = p.balanceT * p.balanceDuration;
			acc += dt;
			p.balanceT = acc/p.balanceDuration;
			if (p.balanceT > 1f)
			{
				--p.balanceT;
			}
				
			// Triangle wave from 0 to 1 and back, e.g. phases 0.25 and 0.75 both give 0.5, fed
			// through Sine2 as the blend factor.
			float t = p.balanceT > 0.5f ? 2f - 2f * p.balanceT : 2f * p.balanceT;
			float factor = BasicInterpolation.Sine2(t);
			p.angle = Mathf.Lerp(-p.balanceAngle, p.balanceAngle, factor);

			p.loopEvalTimer -= dt;

			// Loops are considered only on the positive side of the swing, each check with
			// loopChances odds, and the wait resets either way.
			if (p.loopEvalTimer <= 0f && p.angle >= 0f)
			{
				bool mustLoop = Random.value < loopChances;
				p.loopEvalTimer = timeToReevaluateLoop;

				if (mustLoop)
				{
					p.state = ParticleState.Looping;
					// balanceT becomes loop progress starting at the current angle, e.g. 30
					// degrees gives about 0.083.
					p.balanceT = Mathf.Clamp01(p.angle/360f);
				}
			}
		}
		else
		{
			float acc = p.balanceT * loopDuration;
			acc += dt;
			p.balanceT = Mathf.Clamp01(acc/loopDuration);
			p.angle = p.balanceT * 360f;
			// After the loop, the leaf swings again from phase 0.25 with a fixed sideways speed
			// and the full wait before another loop.
			if (acc >= loopDuration)
			{
				p.state = ParticleState.Balancing;
				p.balanceT = 0.25f;
				Vector3 vel = p.vel;
				vel.x = velXAfterLoop;
				p.vel = vel;
				p.loopEvalTimer = minTimeToEvaluateLoop;
			}
		}
		
		p.lifeLeft -= dt;

		particles[index] = p;

		if (p.lifeLeft > 0f)
		{
			UpdateParticleSystemPart(index);
		}

		return p.lifeLeft > 0f;
	}

	private void UpdateParticleSystemPart(int index)
	{
		Particle p = particles[index];
		ParticleSystem.Particle part = parts[index];

		part.position = CalculateParticlePos(p);
		part.velocity = p.vel;
		part.lifetime = p.lifeLeft;
		part.startColor = p.col;
		part.rotation = p.angle;

		parts[index] = part;
	}

	private Vector3 CalculateParticlePos(Particle p)
	{
		float radAngle = Mathf.Deg2Rad * p.angle;
		float sinAngle = Mathf.Sin(radAngle);
		float cosAngle = Mathf.Cos(radAngle);

		// At angle 0 the drawn point hangs balanceRadius below pos and moves round it as the angle
		// grows; a loop traces the whole circle.
		Vector3 circle = new Vector3(p.balanceRadius * sinAngle,
									 p.balanceRadius * cosAngle,
									 0f);

		return p.pos - circle;
	}

	private void CalculateNewForce()
	{
		lastForce = nextForce;
		nextForce = new Vector3(Random.Range(minForce.x, maxForce.x),
								Random.Range(minForce.y, maxForce.y),
								Random.Range(minForce.z, maxForce.z));
		// Restarting from the previous target, where the blend had arrived, keeps the force from
		// jumping.
		currForce = lastForce;
		forceTimer = 0f;
	}

	private void UpdateForce(float dt)
	{
		forceTimer += dt;

		if (forceTimer >= timeToReevaluateForce)
		{
			CalculateNewForce();
		}
		else
		{
			// Linear blend, e.g. halfway through a one-second interval the force is midway between
			// the targets.
			float t = forceTimer/timeToReevaluateForce;
			currForce = Vector3.Lerp(lastForce, nextForce, t);
		}
	}
}
