/*
 * Runs its own 2D motion on the particles of the attached ParticleSystem each frame. Callers queue
 * particles through AddParticlesInCircle into a pending list. Update then reads the live
 * particles, steps each one with a scaled time step, drops the oldest ones when the pending batch
 * would exceed capacity, appends the batch and writes everything back. Collision uses a raycast
 * against the Default and Background layers, started one step behind the particle, followed by a
 * bounce, horizontal friction and gravity. The instance is registered with ObjectTracker between
 * Awake and OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[RequireComponent(typeof(ParticleSystem))]
public class BallsFXParticlesSystem : MonoBehaviour
{
    public const int MaxParticlesWiiU = 75;
    public const float ParticlesStartLifetimeWiiU = 10.0f;

    public const int MaxParticlesPSVita = 75;
    public const float ParticlesStartLifetimePSVita = 5.0f;


    /// <summary>
    /// Horizontal velocity is multiplied by 1 - frictionX * dt each step, so 0.1 at dt 0.016 keeps
    /// 99.84% per frame.
    /// </summary>
    public float frictionX = 0.1f;
    public float bounceVelFactor = 0.5f;
    /// <summary>
    /// Subtracted from the y velocity as gravity * dt on every step, colliding or not.
    /// </summary>
    public float gravity = 100.0f;
    /// <summary>
    /// Floor on the combined time scale, so particles keep moving even when the game scale is
    /// lower.
    /// </summary>
    public float minTimeScale = 0.05f;
    /// <summary>
    /// Fraction of a particle's start size used as its radius: it lengthens the ray and pushes the
    /// particle off a hit surface.
    /// </summary>
    public float extraDistSizeFactor = 0.25f;
    /// <summary>
    /// Speed after a bounce below which the particle is stopped; compared squared to avoid a square
    /// root.
    /// </summary>
    public float maxSpeedToGoToSleep = 0.05f;
    /// <summary>
    /// Lifetime removed per scaled second while a particle bounces on a MovingPlatform; 100 at dt
    /// 0.016 removes 1.6 s in one frame.
    /// </summary>
    public float timeFactorWhenOverPlatform = 100.0f;

    private ParticleSystem system = null;

    /// <summary>
    /// Particles queued by AddParticlesInCircle since the last Update; merged and cleared there.
    /// </summary>
    private List<ParticleSystem.Particle> pendingParticles = new List<ParticleSystem.Particle>(32);
    /// <summary>
    /// Selects every layer until Start narrows it to Default and Background.
    /// </summary>
    private int raycastMask = -1;
    /// <summary>
    /// Scratch buffer shared by GetParticles and SetParticles; its length is the capacity read in
    /// Start.
    /// </summary>
    private ParticleSystem.Particle[] particles = null;
    /// <summary>
    /// Raycast result buffer; only the first hit is read.
    /// </summary>
    private RaycastHit2D[] hits = new RaycastHit2D[4];

    //-----------------------------------------------------------
    private void Awake()
    {
        ObjectTracker.RegisterObject<BallsFXParticlesSystem>(this);
    }

    //-----------------------------------------------------------
    private void OnDestroy()
    {
        ObjectTracker.UnregisterObject<BallsFXParticlesSystem>(this);
    }

    //-----------------------------------------------------------
    private void Start()
    {
        raycastMask = LayerMask.GetMask("Default", "Background");
        // Start must run before Update or AddParticlesInCircle, since both read system.
        system = GetComponent<ParticleSystem>();
        particles = new ParticleSystem.Particle[system.maxParticles];
    }

    //-----------------------------------------------------------
    private void Update()
    {
        float dt = Time.deltaTime;

        // Scale Time depending on the dynamic level
        GameManager gameManager = ObjectTracker.GetObject<GameManager>();
        // The step is scaled by the smaller of the global particle scale and the game's ball
        // scale, clamped up to minTimeScale; 1.0 and 0.02 give 0.02, raised to 0.05.
        float newTimeScale = ParticleSystemsController.TimeScale;
        if (gameManager != null)
        {
            newTimeScale = Mathf.Min(gameManager.BallTimeScale, newTimeScale);
        }

        newTimeScale = Mathf.Max(minTimeScale, newTimeScale);
        dt *= newTimeScale;


        int numEmitted = system.GetParticles(particles);

        // Update the particles
        for(int i = 0; i < numEmitted; ++i)
        {
            UpdateParticle(dt, ref particles[i]);
        }

        // Add new particles at the end of the list
        int numNewParticles = Mathf.Min(pendingParticles.Count, system.maxParticles);

        // If there are more particles total than max particles,
        // remove the first ones of the list to replace them
        int numToDel = Mathf.Max(0, numEmitted + pendingParticles.Count - system.maxParticles);
        // With capacity 100, 90 live and 20 pending, numToDel is 10: particles 10..89 shift down
        // to 0..79, dropping the 10 oldest, and the batch fills 80..99.
        for (int i = 0; i < numEmitted - numToDel; ++i)
        {
            particles[i] = particles[i + numToDel];
        }
        numEmitted -= numToDel;

        // The length check keeps the copy inside the buffer.
        for (int i = 0; i < numNewParticles && numEmitted + i < particles.Length; ++i)
        {
            particles[numEmitted + i] = pendingParticles[i];
        }
        numEmitted += numNewParticles;
        // Any pending entries that were not copied are discarded here.
        pendingParticles.Clear();

        // Writing back replaces the system's whole particle set with the updated, trimmed list.
        system.SetParticles(particles, numEmitted);
    }

    //-----------------------------------------------------------
    private void UpdateParticle(float dt, ref ParticleSystem.Particle particle)
    {
        // Only velocity is changed here, and movement along it is left to the ParticleSystem;
        // position is overwritten only on a collision.
        Vector3 vel = particle.velocity;
        Vector3 pos = particle.position;

        // The raycast depth band spans 25 units on either side of the particle's z.
        float minZ = pos.z - 25.0f;
        float maxZ = pos.z + 25.0f;

        Vector2 pos2d = new Vector2(pos.x, pos.y);
        Vector2 v2d = new Vector2(vel.x, vel.y);
        float vel2dMag = v2d.magnitude;

        // Do collisions
        float dist = vel2dMag * dt;

        // Normalize vel
        v2d *= (1.0f / vel2dMag);

        // Go backwards to have collision test
        pos2d -= dist * v2d;

        // Example: speed 10, dt 0.02, start size 2 and factor 0.25 give a ray starting 0.2 back
        // and running 0.2 + 0.5 = 0.7, so it catches surfaces crossed during the last step and
        // those within the radius ahead.
        float extraDistFromCircleCollider = particle.startSize * extraDistSizeFactor;
        dist += extraDistFromCircleCollider;

        // Fills hits without allocating and returns at most 4, the buffer length.
        int numColls = Physics2D.RaycastNonAlloc(pos2d, v2d, hits, dist, raycastMask, minZ, maxZ);

        if (numColls > 0)
        {
            Vector2 coll = hits[0].normal;

            // Depenetrarted pos
            Vector2 depenetratedPos = hits[0].point + extraDistFromCircleCollider * coll;
            // The particle is placed one radius out from the hit point along the normal, keeping
            // its own z.
            pos = new Vector3(depenetratedPos.x, depenetratedPos.y, pos.z);
            particle.position = pos;

            // New vel
            v2d = Vector2.Reflect(v2d, coll);

            // The reflected direction keeps the old speed times bounceVelFactor, so 0.5 halves it
            // per bounce; z velocity becomes 0.
            Vector2 newVel = vel2dMag * bounceVelFactor * v2d;
            vel = new Vector3(newVel.x, newVel.y, 0.0f);

            bool isOverPlatform = hits[0].collider.GetComponent<MovingPlatform>() != null;
            if (isOverPlatform)
            {
                particle.lifetime -= timeFactorWhenOverPlatform * dt;
            }

            // Gravity below still applies after velocity is zeroed; on a MovingPlatform the
            // remaining lifetime is also set to 0.
            if (vel.sqrMagnitude < maxSpeedToGoToSleep * maxSpeedToGoToSleep)
            {
                vel = new Vector3(0.0f, 0.0f, 0.0f);

                // Stop simulation
                particle.randomSeed = 0;

                if (isOverPlatform)
                {
                    particle.lifetime = 0.0f;
                }
            }
        }

        // Gravity
        float xFriction = 1.0f - frictionX * dt;
        // Friction and gravity run for every particle, whether or not it collided.
        vel.x *= xFriction;
        vel.y -= gravity * dt;

        // Save vel
        particle.velocity = vel;
    }

    //-----------------------------------------------------------
    public void AddParticlesInCircle(int numParts, Vector3 pos, float radius, Color col, float initialSpeed)
    {
        // A count of zero or less returns before the angle step divides by it.
        if (numParts <= 0)
        {
            return;
        }

        // The circle is cut into numParts equal arcs and each particle takes a random angle inside
        // its own arc; 4 parts give 90-degree arcs, so the spread stays even but jittered.
        float increment = 2.0f * Mathf.PI / numParts;
        float startAngle = 0.0f;

        // Queueing stops once pending reaches capacity, so the remaining parts of this call are
        // not added.
        for (int i = 0; i < numParts && pendingParticles.Count < system.maxParticles; ++i)
        {
            float angle = Random.Range(startAngle, startAngle + increment);

            Vector3 dir = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0.0f);
            // Each particle starts on the circle and moves outward from its centre at
            // initialSpeed.
            Vector3 partPos = pos + radius * dir;

            var particle = new ParticleSystem.Particle();
            particle.position = partPos;
            // Remaining lifetime equals the full start lifetime, so every particle begins fresh.
            particle.lifetime = system.startLifetime;
            particle.startLifetime = system.startLifetime;
            particle.velocity = initialSpeed * dir;
            particle.startSize = system.startSize;
            particle.startColor = col;
            
            pendingParticles.Add(particle);

            startAngle += increment;
        }
    }
}
