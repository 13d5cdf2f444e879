/*
 * Tracks a whole-number life count, set up from GameSetupInfo and changed by reduce, add and reset
 * calls. Every change raises HealthChanged with this component, and a reduction that ends at zero
 * also raises OutOfHealth afterwards.
 */
using UnityEngine;


public class Health : MonoBehaviour
{
    public event HealthDelegate HealthChanged;
    public event HealthDelegate OutOfHealth;

    private bool initialized;


    private int maxLives;
    public int MaxLives { get { return maxLives; } }

    private int initialLives;
    public int InitialLives { get { return initialLives; } }

    private int lives;
    public int LivesLeft { get { return lives; } }



    void Start()
    {
        // Init may be called before Start with other settings; the flag keeps Start from
        // overwriting them with the shared instance.
        if (!initialized)
        {
            Init(GameSetupInfo.Instance);
        }
    }


    public void Init(GameSetupInfo setupInfo)
    {
        initialized = true;
        maxLives       = setupInfo.MaxLives;
        initialLives = setupInfo.initialLives;
        lives = setupInfo.initialLives;
    }

    public void Reset()
    {
        // Ignores initialLives and restores half of maxLives, rounded up: 5 gives 3.
        lives = Mathf.CeilToInt(0.5f * maxLives);
        if (HealthChanged != null)
        {
            HealthChanged(this);
        }
    }


    public void ReduceHealth()
    {
        ReduceHealth(1);
    }


    public void ReduceHealth(int amount)
    {
        if (amount == 0)
        {
            return;
        }
        lives -= amount;
        lives = Mathf.Max(lives, 0);
        if (HealthChanged != null)
        {
            HealthChanged(this);
        }

        // Fires on every nonzero reduction that ends at zero, so further hits at zero raise it
        // again.
        if (lives == 0 && OutOfHealth != null)
        {
            OutOfHealth(this);
        }

    }


    public void AddLife()
    {
        AddLives(1);
    }


    public void AddLives(int numLives)
    {
        lives += numLives;
        // HealthChanged still fires when the cap leaves the count unchanged.
        lives = Mathf.Min(lives, maxLives);
        if (HealthChanged != null)
        {
            HealthChanged(this);
        }
    }
}

public delegate void HealthDelegate(Health health);
