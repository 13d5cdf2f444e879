using UnityEngine;
using System.Collections.Generic;

//---------------------------------------------------
// This class contains a list of Particle Systems that can be accessed by
// their names to add new particles on each of them. Useful for when
// multiple objects need to add particles at the same time (avoiding the
// creation of a lot of Particle Systems for that) and to have a centralized
// access to all the particles in the level (to help in the creation of simple
// particle effects like implosions.
// Each child of this object must be a Particle System, OR a child of a Particle System.
//---------------------------------------------------
public class AccumParticleSystemsManager : MonoBehaviour
{
    /// <summary>
    /// Indices into particleSystems, particles and particlesToAdd all refer to the same system, so
    /// the three arrays must stay the same length and order.
    /// </summary>
    private ParticleSystem[] particleSystems;
    private bool initialized;

    /// <summary>
    /// Scratch buffer per system, sized to its maxParticles, so GetParticles and SetParticles never
    /// allocate each frame.
    /// </summary>
    private ParticleSystem.Particle[][] particles;
    /// <summary>
    /// Particles queued by the Add* methods; they are flushed into their system in Update.
    /// </summary>
    private List<ParticleSystem.Particle>[] particlesToAdd;

    // Use this for initialization
    private void Awake()
    {
        ObjectTracker.RegisterObject<AccumParticleSystemsManager>(this);
    }

    void OnDestroy()
    {
        ObjectTracker.UnregisterObject<AccumParticleSystemsManager>(this);
    }

    void Start()
    {
        Init();
    }

    /// <summary>
    /// Queued particles are flushed once per frame, so many callers in the same frame share one
    /// GetParticles/SetParticles pass per system.
    /// </summary>
    void Update()
    {
        for(int s = 0; s < particleSystems.Length; ++s)
        {
            if(particlesToAdd[s].Count > 0)
            {
                DoAddParticlesToSystem(s);
            }
        }
    }

    void Init()
    {
        // The second parameter makes it also return inactive objects. We need that
        // to make the objects that have been disabled again get activated
        particleSystems = GetComponentsInChildren<ParticleSystem>(true);
        // Init runs in Start, so anything calling the Add* methods before then is ignored through
        // the initialized flag.
        int numPartSystems = particleSystems.Length;

        particles = new ParticleSystem.Particle[numPartSystems][];
        particlesToAdd = new List<ParticleSystem.Particle>[numPartSystems];

        for(int s = 0; s < numPartSystems; ++s)
        {
            // Playing every system here is what reactivates the disabled ones found by the
            // inactive-inclusive search.
            particleSystems[s].Play();

            // The buffers are sized once; raising maxParticles at runtime would not grow them.
            int maxNumParticles = particleSystems[s].maxParticles;
            particles[s] = new ParticleSystem.Particle[maxNumParticles];
            particlesToAdd[s] = new List<ParticleSystem.Particle>(maxNumParticles);
        }

        initialized = true;
    }

    /// <summary>
    /// Returns the first system whose GameObject name matches, or -1 when none does; duplicate
    /// names hide every match after the first.
    /// </summary>
    public int GetParticleSystemIndex(string name)
    {
        int index = -1;

        int numPartSystems = particleSystems.Length;
        for (int s = 0; s < numPartSystems; ++s)
        {
            if (particleSystems[s].name == name)
            {
                index = s;
                break;
            }
        }

        return index;
    }

    void DoAddParticlesToSystem(int index)
    {
        int numToAdd = particlesToAdd[index].Count;
        if (index < 0 || numToAdd == 0)
        {
            return;
        }

        // Only the free room up to the buffer size is filled. With max 100, 90 alive and 30
        // queued, 10 are added.
        int numExistingParticles = particleSystems[index].particleCount;
        int maxParticles = particles[index].Length;

        int remainingParticles = maxParticles - numExistingParticles;
        int nParticlesToAdd = Mathf.Min(remainingParticles, numToAdd);
        if (nParticlesToAdd > 0)
        {
            particleSystems[index].GetParticles(particles[index]);
            for (int n = 0; n < nParticlesToAdd; ++n)
            {
                int doneParticles = numExistingParticles + n;
                particles[index][doneParticles] = this.particlesToAdd[index][n];
            }

            int newNumParticles = numExistingParticles + nParticlesToAdd;
            particleSystems[index].SetParticles(particles[index], newNumParticles);
        }

        // Get rid of all the queued particles, added or not, so none is emitted late
        this.particlesToAdd[index].Clear();
    }

    public void AddParticlesInCircle(string systemName, Vector3 center, float radius, int numParticles, float initialVel, float duration, float size, Color initialCol)
    {
        if (numParticles <= 0 || !initialized)
        {
            return;
        }

        int index = GetParticleSystemIndex(systemName);
        if (index < 0)
        {
            return;
        }

        // The circle is split into numParticles equal sectors with one particle at a random angle
        // in each. With 4 particles each sector is 90 degrees.
        float stepAngle = 2.0f * Mathf.PI / numParticles;
        float currAngle = 0.0f;
        for (int p = 0; p < numParticles; ++p)
        {
            float angle = Random.Range(currAngle, currAngle + stepAngle);
            currAngle += stepAngle;

            Vector3 dir = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0.0f);
            Vector3 pos = center + radius * dir;
            Vector3 vel = dir * initialVel;

            AddParticle(index, pos, vel, initialCol, duration, size, 0.0f, 0.0f);
        }
    }

    public void AddParticlesInSemiCircle(string systemName, float shapeRotation, Vector3 center, float radius, int numParticles, float initialVel, float duration, float size, Color initialCol)
    {
        if (numParticles <= 0 || !initialized)
        {
            return;
        }

        int index = GetParticleSystemIndex(systemName);
        if (index < 0)
        {
            return;
        }

        // Only half the circle (PI) is covered, starting a quarter turn before shapeRotation.
        float stepAngle = Mathf.PI / numParticles;
        float currAngle = Mathf.Deg2Rad * shapeRotation - Mathf.PI / 2;
        for (int p = 0; p < numParticles; ++p)
        {
            float angle = Random.Range(currAngle, currAngle + stepAngle);
            currAngle += stepAngle;

            // Sin and Cos are swapped compared with the full circle, so angle 0 points along +Y
            // and the arc is measured from there.
            Vector3 dir = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0.0f);
            Vector3 pos = center + radius * dir;
            Vector3 vel = dir * initialVel;

            AddParticle(index, pos, vel, initialCol, duration, size, 0.0f, 0.0f);
        }
    }

    void AddParticle(int partSystemIndex, Vector3 pos, Vector3 vel, Color32 initialCol, float duration, float size, float angularVel, float initialRot)
    {
        ParticleSystem.Particle newPart = new ParticleSystem.Particle();
        newPart.position = pos;
        newPart.velocity = vel;
        newPart.startColor = initialCol;
        // Lifetime equals startLifetime, so each particle starts fresh and lives exactly duration
        // seconds.
        newPart.lifetime = duration;
        newPart.startLifetime = duration;
        newPart.startSize = size;
        newPart.angularVelocity = angularVel;
        newPart.rotation = initialRot;

        particlesToAdd[partSystemIndex].Add(newPart);
    }
}
