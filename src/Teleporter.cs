/*
 * A paired teleporter. While a Normal player on its plane stands in the trigger and pushes up
 * harder than 0.8, it starts its own sequence and its otherEnd's. Both ends play InitTeleportation
 * forward and then in reverse. The sending end walks the player to playerPos and eases ball and
 * effect time from 1 to 0. The receiving end, on reversing, snaps the player to its own playerPos,
 * resets the camera and moves the player onto its plane. Each end then returns to Idle, ending the
 * cutscene and resetting time scales.
 */
#define DEBUG
using UnityEngine;

public class Teleporter : MonoBehaviour {

	public const float TimeSinceLastPlayerInTriggerToHide = 0.2f;
	public const float MinMovYInputToTeleport = 0.8f;
	public enum TeleporterState {
		Idle,
		
		StartingTeleportation,
		FinishingTeleportation,
		
		Count
	}

	public Teleporter otherEnd;
	public Transform playerPos;

	public GameObject message;
	public float maxTimeToGetToPlayerPos = 0.25f;

	public bool forceInvertGravityInTeleporter;
	
	public float timeToStopBalls = 0.5f;
	public InterpolationType timeStopInterpType;
	
	private Animation animComp;
	private LogicPlayer player;
	private bool isTeleportationEnd;

	private TeleporterState state = TeleporterState.Idle;
	public TeleporterState State { get { return state; } }
	private float timer = 0;
	
	private TimedFloatInterpolator ballTimeInterpolator;
	
	/// <summary>
	/// Starts above the 0.2 threshold, so the prompt begins hidden and no player counts as in
	/// range.
	/// </summary>
	private float timeSinceLastPlayerInTrigger = 1;
	
	// Use this for initialization
	void Start () {
		
		animComp = GetComponent<Animation>();
		
		ballTimeInterpolator = new TimedFloatInterpolator(timeStopInterpType);
		
		StartIdle();
	}
	
	// Update is called once per frame
	void Update () {

		float dt = Time.deltaTime;
		switch (state) {
		case TeleporterState.Idle:
			UpdateIdle(dt);
			break;
		case TeleporterState.StartingTeleportation:
			UpdateStartingTeleportation(dt);
			break;
		case TeleporterState.FinishingTeleportation:
			UpdateFinishingTeleportation(dt);
			break;
		default:
			DebugUtils.Assert(false, "Unknown teleportation state: " + state);
			break;
		}
		
		timeSinceLastPlayerInTrigger += dt;
		// The prompt shows only while a trigger report arrived within the last 0.2 seconds.
		bool showMsg = timeSinceLastPlayerInTrigger < TimeSinceLastPlayerInTriggerToHide;
		message.SetActive(showMsg);
	}
	
	public void OnTriggerStay2D(Collider2D col) {
		LogicPlayer p = col.GetComponent<LogicPlayer>();
		// Hooked players are ignored, and so are reports while a sequence runs. The stored player
		// stays set after leaving the trigger, so UpdateIdle also checks the timer.
		if (p != null && p.State != LogicPlayer.PlayerState.Hooked &&
		    state == TeleporterState.Idle && BackgroundController.OnSamePlane(transform, p.transform)) {
			this.timeSinceLastPlayerInTrigger = 0;
			this.player = p;
		}
	}
	
	public void TeleportPlayer(LogicPlayer player) {
		TeleportPlayer(player, false);
	}
	
	public void TeleportPlayer(LogicPlayer player, bool isTeleportEnd) {
		// isTeleportEnd bypasses the Idle check so the receiving end always starts. Only the
		// sender calls otherEnd, passing true, so the call never bounces back.
		if (state == TeleporterState.Idle || isTeleportEnd) {
			this.player = player;
			this.isTeleportationEnd = isTeleportEnd;
			
			StartTeleportation();
			if (!isTeleportEnd) {
				otherEnd.TeleportPlayer(player, true);
			}
		}
	}
	
	private void StartIdle() {
		state = TeleporterState.Idle;
		timer = 0;
		
		// Ends the cutscene for whichever player this end held. Both ends reach this when their
		// reverse animation finishes.
		if (player != null) {
			player.EndCutscene();
		}
		player = null;
		
		animComp.Play("Idle");
		animComp.wrapMode = WrapMode.Loop;
		
		GameManager gameMgr = ObjectTracker.GetObject<GameManager>();
		if (gameMgr != null) {
			gameMgr.ResetBallTimeScale();
			gameMgr.ResetFXTimeScale();
		}
	}
	
	private void StartTeleportation() {
		state = TeleporterState.StartingTeleportation;
		timer = 0;

		AnimationState animState = animComp["InitTeleportation"];
		animState.time = 0;
		animState.speed = 1;
		animComp.wrapMode = WrapMode.Once;
		animComp.Play("InitTeleportation");
		
		if (!isTeleportationEnd) {
			player.StartCutscene();
			player.MoveToPosition(playerPos.position, OnPlayerReachedPosition);
			player.ForceInvertGravity(forceInvertGravityInTeleporter);
			// Ball and effect time go from 1 to 0 over timeToStopBalls seconds, and stay there
			// until StartIdle resets them.
			ballTimeInterpolator.Init(1, 0, timeToStopBalls);
		}
	}
	
	private void StartFinishingTeleportation() {
		state = TeleporterState.FinishingTeleportation;
		timer = 0;

		AnimationState animState = animComp["InitTeleportation"];
		// The negative speed plays the same clip backwards.
		animState.time = 1;
		animState.speed = -1;
		animComp.wrapMode = WrapMode.Once;
		animComp.Play("InitTeleportation");

		if (isTeleportationEnd) {
			// The player is placed directly at this end's playerPos, and MoveToPosition then
			// targets the same spot.
			player.transform.position = playerPos.position;
			player.MoveToPosition(playerPos.position, OnPlayerReachedPosition);
			GameManager gameMgr = ObjectTracker.GetObject<GameManager>();
			if (gameMgr != null) {
				gameMgr.GameCam.ResetToPlayer();
			}
			
			BackgroundController.MoveToSamePlane(player.transform, transform);
		}
	}
	
	private void UpdateIdle(float dt) {
		// check if sending out
		bool playerInTrigger = player != null && timeSinceLastPlayerInTrigger < TimeSinceLastPlayerInTriggerToHide;
		// Teleports only when the player is in Normal and pushes up harder than 0.8.
		if (playerInTrigger && player.State == LogicPlayer.PlayerState.Normal) {
		
			if (player.Inputs.Movement.y > MinMovYInputToTeleport) {
				TeleportPlayer(player);
			}
		}	
	}
	
	private void UpdateStartingTeleportation(float dt) {
		timer += dt;
		
		if (ballTimeInterpolator.Active) {
			float t = ballTimeInterpolator.Update(dt);		
			GameManager gameMgr = ObjectTracker.GetObject<GameManager>();
			if (gameMgr != null) {
				gameMgr.SetBallTimeScale(t);
				gameMgr.SetFXTimeScale(t);
			}
		}
		
		if (!isTeleportationEnd) {
			// If the walk has not finished within maxTimeToGetToPlayerPos, the player is placed at
			// playerPos every frame from then on.
			if (timer >= maxTimeToGetToPlayerPos) {
				player.transform.position = playerPos.position;
			}
			
			player.ForceInvertGravity(forceInvertGravityInTeleporter);
		}
		if (!animComp.isPlaying) {
			StartFinishingTeleportation();
		}
	}
	
	private void UpdateFinishingTeleportation(float dt) {
		timer += dt;
		
		if (isTeleportationEnd) {
			player.ForceInvertGravity(forceInvertGravityInTeleporter);
			player.transform.position = playerPos.position;
		}
		
		if (!animComp.isPlaying) {
			if (isTeleportationEnd) {
				// Only the receiving end lifts the forced gravity, just before returning to Idle.
				player.ForceInvertGravity(false);
			}
			
			StartIdle();
		}
	}
	
	private void OnPlayerReachedPosition(LogicPlayer player) {
	}
}
