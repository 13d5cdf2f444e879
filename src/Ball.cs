/*
 * Runs a bouncing ball enemy on each physics step, with a three-state lifecycle: waiting for a
 * show trigger, growing in, then alive. FixedUpdate scales the fixed timestep by the game's ball
 * time scale and DoUpdate dispatches on that state. While alive, UpdateMovement moves the ball
 * with circle casts, reverses it on side hits and relaunches it on floor hits; UpdateVisuals then
 * stretches its height by vertical speed. HitHook spawns two children of the next size from the
 * enemies manager, then DestroyObj raises events, spawns power-ups and death effects and releases
 * the ball. Init must run once first, since it captures the start position, scale, depth and cast
 * mask that the rest relies on.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections.Generic;

public class Ball : DestructibleObject
{
	/// <summary>
	/// Count is the number of real states; DoUpdate treats it like any other unlisted value and
	/// asserts.
	/// </summary>
	public enum BaseBallState
	{
		WaitingCreation		= 0,
		InCreation			= 1,
		Alive				= 2,
		
		Count				= 3
	}
	
	/// <summary>
	/// Margin added on top of radius when pushing the ball off colliders and off moving platforms.
	/// </summary>
	public const float MinExtraSafeDist = 0.1f;
	public const float HorizMovementRadiusDec = 0.1f;
	/// <summary>
	/// Capacity of the shared hits buffer, so each non-alloc cast reports at most this many
	/// results.
	/// </summary>
	protected const int MaxCircleHits = 8;
	/// <summary>
	/// Raised by DestroyObj and TriggerBallDestroyedEvent; Reset clears it so a reused pooled ball
	/// keeps no old subscribers.
	/// </summary>
	public event BallDelegate BallDestroyedEvent;
	
	public int livesTakenOnHit = 1;
	public BallType type;
	public BallSize size;
	/// <summary>
	/// Bounce apex is measured above bounceFloor, not above the surface actually hit; split
	/// children copy the parent's floor.
	/// </summary>
	public float bounceHeight = 4.0f;
	public float bounceFloor = 0.0f;
	/// <summary>
	/// Lower bound for upward speed after a bounce, so a ball already at or above bounceHeight
	/// still leaves the ground.
	/// </summary>
	public float minBounceSpeed  = 1.0f;
	public float horiztonalSpeed = 1.0f;
	public float radius = 1.0f;
	public float splitVerticalSpeed = 10.0f;
	
	/// <summary>
	/// Vertical scale goes from minScale at rest to maxScale once vertical speed reaches
	/// speedForMaxScale.
	/// </summary>
	public float minScale = 0.95f;
	public float maxScale = 1.1f;
	public float speedForMaxScale = 50.0f;
	
	public bool camShakeOnBounce = false;
	public DistBasedCamShakeEffectInfo shakeInfo = new DistBasedCamShakeEffectInfo();
	
	public bool returnToInitialPosOnPlayerRespawn = false;
	public float activationOffset = 0.0f;
	
	public GameObject bounceFXPrefab = null;
	
	public int numDeathParts = 25;
	public Color deathPartsCol = new Color(1.0f, 1.0f, 0.0f);
	public float deathPartsSpeedFactor = 8f;
	public float deathSlowDownDuration = 0.05f;
	public float deathSlowDownTimeScale = 0.1f;
	
	// Tags
	public BallShowTrigger showTrigger = null;
	public float showDelay = 0f;
	/// <summary>
	/// Growth starts after showDelay and lasts creationDuration, both counted in ball-scaled time.
	/// </summary>
	public float creationDuration = 0.1f;
	public InterpolationType ballCreationInterpType = InterpolationType.BackOut;
	public AudioClip ballPopSound = null;
	
	/// <summary>
	/// Makes Init run its setup and event subscriptions once per object, including across pool
	/// reuse.
	/// </summary>
	protected bool initialized = false;
	/// <summary>
	/// Init only overwrites this when x is about zero, so a velocity set by HitHook before Init
	/// runs is kept.
	/// </summary>
	protected Vector2 vel = new Vector2(0.0f, 0.0f);
	protected float z = 0.0f;
	
	/// <summary>
	/// Layer mask for every circle cast; it stays all-bits until Init narrows it.
	/// </summary>
	protected int colMask = int.MaxValue;
	protected Vector3 defaultScale = new Vector3(0f, 0f, 0f);
	
	protected BaseBallState ballState = BaseBallState.Alive;
	/// <summary>
	/// Counts ball-scaled time while growing in; it is reset when growth starts and when the ball
	/// turns Alive.
	/// </summary>
	protected float stateTimer = 0f;
	
	/// <summary>
	/// Shared by every cast in UpdateMovement, so its contents are only meaningful until the next
	/// cast.
	/// </summary>
	protected RaycastHit2D[] hits = new RaycastHit2D[MaxCircleHits];
	protected LevelManager levelMgr = null;
	protected bool isStuck = false;
	
	protected GameObjectPool bounceFXPool = null;
	
	/// <summary>
	/// Captured in Init and restored by OnPlayerRespawned when returnToInitialPosOnPlayerRespawn is
	/// set.
	/// </summary>
	protected Vector3 initialPos = new Vector3();
	
	#region MonoBehaviour callbacks
	
	/// <summary>
	/// Registration here pairs with the unregister in OnDisable, so the enemies manager tracks only
	/// enabled balls.
	/// </summary>
	private void OnEnable()
	{
		EnemiesManager eMgr = ObjectTracker.GetObject<EnemiesManager>();
		
		if (eMgr != null)
		{
			eMgr.RegisterBall(this);
		}
	}
	
	private void OnDisable()
	{
		EnemiesManager eMgr = ObjectTracker.GetObject<EnemiesManager>();
		
		if (eMgr != null)
		{
			eMgr.UnregisterBall(this);
		}
	}
	
	private void Start()
	{
		Init();
	}
	
	private void FixedUpdate()
	{
		// Scaling by BallTimeScale slows both movement and growth; a scale of 0 makes
		// UpdateMovement return without moving.
		float dt = Time.fixedDeltaTime;
		
		GameManager gameMgr = ObjectTracker.GetObject<GameManager>();
		if (gameMgr != null)
		{
			dt *= gameMgr.BallTimeScale;
		}
		
		DoUpdate(dt);
	}
	
	#endregion
	
	protected virtual void Init()
	{
		if (initialized) { return; }
		
		GameManager gm = ObjectTracker.GetObject<GameManager>();
		
		if (gm != null)
		{
			// Subscribed only once because of the initialized guard above.
			gm.PlayerRespawned += new MoveToPositionDelegate(OnPlayerRespawned);
		}
		
		initialPos = transform.position;
		
		if (Mathf.Abs(vel.x) < Mathf.Epsilon)
		{
			vel = new Vector2(horiztonalSpeed, 0.0f);
		}
		
		// Captured before the show-trigger branch zeroes the scale, since both growth and squash
		// multiply this value.
		defaultScale = transform.localScale;
		
		z = transform.position.z;
		
		// Casts ignore these layers, so balls pass through each other, ladders, zones, triggers,
		// respawning players and effects, while anything else, players included, stops them.
		colMask = ~LayerMask.GetMask( new string[] {
			"Balls",
			"Ladders",
			"Zones",
			"Triggers",
			"RespawningPlayers",
			"FX"
		} );
		
		// Disappear and wait for the level to tell us to show up if we're using a trigger
		if (showTrigger != null)
		{
			ballState = BaseBallState.WaitingCreation;
			showTrigger.PlayerEntersTriggerEvent += new BallShowTriggerDelegate(OnPlayerEntersTrigger);
			transform.localScale = new Vector3(0f, 0f, 0f);
		}
		else
		{
			ballState = BaseBallState.Alive;
		}
		
		if (bounceFXPrefab != null)
		{
			// Source for CheckBounceParticles; without a prefab, bounces spawn no particles.
			bounceFXPool = new GameObjectPool(bounceFXPrefab, 4, 4);
		}
		
		initialized = true;
	}
	
	protected virtual void DoUpdate(float dt)
	{
		switch (ballState)
		{
			case BaseBallState.Alive:
				UpdateAlive(dt);
				break;
				
			case BaseBallState.InCreation:
				UpdateInCreation(dt);
				break;
			
			case BaseBallState.WaitingCreation:
				// NOTE: Do nothing and wait for a trigger to set us in creation
				break;
				
			default:
				DebugUtils.Assert(false, "Unknown ball base state: " + ballState);
				break;
		}
	}
	
	protected virtual void UpdateAlive(float dt)
	{
		UpdateMovement(dt);
		UpdateVisuals(dt);
	}
	
	protected virtual void UpdateInCreation(float dt)
	{
		stateTimer += dt;
		
		// Animate the growth
		float ratio = Mathf.Clamp01((stateTimer - showDelay) / creationDuration);
		float scalingAmount = BasicInterpolation.Interpolate(ballCreationInterpType, ratio);
		Vector3 newScale = scalingAmount * defaultScale;
		
		transform.localScale = newScale;
		
		// After this, the next Alive step's UpdateVisuals replaces the creation scale with the
		// speed-based squash.
		if (stateTimer >= (showDelay + creationDuration))
		{
			ballState = BaseBallState.Alive;
			stateTimer = 0f;
		}
	}
	
	public override bool HitHook(Hook hook)
	{
		Logger.LogVerbose(LogChannels.GameLogic, "Ball hit by a hook!");
		
		if (ballPopSound != null)
		{
			// Pop sound SFX
			SFXManager sfxMgr = ObjectTracker.GetObject<SFXManager>();
			// The pitch is read before UpgradeBallPopPitch is called, so this pop plays at the
			// value from before the upgrade.
			GameManager gameMgr = ObjectTracker.GetObject<GameManager>();
		
			float pitch = 1.0f;
			if (gameMgr != null)
			{
				pitch = gameMgr.BallPopPitch;
				gameMgr.UpgradeBallPopPitch();
			}
		
			sfxMgr.PlaySound(ballPopSound, 1f, pitch, transform.position, transform.rotation);
		}
		
		// Split ball
		if (size != BallSize.VerySmall)
		{
			EnemiesManager enemiesMgr = ObjectTracker.GetObject<EnemiesManager>();
			
			// The next enum value is the child size; VerySmall balls are destroyed without
			// splitting.
			BallSize newBallSize = size + 1;
			
			Renderer rend = GetComponent<Renderer>();
			
			Vector3 currPos = transform.position;
			// Children sit half of this ball's radius to either side of its center.
			Vector3 leftPos = currPos - new Vector3(0.5f * radius, 0.0f, 0.0f);
			
			GameObject leftGO = enemiesMgr.PopBall(type, newBallSize);
			leftGO.transform.position = leftPos;
			
			Ball leftBall = leftGO.GetComponent<Ball>();
			leftBall.z = z;
			leftBall.bounceFloor = bounceFloor;
			// Each child uses its own horizontal speed and splitVerticalSpeed, so the pair heads
			// apart and upward.
			leftBall.vel = new Vector2(-leftBall.horiztonalSpeed, leftBall.splitVerticalSpeed);
			
			Vector3 rightPos = currPos + new Vector3(0.5f * radius, 0.0f, 0.0f);
			
			GameObject rightGO = enemiesMgr.PopBall(type, newBallSize);
			rightGO.transform.position = rightPos;
			
			Ball rightBall = rightGO.GetComponent<Ball>();
			rightBall.z = z;
			rightBall.bounceFloor = bounceFloor;
			rightBall.vel = new Vector2(rightBall.horiztonalSpeed, rightBall.splitVerticalSpeed);
			
			// Copying the sorting layer makes both children draw in the same layer as the parent.
			if (rend != null)
			{
				Renderer leftRend = leftGO.GetComponent<Renderer>();
				if (leftRend != null)
				{
					leftRend.sortingLayerID = rend.sortingLayerID;
				}
				
				Renderer rightRend = rightGO.GetComponent<Renderer>();
				if (rightRend != null)
				{
					rightRend.sortingLayerID = rend.sortingLayerID;
				}
			}
		}

		// Destroying after spawning means the children already exist when the destroyed events
		// fire.
		DestroyObj();

		return true;
	}
	
	public override void DestroyObj()
	{
		// Order: local subscribers, then the global event with type and size, then power-up, death
		// effects and finally Release.
		if (BallDestroyedEvent != null)
		{
			BallDestroyedEvent(this);
		}
		
		GameEventsSystem gameEvents = GameEventsSystem.Instance;
		if (gameEvents != null)
		{
			gameEvents.TriggerBallDestroyedEvent(type, size);
		}
		
		GeneratePowerUp();
		CreateDeathFX();
		
		Release();
	}
	
	public override void Reset()
	{
		base.Reset();
		
		BallDestroyedEvent = null;
	}
	
	public override void Release()
	{
		// Only unpooled balls drop the respawn and show-trigger handlers here; pooled balls keep
		// them, as Init registers them only once because of the initialized flag.
		if (Pool == null)
		{
			GameManager gm = ObjectTracker.GetObject<GameManager>();
			
			if (gm != null)
			{
				gm.PlayerRespawned -= new MoveToPositionDelegate(OnPlayerRespawned);
			}
			if (showTrigger != null)
			{
				showTrigger.PlayerEntersTriggerEvent -= new BallShowTriggerDelegate(OnPlayerEntersTrigger);
			}
		}
		
		base.Release();
	}
	
	/// <summary>
	/// Raises only the local event, with no global event, effects or release.
	/// </summary>
	protected void TriggerBallDestroyedEvent()
	{
		if (BallDestroyedEvent != null)
		{
			BallDestroyedEvent(this);
		}
	}
	
	protected virtual void UpdateMovement(float dt)
	{
		// With zero time nothing moves, gravity is not applied and the bounds check is skipped.
		if (dt == 0f)
		{
			return;
		}
		
		Vector2 position = transform.position;
		
		// Casts only consider colliders within 25 units of depth on either side of the ball.
		float zMin = transform.position.z - 25.0f;
		float zMax = zMin + 50.0f;
		
		Vector2 horizDir = new Vector2(Mathf.Sign(vel.x), 0.0f);

		float horizMovement = Mathf.Abs(vel.x * dt);

		// Circlecast and check for horizontal ground hits
		int numHits = Physics2D.CircleCastNonAlloc(position, radius, horizDir, hits, horizMovement, colMask,
			 zMin, zMax);
		
		// Horizontal movement
		if (numHits > 0)
		{
			LogicPlayer hitChar = hits[0].collider.GetComponent<LogicPlayer>();
			if (hitChar != null)
			{
				hitChar.OnHitByBall(this);
			}
			
			// Example: travel 0.3 with a hit at 0.1 moves the ball to contact, then tries 0.2
			// back; if that spot is free, the ball ends 0.1 behind its start, mirroring the
			// leftover travel.
			float initialHitTime = hits[0].distance;
			position += initialHitTime * horizDir;
			
			float extraSafeDist = horizMovement - initialHitTime;
			// Check if we have enough distance space to apply the extra distance correction
			numHits = Physics2D.CircleCastNonAlloc(position - extraSafeDist*horizDir, radius, horizDir, hits, 0.0f, colMask,
			 zMin, zMax);
		
			if (numHits == 0)
			{
				position -= extraSafeDist*horizDir;
			}
			
			// The direction flips whether or not the pullback was applied.
			vel.x = -vel.x;
		}
		else
		{
			position += horizMovement*horizDir;
		}
		
		// Free fall gravity
		LevelManager lvMgr = ObjectTracker.GetObject<LevelManager>();
		float gravity = lvMgr.gravity;
		// Gravity is added before the vertical cast, so the cast distance already includes this
		// step's acceleration.
		vel.y += gravity*dt;
		
		// Ground collision
		Vector2 verticalDir = new Vector2(0.0f, Mathf.Sign(vel.y));
		float verticalMovement = Mathf.Abs(vel.y * dt);
		
		numHits = Physics2D.CircleCastNonAlloc(position, radius, verticalDir, hits, verticalMovement, colMask,
			 zMin, zMax);
		
		if (numHits > 0)
		{
			LogicPlayer hitChar = hits[0].collider.GetComponent<LogicPlayer>();
			if (hitChar != null)
			{
				hitChar.OnHitByBall(this);
			}
			
			float initialHitTime = hits[0].distance;
			position += initialHitTime*verticalDir;
		
			float extraSafeDist = (verticalMovement - initialHitTime);
			numHits = Physics2D.CircleCastNonAlloc(position - extraSafeDist*verticalDir, radius, verticalDir, hits, 0.0f,
				 colMask, zMin, zMax);
		
			if (numHits == 0)
			{
				position -= extraSafeDist*verticalDir;
			}
			
			// The loop walks the results of the zero-distance test cast, so platforms only count
			// when the pulled-back spot still overlaps something.
			for (int i = 0; i < numHits; i++)
			{
				MovingPlatform movingPlatform = hits[i].collider.GetComponentInChildren<MovingPlatform>();
				
				if (movingPlatform != null)
				{
					// The ball is 'sticking' to the moving platform (not bouncing springy so it looks weird)
					// if it's bouncing on a moving platform we disaccount the platform movement from the ball
					// so the bounce looks like the floor
					float sign = Mathf.Sign(position.y - movingPlatform.transform.position.y);
					// Example: platform vertical speed 2 and dt 0.02 push the ball 0.04 + 0.1 =
					// 0.14 away from the platform's center side.
					position.y += (Mathf.Abs(movingPlatform.Velocity.y * dt) + MinExtraSafeDist) * sign;
				}
			}
			
			// Only a hit while falling counts as a bounce; a hit while rising just flips the
			// vertical speed below.
			if (vel.y < 0.0f)
			{
				// Put it back some distance above the ground
				float bounceExtraDist = Mathf.Max(bounceHeight - (position.y - bounceFloor), 0.0f);
				float bounceVel = Mathf.Sqrt(Mathf.Abs(2.0f*(bounceExtraDist)*gravity));
				vel.y = Mathf.Max(bounceVel, minBounceSpeed);
				
				// Shake camera
				CheckCameraShake();
				
				// FX
				Vector2 bouncePos = hits[0].point;
				Surface surface = hits[0].collider.GetComponent<Surface>();
				CheckBounceParticles(bouncePos, surface);
			}
			else // Stuck!
			{
				// This is hacking a bit to avoid the ball stucking to the ground
				vel.y = -vel.y;
			}
			
        }
		else
		{
			position += verticalMovement*verticalDir;
		}
		
		// The stored z is restored because the casts and the math above work only in 2D.
		transform.position = new Vector3(position.x, position.y, z);
		
		if ( lvMgr == null ) { lvMgr = ObjectTracker.GetObject<LevelManager>(); }
		
		// Destroy if it's out of bounds, or it will accumulate forever if it keeps falling!
		Vector2 boundsMin = lvMgr.boundsMin;
		Vector2 boundsMax = lvMgr.boundsMax;
		
		// Leaving the level rectangle on any side destroys the ball through the full DestroyObj
		// path.
		if (position.x < boundsMin.x || position.x > boundsMax.x || position.y < boundsMin.y || position.y > boundsMax.y)
		{
			DestroyObj();
		}
	}
	
	protected virtual void UpdateVisuals(float dt)
	{
		// Scaling
		float speed = Mathf.Abs(vel.y);
		
		// Example: speedForMaxScale 50 and vertical speed 25 give ratio 0.5, so height is 1.025
		// times the default with the standard scales; width is untouched.
		float ratio = Mathf.Clamp01(speed / speedForMaxScale);
		
		float scalingAmount = Mathf.Lerp(minScale, maxScale, ratio);
		
		Vector3 newScale = defaultScale;
		newScale.y *= scalingAmount;
		
		transform.localScale = newScale;
	}
	
	// Modifies pos so the ball does not get in any of the collisions (hits)
	protected virtual Vector2 FindSafePosition(Vector2 pos, RaycastHit2D[] hits, int numHits)
	{
		// Each collider's push is applied to the result of the previous one; colliders that are
		// neither boxes nor circles are skipped with a warning.
		Vector2 currPos = pos;
		
		for (int i = 0; i < numHits; i++)
		{
			Collider2D collider = hits[i].collider;
			
			BoxCollider2D boxCollider = collider as BoxCollider2D;
			CircleCollider2D circleCollider = collider as CircleCollider2D;
			
			if (boxCollider != null)
			{
				currPos = FindSafePosition(currPos, boxCollider);
			}
			else if (circleCollider != null)
			{
				currPos = FindSafePosition(currPos, circleCollider);
			}
			else if (hits[i].collider != null)
			{
				Logger.LogWarning(LogChannels.GameLogic, "Weird collider that's neither a box nor a circle!: " + hits[i].collider.ToString());
			}
		}
		
		return currPos;
	}
	
	protected virtual Vector2 FindSafePosition(Vector2 pos, BoxCollider2D box)
	{
		Vector2 offset = new Vector2(0f, 0f);
		Vector3 scale = box.transform.localScale;
		
		Vector3 worldSize = box.transform.TransformDirection( box.size.x * scale.x, box.size.y * scale.y, 0.0f);
		Vector2 scaledSize = new Vector2(Mathf.Abs(worldSize.x), Mathf.Abs(worldSize.y) );
		
		Vector3 worldOffset = box.transform.TransformPoint(box.offset);
		Vector2 offsetCenter = new Vector2(worldOffset.x, worldOffset.y);
		
		// Corners in world space: q1 top-left, q2 bottom-left, q3 top-right, q4 bottom-right.
		Vector2 q1 = offsetCenter + new Vector2(-0.5f*scaledSize.x,  0.5f*scaledSize.y);
		Vector2 q2 = offsetCenter + new Vector2(-0.5f*scaledSize.x, -0.5f*scaledSize.y);
		Vector2 q3 = offsetCenter + new Vector2( 0.5f*scaledSize.x,  0.5f*scaledSize.y);
		Vector2 q4 = offsetCenter + new Vector2( 0.5f*scaledSize.x, -0.5f*scaledSize.y);

		float safeDist = radius + MinExtraSafeDist;

		float x = pos.x;
		bool pointIsRight = pos.x >= offsetCenter.x;
		bool pointIsAbove = pos.y >= offsetCenter.y;
		
		List<Vector2> inter;
		
		// The horizontal push goes to the side of the box the point is on; when the safe circle
		// crosses the near top or bottom edge, x comes from the first crossing point, otherwise it
		// is the outer edge plus safeDist.
		if (pointIsRight)
		{
			if (pos.x <= q3.x || MathUtils.CheckIntersection(new Line2D(q4, q3), pos, safeDist))
			{
				if (pointIsAbove)
				{
					if (GetIntersectionPointWithLine(q3, q1, pos, safeDist, out inter))
					{
						float extraDist = inter[0].x - pos.x;
						x = q3.x - extraDist;
					}
					else
					{
						x = q3.x + safeDist;
					}
				}
				else
				{
					if (GetIntersectionPointWithLine(q4, q2, pos, safeDist, out inter))
					{
						float extraDist = inter[0].x - pos.x;
						x = q4.x - extraDist;
					}
					else
					{
						x = q3.x + safeDist;
					}
				}
				
				offset.x = x - pos.x;
			}
		}
		else  // Check the left
		{
			if (pos.x >= q1.x || MathUtils.CheckIntersection(new Line2D(q2, q1), pos, safeDist))
			{
				if (pointIsAbove)
				{
					if (GetIntersectionPointWithLine(q1, q3, pos, safeDist, out inter))
					{
						float extraDist = inter[0].x - pos.x;
						x = q1.x - extraDist;
					}
					else
					{
						x = q1.x - safeDist;
					}
				}
				else
				{
					if (GetIntersectionPointWithLine(q2, q4, pos, safeDist, out inter))
					{
						float extraDist = inter[0].x - pos.x;
						x = q2.x - extraDist;
					}
					else
					{
						x = q1.x - safeDist;
					}
				}
				
				offset.x = x - pos.x;
			}
		}
		
		float y = pos.y;
		
		// Above the center: check if it's below the top or above the top and close to it
		if (pointIsAbove)
		{
			if (pos.y <= q3.y || MathUtils.CheckIntersection(new Line2D(q1, q3), pos, safeDist))
			{
				y = q3.y + safeDist;
				offset.y = y - pos.y;
			}
		}
		else  // Below the center: check if it's above the bottom or below the bottom and close to it
		{
			if (pos.y >= q2.y || MathUtils.CheckIntersection(new Line2D(q2, q4), pos, safeDist))
			{
				y = q2.y - safeDist;
				offset.y = y - pos.y;
			}
		}
		
		// Fix the offset so it's not hanging or stucking
		if (!isStuck)
		{
			if (Mathf.Abs(offset.x) > Mathf.Abs(offset.y)
			    || Mathf.Abs(vel.x) < Mathf.Epsilon) // If horizontal velocity is 0 we come from below so we have to reverse vertical one
			{
				offset.x = 0.0f;
			}
			else
			{
				offset.y = 0.0f;
			}
		}
		
		// Apply the offset to the position to get it away
		pos += offset;
		
		return pos;
	}
	
	protected virtual Vector2 FindSafePosition(Vector2 pos, CircleCollider2D circle)
	{
		Vector3 center = circle.transform.position;
		Vector3 scale = circle.transform.lossyScale;
		
		float s = Mathf.Max(scale.x, scale.y);
		// The collider radius is scaled by the larger of the x and y scales, while its offset uses
		// each axis separately.
		float scaledRadius = s*circle.radius;
		
		Vector2 centerOffset = new Vector2(center.x + scale.x * circle.offset.x, center.y + scale.y * circle.offset.y);
		
		Vector2 offset = pos - centerOffset;
		
		float dist = offset.magnitude;
		float safeDist = scaledRadius  + radius + MinExtraSafeDist;
		
		// If it's inside the safe area, move it away from the safe area limit
		if (dist < safeDist)
		{
			float moveDist = safeDist - dist;

			offset.Normalize();
			pos += (moveDist * offset);
		}
		
		return pos;
	}
	
	/// <summary>
	/// Solves |iniLine + t·d − center| = radius for t and keeps the roots in [0, 1]. Example:
	/// segment (0,0)-(2,0), center (1,0), radius 0.5 gives a=4, b=-4, c=0.75, t=0.75 then 0.25, so
	/// (1.5,0) is added before (0.5,0).
	/// </summary>
	protected virtual bool GetIntersectionPointWithLine(Vector2 iniLine, Vector2 endLine, Vector2 center, float radius, out List<Vector2> intersections)
	{
		intersections = new List<Vector2>();
		
		Vector2 d = endLine - iniLine;
		
		float dX = d.x;
		float dY = d.y;
		
		float fX = iniLine.x - center.x;
		float fY = iniLine.y - center.y;
		
		float a = dX*dX + dY*dY;
		float b = 2 * (fX * dX + fY * dY);
		float c = fX*fX + fY*fY - radius*radius;
		
		float discriminant = b*b - 4*a*c;
		
		if (discriminant >= 0)
		{
			// Two points
			float t1 = (-b + Mathf.Sqrt(discriminant)) / (2 * a);
			float t2 = (-b - Mathf.Sqrt(discriminant)) / (2 * a);
			
			// Points in line
			if (t1 >= 0 && t1 <= 1)
			{
				Vector2 p1 = iniLine + t1 * d;
				intersections.Add(p1);
			}
			
			if (t2 >= 0 && t2 <= 1)
			{
				Vector2 p2 = iniLine + t2 * d;
				intersections.Add(p2);
			}
		}
		
		return (intersections.Count > 0);
	}
	
	protected void CheckCameraShake()
	{
		GameManager gameMgr = ObjectTracker.GetObject<GameManager>();
		CutsceneManager cutsceneMgr = ObjectTracker.GetObject<CutsceneManager>();
		
		// GameManager takes priority, and CutsceneManager's first character and camera are used
		// only when it is absent.
		if (!camShakeOnBounce || (gameMgr == null && cutsceneMgr == null)) { return; }
		
		LogicPlayer character = null;
		CameraShakeEffect camShakeEffect = null;
		
		float noEffectDistSq = shakeInfo.DistNoEffectSq;
		
		if (gameMgr != null)
		{
			character = gameMgr.Player1;
			camShakeEffect = gameMgr.GameCam.CamShakeEffect;
		}
		else if (cutsceneMgr != null)
		{
			character = cutsceneMgr.characters[0].GetComponent<LogicPlayer>();
			camShakeEffect = cutsceneMgr.cutsceneCamera.GetComponent<CameraShakeEffect>();
		}
		
		Vector3 offset = character.transform.position - transform.position;
		
		// The squared-distance test skips the square root for balls outside the no-effect radius.
		if (offset.sqrMagnitude < noEffectDistSq && camShakeEffect != null)
		{
			float dist = offset.magnitude;
			
			// Example: distMaxEffect 2, distNoEffect 10 and distance 6 give intensity 0.5 of
			// maxIntensity; distances of 2 or less shake at full strength.
			float intensity = 1f - Mathf.Clamp01((dist - shakeInfo.distMaxEffect)/(shakeInfo.distNoEffect - shakeInfo.distMaxEffect));
			
			float cappedIntensity = intensity * shakeInfo.maxIntensity;
			
			CameraShakeEffect.ShakeConfig newConfig = new CameraShakeEffect.ShakeConfig(shakeInfo.duration, shakeInfo.fadeTime, cappedIntensity);
			
			camShakeEffect.AddShakeInfo(newConfig);
		}
	}
	
	protected void CheckBounceParticles(Vector2 bouncePos, Surface surface)
	{
		if (bounceFXPool != null)
		{
			GameObject obj = bounceFXPool.Pop();
			
			// Detached from any parent and placed at the ball's depth, so the effect stays where
			// the bounce happened.
			obj.transform.parent = null;
			obj.transform.position = new Vector3(bouncePos.x, bouncePos.y, transform.position.z);
			obj.transform.rotation = Quaternion.identity;
			
			PooledParticleFX pooledFXScript = obj.GetComponent<PooledParticleFX>();
			if (pooledFXScript != null)
			{
				pooledFXScript.PlayFX(surface);
			}
		}
	}
	
	protected virtual void CreateDeathFX()
	{
		// Death FX
		EnemiesManager eMgr = ObjectTracker.GetObject<EnemiesManager>();
		
		// Big balls animations
		if (eMgr != null)
		{
			GameObject animObj = eMgr.CreateDeathFX(type, size);
			
			if (animObj != null)
			{			
				animObj.transform.parent = null;
				animObj.transform.position = transform.position;
				animObj.transform.rotation = Quaternion.identity;
			}
		}
		
		// Death particles
		BallsFXParticlesSystem ballsParticlesSys = ObjectTracker.GetObject<BallsFXParticlesSystem>();
		
		if (ballsParticlesSys != null)
		{
			float deathPartsSpeed = radius * deathPartsSpeedFactor;
			ballsParticlesSys.AddParticlesInCircle(numDeathParts, transform.position, radius, deathPartsCol, deathPartsSpeed);
		}
		
		// The slow-down only runs for a positive duration and a time scale in [0, 1).
		if (deathSlowDownDuration > 0.0f && deathSlowDownTimeScale >= 0.0f && deathSlowDownTimeScale < 1.0f)
		{
			TimeBendingManager.Instance.AddSlowDownTimeEvent(deathSlowDownDuration, deathSlowDownTimeScale);
		}
	}
	
	private void OnPlayerRespawned(LogicPlayer player)
	{
		// This resets position and velocity (rightward, no vertical speed) but leaves the
		// lifecycle state untouched.
		if (returnToInitialPosOnPlayerRespawn)
		{
			transform.position = initialPos;
			vel = new Vector2(horiztonalSpeed, 0.0f);
		}
	}
	
	private void OnPlayerEntersTrigger()
	{
		// Only a waiting ball reacts, so repeated trigger entries after growth has started are
		// ignored.
		if (ballState == BaseBallState.WaitingCreation)
		{
			ballState = BaseBallState.InCreation;
			transform.localScale = new Vector3(0f, 0f, 0f);
			stateTimer = 0f;
		}
	}
}
