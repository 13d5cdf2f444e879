/*
 * A pooled pickup that travels along its speed vector. Each frame it box-casts ahead. If a
 * LogicPlayer is among the hits, it applies its effect by type, raises an event and returns to the
 * pool. It also releases itself after duration seconds, or when its collider center leaves the
 * LevelManager bounds, and it blinks during its last timeToEndToStartBlinking seconds. The static
 * properties choose long or default effect values from the story-mode upgrade flags in
 * GameSetupInfo.
 */
using UnityEngine;

public class PowerUp : PooledObject {
	
	public const float DefaultSlowDownTimeDuration = 5.0f;
	public const float DefaultSlowDownTimeMultiplier = 0.5f;
	public const float DefaultStopTimeDuration = 3.0f;
	public const float DefaultDestroyBallsRadius = 35.0f;
	public const float DefaultMaxShieldDuration = 30.0f;
	
	public const float DoubleHookDuration = 3600.0f; // 1h so it's essentially forever
	
	public const float LongSlowDownTimeDuration = 7.0f;
	public const float LongSlowDownTimeMultiplier = 0.35f;
	public const float LongStopTimeDuration = 5.0f;
	public const float LongMaxShieldDuration = 3600.0f; // 1h so it's essentially forever
	
	public const float BigDestroyBallsRadius = 45.0f;
	
	public static float SlowDownTimeDuration {
		get {
			// The flag is read on every access, so a changed upgrade applies at the next use.
			bool useLongVal = GameSetupInfo.Instance.userInfo.storyModeInfo.LongSlowDownPowerUps;
			return useLongVal ? LongSlowDownTimeDuration :
						DefaultSlowDownTimeDuration;
		}
	}
	
	public static float SlowDownTimeMultiplier {
		get {
			bool useLongVal = GameSetupInfo.Instance.userInfo.storyModeInfo.LongSlowDownPowerUps;
			return useLongVal ? LongSlowDownTimeMultiplier :
						DefaultSlowDownTimeMultiplier;
		}
	}
	
	public static float StopTimeDuration {
		get {
			bool useLongVal = GameSetupInfo.Instance.userInfo.storyModeInfo.LongStopTimePowerUps;
			return useLongVal ? LongStopTimeDuration : 
						DefaultStopTimeDuration;
		}
	}
	
	public PowerUpType type;

	public Vector2 speed = new Vector2(0, -50);
	public float duration = 15;
	public float timeToEndToStartBlinking = 5.0f;
	public float blinkPeriod = 0.5f;

	protected bool initialized = false;
	protected GameManager gameMgr;
	protected float timer = 0.0f;
	protected Renderer powerUpVisuals;
	
	protected Vector2 boxSize = new Vector2(1.0f, 1.0f);
	protected Vector2 boxCenter = new Vector2(0.0f, 0.0f);
	/// <summary>
	/// Fixed buffer for the non-allocating box cast; hits beyond four are not recorded.
	/// </summary>
	protected RaycastHit2D[] hits = new RaycastHit2D[4];
	/// <summary>
	/// Covers every layer until Init narrows it to the four named layers.
	/// </summary>
	protected int colMask = int.MaxValue;
	
	public bool Initialized {
		get { return initialized; }
	}
	
	void Start () {
		Init();
	}
	
	// Update is called once per frame
	void Update () {
		
		float dt = Time.deltaTime;
		DoUpdate(dt);
	}
	
	protected virtual void Init() {
		
		if (initialized) {
			return;
		}
		
		gameMgr = FindObjectOfType<GameManager>();
		
		powerUpVisuals = GetComponentInChildren<Renderer>();
		
		// Passing true also finds an inactive collider, so its size and offset still set the cast
		// box.
		BoxCollider2D boxCol = gameObject.GetComponentInChildren<BoxCollider2D>(true);
		boxSize = boxCol.size;
		boxCenter = boxCol.offset;
		colMask = LayerMask.GetMask(new string[] { "Default", "Players", "Platforms", "RespawningPlayers" });
		
		initialized = true;
	}
	
	public override void Reset() {
		base.Reset();
		// Restarting the timer gives a reused instance its full lifetime and clears the blinking
		// phase.
		timer = 0;
		
		// Under the bigger-dynamite upgrade, only the dotted indicator square is resized here, to
		// 90 by 90.
		if (type == PowerUpType.DestroyAllBalls &&
		    GameSetupInfo.Instance.userInfo.storyModeInfo.BiggerDynamiteArea) {
			
			DottedLineSquare dottedLineSquare = GetComponentInChildren<DottedLineSquare>(true);
			if (dottedLineSquare != null) {
				dottedLineSquare.size = new Vector2(90.0f, 90.0f);
			}
		}
	}

	protected virtual void DoUpdate(float dt) {
		timer += dt;
		UpdateMovement(dt);
		UpdateBlinking();
		
		if (timer >= duration) {
			Release();
		}
	}
	
	private void UpdateMovement(float dt) {
		
		// With zero frame time the cast is skipped, so nothing moves or gets collected while time
		// is stopped.
		if (dt == 0) {
			return;
		}
		
		// The cast accepts colliders within 25 units of the object's z on either side.
		float fromZ = transform.position.z - 25.0f;
		float toZ = fromZ + 50.0f;
		// The cast uses the collider center, not the transform. The offset is removed again when
		// the position is written back.
		Vector2 currCenter = new Vector2(transform.position.x, transform.position.y) + boxCenter;
		
		Vector2 speedDir = speed.normalized;
		float wantedDistTraveled = speed.magnitude * dt;
		int numHits = Physics2D.BoxCastNonAlloc(currCenter, boxSize, 0, speedDir, hits, wantedDistTraveled, 
									  colMask, fromZ, toZ);
		if (numHits > 0) {		
			// Travel is cut to the first hit's distance, so the pickup stops at a surface instead
			// of passing through it.
			wantedDistTraveled = hits[0].distance;
			for (int i = 0; i < numHits; i++) {
				LogicPlayer player = hits[i].collider.GetComponent<LogicPlayer>();
				// The first player among the hits collects the power-up, which is then released and
				// moves no more.
				if (player != null) {
					PlayerAcquiredPowerUp(player);
					return;
				}
			}
		}
		currCenter += wantedDistTraveled * speedDir;
		
		transform.position = new Vector3(currCenter.x - boxCenter.x, 
										currCenter.y - boxCenter.y, 
										transform.position.z);
				
		LevelManager levelMgr = ObjectTracker.GetObject<LevelManager>();
		Vector2 boundsMin = levelMgr.boundsMin;
		Vector2 boundsMax = levelMgr.boundsMax;
		// Bounds are tested on the collider center. With default bounds, a center at y = -0.1 is
		// released.
		if (currCenter.x < boundsMin.x || currCenter.x > boundsMax.x ||
			currCenter.y < boundsMin.y || currCenter.y > boundsMax.y) {
			
			DestroyObj();
		}
	}
	
	private void UpdateBlinking() {
		bool showThis = true;
		// Blinking starts at duration - timeToEndToStartBlinking, which is 10 seconds with the
		// defaults. Rounding blinkingTime / blinkPeriod * 2 counts half periods and odd counts
		// show the visuals. With a 0.5 period, at 0.3 s in, round(1.2) = 1 so it is shown; at 0.5
		// s, round(2) = 2 so it is hidden.
		if (timer > duration - timeToEndToStartBlinking) {
			float blinkingTime = timer - (duration - timeToEndToStartBlinking);
			int halfPeriodCount = Mathf.RoundToInt(blinkingTime / blinkPeriod * 2);
			int halfPeriod = halfPeriodCount % 2;
			showThis = halfPeriod != 0;
		}
		
		powerUpVisuals.enabled = showThis;
	}
	
	private void DestroyObj() {
		Release();
	}
	
	private void PlayerAcquiredPowerUp(LogicPlayer player) {
		switch (type) {
		case PowerUpType.ExtraLife:
			GiveExtraLife(player);
			break;
		case PowerUpType.Shield:
			GiveShield(player);
			break;
		case PowerUpType.SlowDownTime:
			GiveSlowDownTime(player);
			break;
		case PowerUpType.StopTime:
			GiveStopTime(player);
			break;
		case PowerUpType.DestroyAllBalls:
			GiveDestroyAllBalls(player);
			break;
		case PowerUpType.DoubleHook:
			GiveDoubleHook(player);
			break;
		default:
			DebugUtils.Assert(false, "Unknown power-up type " + type+ 
				". If you change the power-up types remember to change this method too!");
			break;
		}
		
		// The event is skipped when no GameEventsSystem instance exists.
		GameEventsSystem eventsSystem = GameEventsSystem.Instance;
		if (eventsSystem != null) {
			eventsSystem.TriggerPowerUpAcquiredEvent(type);
		}
		
		// Releasing after the effect returns this object to its pool.
		DestroyObj();
	}
	
	private void GiveExtraLife(LogicPlayer player) {
		player.Health.AddLife();
	}
	
	private void GiveShield(LogicPlayer player) {
		player.StartShield();
	}
	
	private void GiveSlowDownTime(LogicPlayer player) {
		gameMgr.StartPowerUp(PowerUpType.SlowDownTime, player);
	}
	
	private void GiveStopTime(LogicPlayer player) {
		gameMgr.StartPowerUp(PowerUpType.StopTime, player);
	}
	
	private void GiveDestroyAllBalls(LogicPlayer player) {
		// Balls are destroyed around the collecting player's position, not the pickup's.
		gameMgr.DestroyNearbyBalls(player.transform.position);
	}
	
	private void GiveDoubleHook(LogicPlayer player) {
		player.StartDoubleHook();
	}
}
