/*
 * Keeps a registry of enemy balls. It registers itself with ObjectTracker on Awake, and on Start
 * builds one GameObjectPool per ball type and size index 0-3, a single pool for SingleHit balls,
 * and the matching death-effect pools. PopBall and CreateDeathFX map a type and size to a pool,
 * while RegisterBall and UnregisterBall keep activeBalls and its JoinableBall subset in step. Each
 * Update scans joinable pairs; for every pair CanJoin accepts, both balls start joining and a
 * joinable ball one size index lower is popped at their midpoint.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemiesManager : MonoBehaviour
{
    /// <summary>
    /// SingleHit balls use one pool regardless of size.
    /// </summary>
    public GameObject singleHitBallPrefab, singleHitBallDiePrefab;
    private GameObjectPool singleHitBallPool, singleHitBallDiePool;

    #region Prefabs

    /// <summary>
    /// PopBall and CreateDeathFX index each array by (int)BallSize, so a size outside 0-3 would be
    /// out of range.
    /// </summary>
    public GameObject[] yellowBallPrefabs = new GameObject[4];
    public GameObject[] heavyBallPrefabs = new GameObject[4];
    public GameObject[] rejoinBallPrefabs = new GameObject[4];
    public GameObject[] armouredBallPrefabs = new GameObject[4];
    public GameObject[] fastBallPrefabs = new GameObject[4];
    public GameObject[] shieldBallPrefabs = new GameObject[4];

    /// <summary>
    /// Death-effect slots may be left empty; the matching pool then stays null, and CreateDeathFX
    /// returns null.
    /// </summary>
    public GameObject[] yellowBallDiePrefabs = new GameObject[4];
    public GameObject[] heavyBallDiePrefabs = new GameObject[4];
    public GameObject[] rejoinBallDiePrefabs = new GameObject[4];
    public GameObject[] armouredBallDiePrefabs = new GameObject[4];
    public GameObject[] fastBallDiePrefabs = new GameObject[4];
    public GameObject[] shieldBallDiePrefabs = new GameObject[4];
    #endregion

    #region Pools
    /// <summary>
    /// These arrays are filled in Start, and the properties below return the arrays themselves, so
    /// callers share the same entries.
    /// </summary>
    private GameObjectPool[] yellowBallPools = new GameObjectPool[4];
    public GameObjectPool[] YellowBallPools
    {
        get { return yellowBallPools; }
    }

    public GameObjectPool SingleHitBallPool
    {
        get { return singleHitBallPool; }
    }

    private GameObjectPool[] heavyBallPools = new GameObjectPool[4];
    public GameObjectPool[] HeavyBallPools
    {
        get { return heavyBallPools; }
    }

    private GameObjectPool[] rejoinBallPools = new GameObjectPool[4];
    public GameObjectPool[] RejoinBallPools
    {
        get { return rejoinBallPools; }
    }

    private GameObjectPool[] armouredBallPools = new GameObjectPool[4];
    public GameObjectPool[] ArmouredBallPools
    {
        get { return armouredBallPools; }
    }

    private GameObjectPool[] fastBallPools = new GameObjectPool[4];
    public GameObjectPool[] FastBallPools
    {
        get { return fastBallPools; }
    }

    private GameObjectPool[] shieldBallPools = new GameObjectPool[4];
    public GameObjectPool[] ShieldBallPools
    {
        get { return shieldBallPools; }
    }

    private GameObjectPool[] yellowBallDiePools = new GameObjectPool[4];
    public GameObjectPool[] YellowBallDiePools
    {
        get { return yellowBallDiePools; }
    }

    public GameObjectPool SingleHitBallDiePool
    {
        get { return singleHitBallDiePool; }
    }

    private GameObjectPool[] heavyBallDiePools = new GameObjectPool[4];
    public GameObjectPool[] HeavyBallDiePools
    {
        get { return heavyBallDiePools; }
    }

    private GameObjectPool[] rejoinBallDiePools = new GameObjectPool[4];
    public GameObjectPool[] RejoinBallDiePools
    {
        get { return rejoinBallDiePools; }
    }

    private GameObjectPool[] armouredBallDiePools = new GameObjectPool[4];
    public GameObjectPool[] ArmouredBallDiePools
    {
        get { return armouredBallDiePools; }
    }

    private GameObjectPool[] fastBallDiePools = new GameObjectPool[4];
    public GameObjectPool[] FastBallDiePools
    {
        get { return fastBallDiePools; }
    }

    private GameObjectPool[] shieldBallDiePools = new GameObjectPool[4];
    public GameObjectPool[] ShieldBallDiePools
    {
        get { return shieldBallDiePools; }
    }

    #endregion

    /// <summary>
    /// Each ball appears here at most once, and joinableBalls holds the JoinableBall subset of the
    /// same balls.
    /// </summary>
    private List<Ball> activeBalls = new List<Ball>(128);
    public List<Ball> ActiveBalls
    {
        get { return activeBalls; }
    }

    private List<JoinableBall> joinableBalls = new List<JoinableBall>(32);
    public List<JoinableBall> JoinableBalls
    {
        get { return joinableBalls; }
    }

	/// <summary>
	/// Registering in Awake makes the manager findable through ObjectTracker before the Start
	/// methods of scene objects run.
	/// </summary>
	private void Awake()
	{
		ObjectTracker.RegisterObject<EnemiesManager>(this);
	}

    private void OnDestroy()
    {
        ObjectTracker.UnregisterObject<EnemiesManager>(this);
    }

    private void Start()
    {
		#region Create Pools
		// Ball pools are created for every slot, while death pools are created only where a prefab
		// is assigned.
		singleHitBallPool = new GameObjectPool(singleHitBallPrefab);
        singleHitBallDiePool = new GameObjectPool(singleHitBallDiePrefab);

        for (int i = 0; i < 4; ++i)
        {
            yellowBallPools[i] = new GameObjectPool(yellowBallPrefabs[i]);
            heavyBallPools[i] = new GameObjectPool(heavyBallPrefabs[i]);
            rejoinBallPools[i] = new GameObjectPool(rejoinBallPrefabs[i]);
            armouredBallPools[i] = new GameObjectPool(armouredBallPrefabs[i]);
            fastBallPools[i] = new GameObjectPool(fastBallPrefabs[i]);
            shieldBallPools[i] = new GameObjectPool(shieldBallPrefabs[i]);

            if (yellowBallDiePrefabs[i] != null)
            {
                yellowBallDiePools[i] = new GameObjectPool(yellowBallDiePrefabs[i]);
            }
            if (heavyBallDiePrefabs[i] != null)
            {
                heavyBallDiePools[i] = new GameObjectPool(heavyBallDiePrefabs[i]);
            }
            if (rejoinBallDiePrefabs[i] != null)
            {
                rejoinBallDiePools[i] = new GameObjectPool(rejoinBallDiePrefabs[i]);
            }
            if (armouredBallDiePrefabs[i] != null)
            {
                armouredBallDiePools[i] = new GameObjectPool(armouredBallDiePrefabs[i]);
            }
            if (fastBallDiePrefabs[i] != null)
            {
                fastBallDiePools[i] = new GameObjectPool(fastBallDiePrefabs[i]);
            }
            if (shieldBallDiePrefabs[i] != null)
            {
                shieldBallDiePools[i] = new GameObjectPool(shieldBallDiePrefabs[i]);
            }
        }
        #endregion

        // Balls already placed in the scene are registered once the pools exist.
        Ball[] balls = FindObjectsOfType<Ball>();
        for (int i = 0; i < balls.Length; ++i)
        {
            RegisterBall(balls[i]);
        }
    }

    private void Update()
    {
        CheckJoinableBalls();
    }

    public GameObject PopBall(BallType ballType, BallSize size)
    {
        GameObject ballGO = null;
        switch (ballType)
        {
            case BallType.Yellow:
                ballGO = yellowBallPools[(int)size].Pop();
                break;
            case BallType.SingleHit:
                ballGO = singleHitBallPool.Pop();
                break;
            case BallType.Heavy:
                ballGO = heavyBallPools[(int)size].Pop();
                break;
            case BallType.Joinable:
                ballGO = rejoinBallPools[(int)size].Pop();
                break;
            case BallType.Armoured:
                ballGO = armouredBallPools[(int)size].Pop();
                break;
            case BallType.Fast:
                ballGO = fastBallPools[(int)size].Pop();
                break;
            case BallType.Shielded:
                ballGO = shieldBallPools[(int)size].Pop();
                break;
            // An unknown type asserts and falls through, so null is returned.
            default:
                DebugUtils.Assert(false, "Unknown ball type: " + ballType + ". Maybe you forgot to update this switch?");
                break;
        } 
        
        return ballGO;
    }

    public GameObject CreateDeathFX(BallType ballType, BallSize size)
    {
        GameObjectPool pool = null;
        switch (ballType)
		{
            case BallType.Yellow:
                pool = yellowBallDiePools[(int)size];
                break;
            case BallType.SingleHit:
                pool = singleHitBallDiePool;
                break;
            case BallType.Heavy:
                pool = heavyBallDiePools[(int)size];
                break;
            case BallType.Joinable:
                pool = rejoinBallDiePools[(int)size];
                break;
            case BallType.Armoured:
                pool = armouredBallDiePools[(int)size];
                break;
            case BallType.Fast:
                pool = fastBallDiePools[(int)size];
                break;
            case BallType.Shielded:
                pool = shieldBallDiePools[(int)size];
                break;
            default:
                DebugUtils.Assert(false, "Unknown ball type: " + ballType + ". Maybe you forgot to update this switch?");
                break;
        }

        GameObject deathFXGO = null;
        // Death pools without a prefab are null, so no effect is spawned and null is returned.
        if (pool != null)
        {
            deathFXGO = pool.Pop();
        }

        return deathFXGO;
    }

    public void RegisterBall(Ball ball)
    {
        // IndexOf makes registration idempotent: registering the same ball twice leaves one entry,
        // and only a new ball is added to joinableBalls.
        if (activeBalls.IndexOf(ball) < 0)
        {
            activeBalls.Add(ball);

            // Balls of other types are tracked only in activeBalls.
            JoinableBall jb = ball as JoinableBall;
            if(jb != null)
            {
                joinableBalls.Add(jb);
            }
        }
    }

    public void UnregisterBall(Ball ball)
    {
        // Remove does nothing for balls not in the lists.
        activeBalls.Remove(ball);

        JoinableBall jb = ball as JoinableBall;
        if (jb != null)
        {
            joinableBalls.Remove(jb);
        }
    }

    private void CheckJoinableBalls()
    {
        for (int i = 0; i < joinableBalls.Count; ++i)
        {
            JoinableBall ball1 = joinableBalls[i];
            // Each unordered pair is tested once. Once a pair joins, both balls leave the Normal
            // state, so CanJoin rejects them for any later pair in the same scan.
            for (int j = i + 1; j < joinableBalls.Count; ++j)
            {
                JoinableBall ball2 = joinableBalls[j];
                if(JoinableBall.CanJoin(ball1, ball2))
                {
                    ball1.StartJoining(ball2);

                    // CanJoin refuses size 0, so the new size index is at least 0; e.g. two size-2
                    // balls yield a size-1 ball.
                    BallSize newSize = ball1.size - 1;
                    // If PopBall returns null, the originals still join but no new ball appears.
                    GameObject newBallGO = PopBall(BallType.Joinable, newSize);
                    if(newBallGO != null)
                    {
                        // The new ball is unparented and placed at the midpoint, the same point
                        // StartJoining moves both originals toward.
                        newBallGO.transform.parent = null;
                        newBallGO.transform.position =
                            0.5f * (ball1.transform.position + ball2.transform.position);

                        JoinableBall newBall = newBallGO.GetComponent<JoinableBall>();
                        newBall.StartCreatingBall(ball1, ball2);
                    }
                }
            }
        }
    }
}
