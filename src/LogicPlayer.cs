/*
 * Controls a Unity 2D player character: its state, hook weapons, magnet aiming, boots, shield,
 * double hook and the effects tied to them. Update advances a PlayerStateMachine and then counts
 * down the shield and double-hook timers and plays any queued landing effect. Update does not call
 * the movement, weapon, magnet-hook, hooked-weapon or boots updates; they are called from outside
 * this class. Init must run before anything else, because it caches the components, builds the
 * state machine and subscribes to the controller's jump and landing events; Start calls it with
 * player 0's setup if nothing has yet. Fired hooks are popped from WeaponsMgr pools, kept in
 * activeHooks, and removed again through the OnHookDestroyed callback given to each hook.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;


public class LogicPlayer : MonoBehaviour
{
    // Public constants
    public const float MagnetDistanceFactor = 1.0f;
    /// <summary>
    /// Weights the angle difference, in radians, when FindAttractingMagnet scores a magnet, while
    /// MagnetDistanceFactor weights the distance in world units. A magnet 0.1 rad off the aim and
    /// 10 units away scores 171.88734 * 0.1 + 10 ≈ 27.2, so a small angular error counts for as
    /// much as many units of distance.
    /// </summary>
    public const float MagnetAngleFactor = 171.88734f;
    //
    // PlayerState
    //
    public enum PlayerState
    {
        Normal,             // Player not doing anything. It can do stuff and be hurt.
        PreparingShot,      // Player has tapped on the screen to prepare a shot.
        Hooked,             // Player is hooked, it can't shoot, and depends on the type of hook.
        InCutscene,         // Player state for cutscenes. Normal player actions are not allowed.
        Dying,              // Player is Dying (it is immediately kicked and waits until it's completely
                            //  off-screen to do the death animation and respawning).
        Dead,               // In case the player enters this state it will no longer update.
        Recovering,         // Player can't be hurt again in this state and only goes back to normal when the
                            // recovering time finishes.
        Count
    }

	//
	// HookTypeShooting
	//
	public enum HookTypeShooting
	{
		NotShooting,
		NormalHook,
		MagnetHook,
		Count
	}

	// Public variables
	public Transform weapon;
	public GameObject hitFXPrefab;
	public GameObject stepFXPrefab;
	public GameObject landFXPrefab;
	public Transform shield;
	public AudioClip collectCoinSound;
	public AudioClip jumpSound;
	public AudioClip landSound;
	public AudioClip bootsAboutToEnd;
	public AudioClip itemNotAvailableSound;
	public GameObject deathPrefab;
	/// <summary>
	/// Local position that UpdateWeapon and UpdateHookedWeapon give the weapon at the start of each
	/// call, before any aiming offset is applied.
	/// </summary>
	public Vector3 weaponAnchorPoint = new Vector3(0.0f, 4.0f);
	/// <summary>
	/// Seconds the prepare input must be held before UpdateWeapon switches to PreparingShot and
	/// starts aiming. ShootHook also compares the hold time and TimeInAir against it to decide
	/// whether to read the stick direction.
	/// </summary>
	public float timePreparingShotForDir = 0.2f;
	/// <summary>
	/// Read by UpdateFlashingCharacter: during the last second before this time the flashing rate
	/// doubles.
	/// </summary>
	public float timeRecoveringAfterHit = 3.0f;
	public float alphaWhenRecovering = 0.35f;
	public float timeToChargeElectricHook = 0.5f;
	/// <summary>
	/// Read only through MaxHooksActive, and only while Hook or DoubleHook is selected.
	/// StartDoubleHook raises it to 2 or 3 and StopDoubleHook sets it back to 1.
	/// </summary>
	public int maxHooksActive = 1;
	/// <summary>
	/// Radius around Center in which FindAttractingMagnet asks MagnetsManager for candidate
	/// magnets.
	/// </summary>
	public float maxMagnetSearchDist = 40.0f;
	/// <summary>
	/// In degrees. It is converted to radians and compared with the angle difference of the
	/// best-scoring magnet.
	/// </summary>
	public float maxAngleOffsetToSelectMagnet = 45.0f;
	public float minSpeedToChangeDirection = 0.1f;
	public float minSpeedToTriggerStepFX = 25.0f;
	public float minTimeBetweenStepFX = 0.1f;
	/// <summary>
	/// A player in the air can grab a ladder only after this many seconds airborne, so a jump that
	/// starts on a ladder does not snap straight back onto it.
	/// </summary>
	public float minTimeSinceJumpToGrabLadder = 0.5f;
	/// <summary>
	/// With the defaults, full energy (1.0) drains in 4 seconds of boots use, and refilling from 0
	/// at energyRechargeRate takes 10 seconds of CanJump time.
	/// </summary>
	public float bootsEnergyPerSec = 0.25f;
	public float energyRechargeRate = 0.1f;
	public float timeToStartFlashingShield = 3.0f;
	/// <summary>
	/// The warning sound plays once per activation, when energy first falls below this value.
	/// </summary>
	public float energyValToPlayBootsSound = 0.25f;
	/// <summary>
	/// Minimum gap between "item not available" sounds, so holding a disabled input does not play
	/// the sound every frame.
	/// </summary>
	public float minTimeSinceLastWrongSound = 0.25f;

	// Private variables
	private CharacterController2D charController;
	private Animator animator;
	private SpriteRenderer spriteRenderer;
	private Collider2D col;
	private Health health;
	private bool initialized;
	private PlayerStateMachine stateMachine;
	/// <summary>
	/// Shared by UpdateWeapon and UpdateMagnetHook. A positive value means a prepare input was held
	/// on an earlier frame, so a frame where the input is no longer held counts as a release and
	/// fires.
	/// </summary>
	private float timePreparingShot;
	/// <summary>
	/// While true, LateUpdate copies spriteColor onto the sprite every frame.
	/// </summary>
	private bool isFlashing;
	private WeaponType selectedWeapon;
	private SpriteRenderer weaponSpriteRenderer;
	/// <summary>
	/// Weapon sorting order minus player sorting order, taken in Init. For example, weapon order 5
	/// and player order 3 store 2. It is restored after aiming, which sets the weapon 10 below the
	/// player.
	/// </summary>
	private int defaultWeaponOrder;
	private IGrapplingHook attachedHook;
	/// <summary>
	/// Records which kind of aim is in progress. UpdateWeapon returns early during a magnet aim,
	/// and UpdateMagnetHook drops out during a normal aim, so the two aims cannot run together.
	/// </summary>
	private HookTypeShooting shootingHookType;
	/// <summary>
	/// The highlighted magnet. It is always unfocused before it is replaced or cleared, so at most
	/// one magnet shows focus.
	/// </summary>
	private BaseMagnet focusedMagnet;
	private GameObjectPool hitFXPool;
	private float stepFXTimer;
	/// <summary>
	/// Set by the landing event and used once on the next Update.
	/// </summary>
	private bool triggerLandingFXNextUpdate;
	private GameObjectPool stepFXPool;
	private GameObjectPool landFXPool;
	private InputController inputController;
	private int coinsCollected;
	private bool bootsActive;
	private float energy;
	private bool bootsAboutToEndSoundPlayed;
	private bool shieldActive;
	private float shieldTimer;
	private bool doubleHookActive;
	private float doubleHookTimer;
	private GameObjectPool deathSpritesPool;
	private float timeSinceLastWrongSound;
	private SFXItem bootsAboutToEndSFXItem;
	/// <summary>
	/// Stays -1 until Init assigns the real index.
	/// </summary>
	private int playerIndex = -1;
	/// <summary>
	/// Alpha chosen by UpdateFlashingCharacter and applied to the sprite in LateUpdate.
	/// </summary>
	private Color spriteColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	private Quaternion weaponDefaultRot = Quaternion.identity;
	private Vector3 weaponDefaultPos = new Vector3(0.0f, 0.0f, 0.0f);
	/// <summary>
	/// Can hold hooks whose game objects are no longer active. UpdateWeapon and UpdateMagnetHook
	/// remove those before checking capacity.
	/// </summary>
	private List<Hook> activeHooks = new List<Hook>();
	/// <summary>
	/// Only its sign is used, to choose which way the character faces. It keeps the last value
	/// while stick input is below minSpeedToChangeDirection.
	/// </summary>
	private float lastXDirection = 1.0f;
	private bool shootingEnabled = true;
	private bool grapplingHookEnabled = true;
	private bool bootsEnabled = true;
	/// <summary>
	/// Reusable buffer that MagnetsManager fills by ref on each search, so no new list is allocated
	/// per frame.
	/// </summary>
	private List<BaseMagnet> magnets = new List<BaseMagnet>();

	// Accessors
	public bool Initialized {
		get { return initialized; }
	}

	public CharacterController2D CharController {
		get { return charController; }
	}

	public Animator Animator {
		get { return animator; }
	}

	public Health Health {
		get { return health; }
	}

	public SpriteRenderer SpriteRender {
		get { return spriteRenderer; }
	}

	public SpriteRenderer WeaponSpriteRenderer {
		get { return weaponSpriteRenderer; }
	}

	public Collider2D Col {
		get { return col; }
	}

	public int PlayerIndex {
		get { return playerIndex; }
	}

	public Vector2 Pos {
		// Drops the z component of the transform position.
		get { return transform.position; }
	}

	public Vector3 Center {
		get { return col.bounds.center; }
		// Moves the transform so that the collider's bounds center lands on value. For example, if
		// the center is 1 unit above the pivot, setting (5,5) puts the transform at (5,4).
		set {
			Vector3 diff = col.bounds.center - transform.position;
			transform.position = value - diff;
		}
	}

	public WeaponType SelectedWeapon {
		get { return selectedWeapon; }
	}

	public IGrapplingHook AttachedHook {
		get { return attachedHook; }
	}

	// Current state of the player.
	public PlayerState State {
		get { return stateMachine.CurrState; }
	}

	// Queries if the player is in any state that allows shooting.
	public bool CanFire {
		// Hooked, InCutscene, Dying and Dead are excluded, so no new hook can be fired while
		// hanging from one.
		get { 
			return (State == PlayerState.Normal ||
		        	State == PlayerState.PreparingShot ||
		        	State == PlayerState.Recovering);
		}
	}

	// Queries if the player is in any state that allows it to die
	// (we dont want you to be able to die while dying, for example, or while flashing).
	public bool CanDie {
		get { 
			return (State != PlayerState.Recovering &&
		        	State != PlayerState.Dying &&
		        	State != PlayerState.Dead);
		}
	}

	// Queries if the player is in any state that allows it to change the look ahead value
	public bool CanLookAhead {
		get { 
			bool validStates = (State == PlayerState.Normal ||
			                    State == PlayerState.PreparingShot ||
			                    State == PlayerState.Recovering);
			bool charCtrlState = charController.State == CharacterController2D.CharState.Normal;
			return validStates && charCtrlState;
		}
	}

	// Can shoot hooks (it only affects the player controls that fire the hook, there
	// are other ways to use the hooks).
	public bool ShootingEnabled {
		get { return shootingEnabled; }
		set { shootingEnabled = value; }
	}

	// Magnetic hook enabled.
	public bool GrapplingHookEnabled {
		get { return grapplingHookEnabled; }
		set { grapplingHookEnabled = value; }
	}

	// Boots enabled.
	public bool BootsEnabled {
		get { return bootsEnabled; }
		set {
			bootsEnabled = value;
			// Keeps the animator's WithBoots flag in step with the field. The animator is set up
			// in Init, so Init must have run first.
			animator.SetBool("WithBoots", bootsEnabled);
		}
	}

	// Boots Enabled? (note that you need energy tooo => see Energy value)
	public bool BootsActive {
		get { return bootsActive; }
		set { bootsActive = value; }
	}

	// Energy [0.0, 1.0]
	public float Energy {
		get { return energy; }
		set { energy = value; }
	}

	// Has the player the shield?
	public bool ShieldActive {
		get { return shieldActive; }
	}

	// Input controller
	internal InputController Inputs {
		get { return inputController; }
	}

	// Max number of hooks (usually 1 but if the player has the double hook (i.e. 
	// this.selectedWeapon == DoubleHook) it will be more.
	public int MaxHooksActive {
		// Any other weapon, such as ElectricHook, gets 1 even while the double-hook power-up has
		// raised maxHooksActive.
		get {
			if (this.selectedWeapon == WeaponType.Hook || this.selectedWeapon == WeaponType.DoubleHook)
				return maxHooksActive;
			return 1;
		}
	}

	//
	// MonoBehaviour interface
	//
	private void Start() {
        if (!initialized)
        {
            // Game objects are created the first time to try to be more consistent with Rewired
            // initialization order (it should be done in Awake but it is a bit problematic
            // due to Init being called by BrothersCharSelector in IntroMenu).
            PlayerSetupInfo playerInfo = GameSetupInfo.Instance.players[0];
            // Falls back to default setup values when slot 0 is empty.
            if (playerInfo == null) playerInfo = new PlayerSetupInfo();
            Init(playerInfo, 0, false);
        }
	}

	private void Update() {
		float dt = Time.deltaTime;
		this.timeSinceLastWrongSound += dt;
		// The state machine runs first, so states see this frame's shield and double-hook timers
		// before they count down.
		this.stateMachine.Update(dt);
		UpdateShield(dt);
		UpdateDoubleHook(dt);
		UpdateFX(dt);
	}

	private void LateUpdate()
	{
		// Runs after Update and after animation, so the alpha picked by UpdateFlashingCharacter is
		// what gets drawn.
		if(isFlashing)
			spriteRenderer.color = spriteColor;
	}

	//
	// Public methods
	//

	// Init character.
	public void Init(PlayerSetupInfo playerInfo, int playerIndex, bool forceUpdate) {
		// When forceUpdate is true, an already initialized player is set up again: components are
		// re-cached, pools are rebuilt, and energy, boots and gravity are reset.
		if (initialized && !forceUpdate) return; // Already initialized don't do anything
		this.charController = GetComponent<CharacterController2D>();
		this.animator = GetComponent<Animator>();
		this.col = GetComponent<Collider2D>();
		this.spriteRenderer = GetComponent<SpriteRenderer>();
		// Health is found scene-wide rather than on this object. The lives check in
		// StartKnockDownSequence reads it.
		this.health = FindObjectOfType<Health>();

		// The death and hit pools are created only when their prefabs are assigned; otherwise they
		// stay null.
		if (this.deathPrefab != null)
			this.deathSpritesPool = new GameObjectPool(this.deathPrefab, 8, 8);

		if (this.hitFXPrefab != null)
			this.hitFXPool = new GameObjectPool(this.hitFXPrefab, 16, 16);
		col.enabled = true;
		// Must come after spriteRenderer is cached above, because it writes to the renderer.
		FinishFlashingCharacter();
		
		// Init rest of variables
		this.playerIndex = playerIndex;
        inputController = new InputController(playerInfo.inputType);
		// The weapon's local rotation and position, taken here, are the rest pose that
		// UpdateWeapon and UpdateMagnetHook restore after firing.
		this.weaponDefaultRot = this.weapon.localRotation;
		this.weaponSpriteRenderer = weapon.GetComponent<SpriteRenderer>();
		this.defaultWeaponOrder = weaponSpriteRenderer.sortingOrder - spriteRenderer.sortingOrder;
		this.weaponDefaultPos = weapon.localPosition;
		this.animator.SetBool("WithBoots", this.bootsEnabled);
		this.shield.gameObject.SetActive(false);
		InitFXPools();

		// Setup states
		this.stateMachine = new PlayerStateMachine(this);

		// Removed first, so a forced re-init does not add these handlers twice.
		this.charController.JumpStarted -= this.OnJumpStarted;
		this.charController.CharLanded -= this.OnCharacterLanded;
		this.charController.JumpStarted += this.OnJumpStarted;
		this.charController.CharLanded += this.OnCharacterLanded;
		// Starts with normal gravity. Boots activation in UpdateBoots is what inverts it.
		this.charController.InvertGravity(false);
		this.energy = 1.0f;
		this.bootsActive = false;
		this.bootsAboutToEndSoundPlayed = false;
		
		this.initialized = true;
	}

    /// <summary>
    /// Replaces the input controller with one for the new input type and resets it, so no input
    /// state carries over.
    /// </summary>
    public void ResetInputs(InputType inputType)
    {
        inputController = new InputController(inputType);
        inputController.Reset();
    }
	
    // Called when coin is collected.
	public void CollectCoin() {
		// Increments the local count, the story-mode money, the HUD and the game manager's count.
		// It fires the coin event only when an events system exists.
		++this.coinsCollected;
        StoryModeInfo storyMode = GameSetupInfo.Instance.userInfo.storyModeInfo;
        storyMode.AcquireCoin();
        var gameManager = ObjectTracker.GetObject<GameManager>();
        gameManager.Hud.Money = storyMode.Money;
        gameManager.CoinsCollected = gameManager.CoinsCollected + 1;
        GameEventsSystem eventSys = GameEventsSystem.Instance;
        if (eventSys != null)
            eventSys.TriggerCoinCollectedEvent();
        if (this.collectCoinSound != null)
        {
            var sfxManager = ObjectTracker.GetObject<SFXManager>();
            // The pitch is read before UpgradeCoinPitch, so this coin plays at the current pitch
            // and the next coin uses the raised one.
            float pitch = gameManager.CoinPitch;
            gameManager.UpgradeCoinPitch();
            sfxManager.PlaySound(this.collectCoinSound, 1.0f, pitch, this.transform.position, this.transform.rotation);
        }
	}

    // Cheats: adds coins!!!
    internal void CheatAddCoins(int numCoins)
    {
        // Does the same bookkeeping as CollectCoin but fires no coin event and plays no sound.
        coinsCollected += numCoins;
        StoryModeInfo storyMode = GameSetupInfo.Instance.userInfo.storyModeInfo;
        storyMode.CheatAddCoins(numCoins);
        var gameManager = ObjectTracker.GetObject<GameManager>();
        gameManager.Hud.Money = storyMode.Money;
        gameManager.CoinsCollected = (gameManager.CoinsCollected + numCoins);
    }
	
	// Called from the dead sprite to remove itself.
	public GameObject CreateDeathSpriteObject() {
		return this.deathSpritesPool.Pop();
	}

	// Called when the player enters a cutscene that will completely control the character
	// (i.e. the position).
	public void StartCutscene() {
		// Ignored while dying, dead or already in a cutscene, so calling it twice does not
		// re-enter and reset the cutscene state.
		if (State != PlayerState.Dying && State != PlayerState.Dead &&
			State != PlayerState.InCutscene) {
			stateMachine.ChangeState(PlayerState.InCutscene);
		}
	}

	// Called when the cutscene ends, the player will be put back into the normal state
	// where it can do normal stuff.
	public void EndCutscene() {
		if (State == PlayerState.InCutscene) {
			stateMachine.ChangeState(PlayerState.Normal);
		}
	}

	public void MoveToPosition(Vector2 target, MoveToPositionDelegate pointReachedCallback) {
		// Has no effect outside InCutscene. The move is carried out by the cutscene state, which
		// calls pointReachedCallback.
		if (State == PlayerState.InCutscene) {

			PlayerStateInCutscene cutsceneState = stateMachine.GetState<PlayerStateInCutscene>(PlayerState.InCutscene);
			DebugUtils.Assert(cutsceneState != null, "Unable to find the InCutscene state!");
			if (cutsceneState != null) {
				cutsceneState.MoveToPosition(target, pointReachedCallback);
			}
		}
	}

	// Called by various update methods to update the movement of the character.
	internal void UpdateMovement(float dt) {
		// Passes this frame's stick and jump input to the controller before any ladder check.
		charController.SetMovementInputs(inputController.Movement, inputController.Jump);
		if (charController.IsOverLadder) {
			// Grab ladder if the direction is pressed, just enter the ladder if we are jumping
            // (only if we don't hava boots)
            if (!this.bootsActive || !this.bootsEnabled) {
				// With boots off, a grounded player grabs by pushing the stick vertically past
				// 0.5, while an airborne one grabs only after minTimeSinceJumpToGrabLadder in the
				// air.
				if ((!charController.InAir && Mathf.Abs(inputController.Movement.y) > 0.5f) ||
					(charController.InAir && charController.TimeInAir > minTimeSinceJumpToGrabLadder)) {
                    // Prevents grabbing toward the end the player is already at. With a ladder
                    // from y=0 to y=10: pressing down at y=5 grabs, pressing down at y=0.2 does
                    // not, and pressing up at y=9.8 does not, because 9.8 is not below 9.5.
                    if ((this.Pos.y > charController.OverLadder.Bottom.y + 0.5f && inputController.Movement.y < 0.0f) ||
                        (this.Pos.y < charController.OverLadder.Top.y - 0.5f && inputController.Movement.y >= 0.0f))
                    {
						charController.GrabLadder();
					}
				}
			}
		}
        
        this.UpdateMovementAnim(dt);
	}

	public void UpdateMovementAnim(float dt) {
		// In a cutscene the player's input is not driving the character, so facing follows the
		// controller's AnimSpeed instead.
		float xAxis = (State == PlayerState.InCutscene ? charController.AnimSpeed : inputController.Movement.x);
		float speed = Mathf.Abs(xAxis);
        float maxSpeed = this.charController.maxSpeed;
		if (speed > this.minSpeedToChangeDirection) {
			this.lastXDirection = xAxis;
		}
        Vector3 scale = this.transform.localScale;
		// Keeps the magnitude of the x scale and changes only its sign, so a scaled character
		// stays the same size when it turns.
		scale.x = (this.lastXDirection >= 0.0f ? 1.0f : -1.0f) * (Mathf.Abs(scale.x));
        // The vertical scale follows the controller's GravityMultiplier, so the sprite's y scale
        // tracks the current gravity setting.
        scale.y = this.charController.GravityMultiplier;
        this.transform.localScale = scale;

		float animSpeed = Mathf.Abs(charController.AnimSpeed);
		Vector2 velocity = charController.Velocity;
		bool climbing = charController.State == CharacterController2D.CharState.OnLadder ||
			charController.State == CharacterController2D.CharState.GrabbingLadder;
 		animator.SetFloat("Speed", animSpeed);
		animator.SetFloat("VertSpeed", velocity.y);
 		animator.SetBool("Climbing", climbing);
		if (climbing) {
			// The climbing animation speed equals the vertical speed, capped at 1, so it freezes
			// when the player stands still on the ladder.
			animator.speed = Mathf.Min(Mathf.Abs(velocity.y), 1.0f);
		}
		else {
			animator.speed = 1.0f;
		}

		this.stepFXTimer += dt;
		// Takes the larger of the stick fraction times maxSpeed and the animation speed. For
		// example, a stick at 0.5 with maxSpeed 60 gives 30, which passes the default threshold of
		// 25. The timer then limits steps to one every 0.1 seconds.
		float stepSpeed = Mathf.Max(speed * maxSpeed, animSpeed);

		if (charController.Grounded && stepSpeed > minSpeedToTriggerStepFX && this.stepFXTimer >= minTimeBetweenStepFX) {
			this.TriggerStepFX();
			this.stepFXTimer = 0.0f;
		}
	}

	// Player should look right or left (used to set the direction in which double doors should be opened).
	public void PlayerLookAt(bool lookRight) {
		// Sets lastXDirection as well, so the next UpdateMovementAnim keeps this facing until the
		// stick passes the threshold.
		Vector3 scale = this.transform.localScale;
		this.lastXDirection = lookRight ? 1.0f : -1.0f;
		scale.x = this.lastXDirection * Mathf.Abs(scale.x);
		this.transform.localScale = scale;
	}

	private void InitFXPools() {
		if (this.stepFXPrefab != null)
			this.stepFXPool = new GameObjectPool(this.stepFXPrefab, 32, 128);
		if (this.landFXPrefab != null)
			this.landFXPool = new GameObjectPool(this.landFXPrefab, 4, 4);
	}

	private void UpdateFX(float dt) {
		// Consumes the flag set by OnCharacterLanded once, on the Update after the landing event.
		if (this.triggerLandingFXNextUpdate) {
			this.triggerLandingFXNextUpdate = false;
			this.TriggerLandFX();
		}
	}

	// Called to play a step sound
	public void TriggerStepFX() {
		// Only plays while grounded. A null result from Pop skips the effect.
		if (this.stepFXPool != null && charController.Grounded) {
			GameObject stepFXObj = this.stepFXPool.Pop();
			if (stepFXObj == null) return;
			// Unparented, with identity rotation and unit scale, so the effect stays where it was
			// spawned and is not mirrored by the player's negative x scale.
			stepFXObj.transform.parent = null;
			stepFXObj.transform.position = this.transform.position;
			stepFXObj.transform.rotation = Quaternion.identity;
			stepFXObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			PooledParticleFX particleFX = stepFXObj.GetComponent<PooledParticleFX>();
			particleFX.PlayFX(charController.CurrSurface);
		}
	}

	// Called to play the jump/land sound
	public void TriggerLandFX() {
		if (this.landFXPool != null && charController.Grounded) {
			GameObject landFXObj = this.landFXPool.Pop();
			if (landFXObj == null) return;
			landFXObj.transform.parent = null;
			landFXObj.transform.position = this.transform.position;
			landFXObj.transform.rotation = Quaternion.identity;
			landFXObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			PooledParticleFX particleFX = landFXObj.GetComponent<PooledParticleFX>();
			particleFX.PlayFX(charController.CurrSurface);
		}
	}

	public void PlaceHitFX(Vector3 pos, bool lookingDown, Surface surface) {
		if (this.hitFXPool != null) {
			// An effect for a hit that faces down is rotated 180 degrees.
			float rot = (lookingDown ? 180.0f : 0.0f);
			GameObject hitFXObj = this.hitFXPool.Pop();
			if (hitFXObj == null) return;
			hitFXObj.transform.parent = null;
			hitFXObj.transform.position = pos;
			hitFXObj.transform.rotation = Quaternion.identity;
			hitFXObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			PooledParticleFX particleFX = hitFXObj.GetComponent<PooledParticleFX>();
			particleFX.PlayFX(surface, rot);
		}
	}

	// Called when the character gets hit by enemy.
	public void OnHitByBall(Ball ball) {
        CutsceneManager cm = ObjectTracker.GetObject<CutsceneManager>();
        // The CutsceneManager can block deaths. When no CutsceneManager exists, the hit always
        // goes through.
        if (cm != null && !cm.dyingAllowed)
        {
            // If the character can't die right now then ignore it
            return;
        }
		StartKnockDownSequence(ball);
	}
	
	public void OnTouchedSpikey() {
        if (CanDie)
        {
		    // Spikes pass no ball, so a knock-down from them takes 1 life.
		    StartKnockDownSequence(null);
        }
	}

    public void KillPlayer()
    {
        StartDeathSequence();
    }

    public void KillPlayer(float deathTime)
    {
        // deathTime becomes the maximum dying time given to the Dying state.
        StartDeathSequence(deathTime);
    }

	// Called to start the dying sequence.
	public void StartKnockDownSequence(Ball ball) {
		// Releases any attached hook first, so the player is no longer hanging when the shield or
		// dying logic runs.
		if (this.attachedHook != null) {
			this.attachedHook.ReleaseHook(false);
		}

		// A shield absorbs the hit: it is removed and the player goes to Recovering instead of
		// Dying.
		if(shieldActive)
		{
			RemoveShield();
            if (ball != null && GameSetupInfo.Instance.userInfo.storyModeInfo.MoreEffectiveShield)
            {
                // With the MoreEffectiveShield upgrade, the ball is also hit, with null passed in
                // place of a hook.
                ball.HitHook(null);
            }
			this.stateMachine.ChangeState(PlayerState.Recovering);
		}
		else
		{
			PlayerStateDying dyingState = stateMachine.GetState<PlayerStateDying>(LogicPlayer.PlayerState.Dying);
            DebugUtils.Assert(dyingState != null, "Unable to find the InCutscene state!");
            if (dyingState != null)
            {
                // Slow motion is used only when the hit is not fatal. For example, a ball taking 1
                // life with 3 left gives slow motion, but a ball taking 3 with 3 left does not.
                int livesToRemove = (ball != null ? ball.livesTakenOnHit : 1);
                dyingState.NumLivesToRemove = livesToRemove;
                bool slowMotion = livesToRemove < this.health.LivesLeft;
                dyingState.StartDeathSequence(1.0f, slowMotion);
            }
        }
	}

	// Called to start the dying sequence.
	public void StartDeathSequence() {
        this.StartDeathSequence(1.0f);
	}

	// Called to start the dying sequence.
	public void StartDeathSequence(float maxDyingTime) {
		// Disable ball hook spring (if active)
		for (int i = 0; i < this.activeHooks.Count; ++i) {
			// Only magnet hooks are released here, with true passed to ReleaseHook; other active
			// hooks are left alone.
			MagnetHook magHook = this.activeHooks[i] as MagnetHook;
			if (magHook != null) {
				magHook.ReleaseHook(true);
			}
		}

		PlayerStateDying dyingState = stateMachine.GetState<PlayerStateDying>(LogicPlayer.PlayerState.Dying);
		DebugUtils.Assert(dyingState != null, "Unable to find the InCutscene state!");
		if (dyingState != null) {
            dyingState.StartDeathSequence(maxDyingTime, false);
		}
	}

	// Called when the countdown to respawn finishes.
	public void RespawnPlayer() {
        GameManager gameManager = ObjectTracker.GetObject<GameManager>();
        Transform respawnPoint = gameManager.ActiveRespawnPoint;
		// Make sure this point is no longer hooked and that the angle is back to normal.
		transform.rotation = Quaternion.identity;
		if (this.shield != null) this.shield.gameObject.SetActive(false);
		this.stepFXTimer = 0.0f;
		this.doubleHookActive = false;
		this.doubleHookTimer = 0.0f;
		this.shieldActive = false;
		this.shieldTimer = 0.0f;
		this.col.enabled = true;
		this.energy = 1.0f;
		this.bootsActive = false;
		this.bootsAboutToEndSoundPlayed = false;
		// StopDoubleHook runs only when DoubleHook is the selected weapon, which also sets the
		// weapon back to Hook and the hook cap back to 1.
		if (this.selectedWeapon == WeaponType.DoubleHook) {
			StopDoubleHook();
		}
		for (int i = 0; i < this.activeHooks.Count; ++i) {
			MagnetHook magHook = this.activeHooks[i] as MagnetHook;
			if (magHook != null) {
				magHook.ReleaseHook(true);
			}
		}

		// When the respawn point has a Checkpoint, that checkpoint places the player. Otherwise
		// the player is moved there directly and the controller is reset.
		Checkpoint newCheckpoint = respawnPoint.GetComponent<Checkpoint>();
		if (newCheckpoint != null) {
			stateMachine.ChangeState(LogicPlayer.PlayerState.Normal);		// To center camera
			newCheckpoint.StartRespawningPlayer(this);
		}
		else {
			stateMachine.ChangeState(LogicPlayer.PlayerState.Normal);
			this.col.enabled = true;
			transform.position = respawnPoint.position;
			this.charController.ResetState();
		}
        BackgroundController.MoveToSamePlane(transform, transform.position);
        if (gameManager.GameCam != null)
        {
            gameManager.GameCam.ResetToPlayer();
        }
        // Called last, after position, state and camera are set, so listeners see the respawned
        // player.
        gameManager.TriggerPlayerRespawned(this);
	}

	// Called to update the weapon
	internal void UpdateWeapon(float dt) {
		// The weapon returns to its anchor every frame before any aiming offset.
		this.weapon.localPosition = this.weaponAnchorPoint;
		if (!this.shootingEnabled || this.shootingHookType == HookTypeShooting.MagnetHook) 
			return;
		// The input is no longer held, but the timer shows it was held, so this frame is the
		// release. Stale hooks are removed, a hook is fired if there is room, and the weapon
		// returns to its rest pose.
		if (!inputController.PrepareShot && this.timePreparingShot > 0.0f) {
			for (int i = this.activeHooks.Count - 1; i >= 0; --i) {
				if (!this.activeHooks[i].gameObject.activeInHierarchy) {
					this.activeHooks.RemoveAt(i);
				}
			}
			// For example, with MaxHooksActive 2 and one live hook, the release fires. With two
			// live hooks it fires nothing, but the pose is still reset.
			if (CanFire && this.activeHooks.Count < this.MaxHooksActive)
				ShootHook(this.selectedWeapon);
			weapon.localRotation = this.weaponDefaultRot;
			weapon.localPosition = weaponDefaultPos;
			weaponSpriteRenderer.sortingOrder = spriteRenderer.sortingOrder + defaultWeaponOrder;
		}

		if (inputController.PrepareShot && CanFire) {
			timePreparingShot += dt;
			Vector2 weaponDir = this.inputController.Movement;
			// Without stick input, the aim points straight up.
			if (weaponDir.sqrMagnitude < 0.001f) weaponDir = new Vector2(0.0f, 1.0f);

			// On the ground a normal hook always aims up; only airborne aiming follows the stick.
			if (!this.charController.InAir)
				weaponDir = new Vector2(0.0f, 1.0f);
			// A quick tap never enters PreparingShot. Only a hold longer than
			// timePreparingShotForDir switches state and rotates the weapon.
			if (timePreparingShot > this.timePreparingShotForDir) {
				stateMachine.ChangeState(LogicPlayer.PlayerState.PreparingShot);
				UpdateWeaponDir(selectedWeapon, weaponDir);
			}
			this.shootingHookType = HookTypeShooting.NormalHook;
		}
		else {
			timePreparingShot = 0.0f;
			this.shootingHookType = HookTypeShooting.NotShooting;
		}
	}

	// Called to update the magnetic grappling hook input.
	internal void UpdateMagnetHook(float dt) {
		// Magnet hooks are disabled, or a normal aim is in progress. Any focus is dropped, and
		// pressing the magnet input plays the rate-limited "not available" sound, but not while
		// time is paused.
		if (!this.grapplingHookEnabled || this.shootingHookType == HookTypeShooting.NormalHook) {
			if (this.focusedMagnet != null) {
				this.focusedMagnet.UnfocusMagnet();
			}
			this.focusedMagnet = null;

			if (inputController.ShootMagneticHook && this.timeSinceLastWrongSound > this.minTimeSinceLastWrongSound) {
                if (Time.timeScale > 0.0f && this.itemNotAvailableSound != null)
                {
                    SFXManager sfxManager = ObjectTracker.GetObject<SFXManager>();
                    if (sfxManager != null)
                    {
                        sfxManager.PlaySound(this.itemNotAvailableSound, 1.0f, this.transform.position, this.gameObject);
                        this.timeSinceLastWrongSound = 0.0f;
                    }
                }
            }
			return;
		}
		
		// Release check, as in UpdateWeapon, using the same timePreparingShot.
		if (!inputController.ShootMagneticHook && this.timePreparingShot > 0.0f) {
			for (int i = this.activeHooks.Count - 1; i >= 0; --i) {
				if (!this.activeHooks[i].gameObject.activeInHierarchy) {
					this.activeHooks.RemoveAt(i);
				}
			}
			if (CanFire) {
                // Only one magnet hook may exist at a time. A release while one is alive fires
                // nothing.
                bool existsMagnetActive = AnyOtherMagnetHookActive();
                if (!existsMagnetActive)
				    ShootHook(WeaponType.MagnetHook);
			}
			weapon.localRotation = this.weaponDefaultRot;
			weapon.localPosition = weaponDefaultPos;
			weaponSpriteRenderer.sortingOrder = spriteRenderer.sortingOrder + defaultWeaponOrder;
		}
		
		// Unlike normal aiming, a magnet aim enters PreparingShot at once, with no hold threshold.
		if (inputController.ShootMagneticHook && CanFire && !AnyOtherMagnetHookActive()) {
			timePreparingShot += dt;
			Vector2 aimDir = inputController.Movement;
			if (aimDir.sqrMagnitude < 0.001f) aimDir = new Vector2(0.0f, 1.0f);
			
			stateMachine.ChangeState(LogicPlayer.PlayerState.PreparingShot);
			// Bends the stick direction toward the best magnet found, if any. That magnet also
			// becomes the focused one.
			aimDir = GetAttractingMagnetDir(aimDir);
			UpdateWeaponDir(WeaponType.MagnetHook, aimDir);
			this.shootingHookType = HookTypeShooting.MagnetHook;
		}
		else {
			// Not aiming, so the focus is dropped and the timer reset. This also clears the flag
			// UpdateWeapon checks.
			if (this.focusedMagnet != null) {
				this.focusedMagnet.UnfocusMagnet();
			}
			this.focusedMagnet = null;
			timePreparingShot = 0.0f;
			this.shootingHookType = HookTypeShooting.NotShooting;
		}
	}

	internal void ResetTimePreparingShot() {
		this.timePreparingShot = 0.0f;
	}

	// Called to update the weapon when the character is hooked.
	internal void UpdateHookedWeapon(float dt) {
		// Requires attachedHook to be set. The magnet input rewinds the rope, and any of prepare,
		// fire or jump lets go.
		this.weapon.localPosition = this.weaponAnchorPoint;
		this.timePreparingShot = 0.0f;
		this.attachedHook.SetSizeChangingInput(inputController.RopeChange);
		if (inputController.ShootMagneticHook) {
			this.attachedHook.RewindHook();
		}
		else if (inputController.PrepareShot || inputController.FireShot || inputController.Jump) {
			this.attachedHook.ReleaseHook(false);
		}
	}

    // Returns true if any other magnet is active
    private bool AnyOtherMagnetHookActive()
    {
        // Stops at the first magnet hook in activeHooks. Hooks whose objects are inactive but not
        // yet removed still count.
        bool ret = false;
        for (int h = 0; h < activeHooks.Count && !ret; ++h)
        {
            ret = (activeHooks[h].HookType == WeaponType.MagnetHook);
        }
        return ret;
    }

	// Updates the direction in which the weapon is looking at (it has quantized steps).
	private Vector2 UpdateWeaponDir(WeaponType weaponType, Vector2 weaponDir) {
		// Takes the quantized angle from GetWeaponAngle and mirrors it by the facing sign. The
		// rotation is negated because the angle is measured clockwise from straight up.
		float weaponAngle = GetWeaponAngle(weaponType, weaponDir);
		weaponAngle = weaponAngle * Mathf.Sign(transform.localScale.x);

		weapon.localEulerAngles = new Vector3(0.0f, 0.0f, -weaponAngle);
		float weaponRad = Mathf.Deg2Rad * weaponAngle;
		weaponDir = new Vector2(Mathf.Sin(weaponRad), Mathf.Cos(weaponRad));

		// Pushes the weapon out along the aim by up to 2 units: 2 at 0 degrees (up), 1 at 90
		// degrees and 0 at 180 degrees.
		float scaleVal = (1.0f - Mathf.Abs(weaponAngle) / 180.0f) * 2.0f;
		weapon.localPosition = weaponDefaultPos + scaleVal * new Vector3(weaponDir.x, weaponDir.y, 0.0f);
        // While aiming, the weapon is drawn 10 orders behind the player.
        weaponSpriteRenderer.sortingOrder = spriteRenderer.sortingOrder - 10;

		return weaponDir;
	}

	private Vector2 GetAttractingMagnetDir(Vector2 weaponDir) {
		// Without a qualifying magnet, the input direction is returned unchanged and the current
		// focus stays as it is.
		BaseMagnet magnet = FindAttractingMagnet(weaponDir);
		if (magnet != null) {
            Vector3 center = Center;
			Vector3 direction = magnet.transform.position - center;
			weaponDir = new Vector2(direction.x, direction.y);
			weaponDir.Normalize();

			// Set new focused magnet
			if (this.focusedMagnet != null) {
				this.focusedMagnet.UnfocusMagnet();
			}
			this.focusedMagnet = magnet;
			this.focusedMagnet.FocusMagnet();
		}
		return weaponDir;
	}

	private void ShootHook(WeaponType weaponType) {
		// The hook comes from a WeaponsMgr pool chosen by weapon type.
		GameObjectPool weaponPool = this.GetWeaponPool(weaponType);
		GameObject hookObj = weaponPool.Pop();
		hookObj.transform.parent = null;
		Vector2 weaponDir;
		// Magnet hooks and airborne shots start from the default direction, then switch to the
		// stick direction once the hold or air time passes timePreparingShotForDir; magnet hooks
		// use the stick at once. Grounded normal hooks always use the default.
		if (weaponType == WeaponType.MagnetHook || this.charController.InAir) {
			weaponDir = GetDefaultDirection();
			if (this.timePreparingShot > this.timePreparingShotForDir ||
				(this.charController.InAir && this.charController.TimeInAir > this.timePreparingShotForDir) || weaponType == WeaponType.MagnetHook) {
				weaponDir = this.inputController.Movement;
				if (weaponDir.sqrMagnitude < 0.001f) {
					weaponDir = GetDefaultDirection();
				}
			}

			// Try to find magnets
			if (weaponType == WeaponType.MagnetHook) {
				weaponDir = GetAttractingMagnetDir(weaponDir);
			}
		}
		else {
			weaponDir = GetDefaultDirection();
		}
		// Get Angle
		float angle = GetWeaponAngle(weaponType, weaponDir);
		
		Vector2 posOfChar = this.Pos;
		
		// Setup angle and start hook
		if (Mathf.Abs(angle) >= 45.0f) {
			Vector2 colliderSize = charController.BoxCol.size;
			if (!this.bootsActive || !this.bootsEnabled)
				posOfChar.y += 0.5f * colliderSize.y;
			else
				posOfChar.y -= 0.1f * colliderSize.y;
		}
		
		Hook hook = hookObj.GetComponent<Hook>();
		// StartHook takes the angle in radians and is given OnHookDestroyed, which removes the
		// hook from activeHooks when it is destroyed.
		hook.StartHook(posOfChar, Mathf.Deg2Rad * angle, this, OnHookDestroyed);
		
		this.activeHooks.Add(hook);
	}

	private float GetWeaponAngle(WeaponType weaponType, Vector2 dir) {
		// Near-zero vectors are treated as straight up before normalizing.
		if (dir.sqrMagnitude < 0.01f) dir = new Vector2(0.0f, 1.0f);
		dir.Normalize();
		// Atan2(x, y) gives degrees clockwise from straight up: (0,1) gives 0, (1,0) gives 90 and
		// (0,-1) gives 180.
		float angle = Mathf.Rad2Deg * Mathf.Atan2(dir.x, dir.y);
		
		// Normalize angle
		if (angle < -180.0f) angle += 360.0f;
		if (angle > 180.0f) angle -= 360.0f;
		
		// Quantize angle (normal hooks only go straight up or down)
		float step = (weaponType == WeaponType.MagnetHook ? 1.0f : 180.0f);
		angle = step * Mathf.Round(angle / step);
		return angle;
	}

	private Vector2 GetDefaultDirection() {
		// Points down while the boots invert gravity, and up otherwise.
		Vector2 dir = new Vector2(0.0f, 1.0f);
		if (this.bootsActive && this.bootsEnabled) {
			dir = new Vector2(0.0f, -1.0f);
		}
		return dir;
	}

	private GameObjectPool GetWeaponPool(WeaponType weaponType) {
		WeaponsMgr weaponsMgr = ObjectTracker.GetObject<WeaponsMgr>();
		GameObjectPool weaponPool = null;
		// Hook and DoubleHook share the simple hook pool; only the number of hooks allowed
		// differs.
		switch (weaponType) {
			case WeaponType.Hook:
				weaponPool = weaponsMgr.SimpleHookPool;
				break;
			case WeaponType.DoubleHook:
				weaponPool = weaponsMgr.SimpleHookPool;
				break;
			case WeaponType.MagnetHook:
				weaponPool = weaponsMgr.GrapplingHookPool;
				break;
			case WeaponType.ElectricHook:
				weaponPool = weaponsMgr.ElectricHookPool;
				break;
			default:
				DebugUtils.Assert(false, "Unknown weapon type: " + this.selectedWeapon);
				break;
		}
		return weaponPool;
	}

	// Called when a grappling hook gets fixed to a surface or magnet
	public void GrapplingHookFixed(IGrapplingHook hook) {
		// The hook is stored before the state check.
		this.attachedHook = hook;

        // A recovering player is moved to Normal first, so it can still latch onto a hook.
        if (State == PlayerState.Recovering)
        {
            stateMachine.ChangeState(PlayerState.Normal);
        }

		// Only Normal and PreparingShot turn into Hooked. In any other state the hook is released
		// at once.
		if (State == PlayerState.Normal || State == PlayerState.PreparingShot)
        {
			stateMachine.ChangeState(PlayerState.Hooked);
			charController.GrapplingHookFixed(hook);
		}
		else {
			hook.ReleaseHook(false);
		}
       
	}

	protected BaseMagnet FindAttractingMagnet (Vector2 dir) {
		// Each candidate is scored as MagnetAngleFactor times its angle difference plus its
		// distance, and the lowest score wins. For example, aiming right, a magnet 20 units
		// straight ahead scores 20, while one 5 units away but 0.3 rad off scores about 56.6, so
		// the first wins.
		BaseMagnet nearestMagnet = null;
        MagnetsManager magManager = ObjectTracker.GetObject<MagnetsManager>();
        if (magManager != null)
        {
            // Refills the shared magnets list in place.
            magManager.FindMagnetsInCircle(this.Center, this.maxMagnetSearchDist, ref this.magnets);
            if (this.magnets.Count > 0)
            {
                // Calculate closest magnet
                Vector3 charPos = this.Center;
                float dirAngle = Mathf.Atan2(dir.y, dir.x);
                var minMagnet = this.magnets[0];
                Vector3 magnetDir = (this.magnets[0].transform.position - charPos);
                float minMagDist = magnetDir.magnitude;
                magnetDir *= (1.0f / minMagDist);
                float minMagAngle = Mathf.Atan2(magnetDir.y, magnetDir.x);
                // Absolute difference, in radians, between the bearing to the magnet and the aim
                // bearing, after MathUtils.NormalizeAngle.
                float minAngDiff = Mathf.Abs(MathUtils.NormalizeAngle(minMagAngle - dirAngle));
                float minValue = LogicPlayer.MagnetAngleFactor * minAngDiff + LogicPlayer.MagnetDistanceFactor * minMagDist;
                for (int m = 1; m < this.magnets.Count; ++m)
                {
                    var magnet = this.magnets[m];
                    magnetDir = (magnet.transform.position - charPos);
                    float magnetDist = magnetDir.magnitude;
                    magnetDir *= (1.0f / magnetDist);
                    float magnetAngle = Mathf.Atan2(magnetDir.y, magnetDir.x);
                    float angDiff = Mathf.Abs(MathUtils.NormalizeAngle(magnetAngle - dirAngle));
                    float value = LogicPlayer.MagnetAngleFactor * angDiff + LogicPlayer.MagnetDistanceFactor * magnetDist;
                    if (value < minValue)
                    {
                        minMagnet = magnet;
                        minValue = value;
                        minAngDiff = angDiff;
                    }
                }
                // Only the lowest-scoring magnet is tested against the angle limit. If it fails,
                // null is returned even when another candidate lies within the angle.
                if (minAngDiff < Mathf.Deg2Rad * this.maxAngleOffsetToSelectMagnet)
                {
                    nearestMagnet = minMagnet;
                }
            }
        }
		return nearestMagnet;
	}

	// Called to start flashing the character
	internal void StartFlashingCharacter() {
		// Only sets the flag. The alpha comes from UpdateFlashingCharacter and is applied in
		// LateUpdate.
		isFlashing = true;
	}

	internal void UpdateFlashingCharacter(float timer) {
		if (!isFlashing) return;
		float flashingSpeed = 4.0f;
		// Doubles the flash rate during the last second of recovery. With the default 3 seconds,
		// timer 2.3 gives speed 8, step 18, which is even, so the sprite is translucent. Timer 1.3
		// gives speed 4, step 5, which is odd, so it is opaque.
		if (this.timeRecoveringAfterHit - timer < 1.0f) {
			flashingSpeed = 8.0f;
		}
		int flashStep = (int)(flashingSpeed * timer);
		if (flashStep % 2 == 0) {
			spriteColor = new Color(1.0f, 1.0f, 1.0f, alphaWhenRecovering);
		}
		else {
			spriteColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
	}

	internal void FinishFlashingCharacter() {
		// Turns the renderer on and restores full opacity. Clearing isFlashing stops LateUpdate
		// from overriding the color.
		spriteRenderer.enabled = true;
		spriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		isFlashing = false;
	}

	//
	// Boots
	//
	public void UpdateBoots(float dt) {
        // Has three branches: boots disabled, boots active, and boots inactive. The HUD energy
        // value is updated at the end in every branch except the disabled one, which returns
        // early.
        if (!this.bootsEnabled)
        {
            DeactivateBoots();

            if (this.inputController.UseBoots && this.timeSinceLastWrongSound > this.minTimeSinceLastWrongSound)
            {
                if (Time.timeScale > 0.0f && this.itemNotAvailableSound != null)
                {
                    SFXManager sfxManager = ObjectTracker.GetObject<SFXManager>();
                    if (sfxManager != null)
                    {
                        sfxManager.PlaySound(this.itemNotAvailableSound, 1.0f, this.transform.position, this.gameObject);
                        this.timeSinceLastWrongSound = 0.0f;
                    }
                }
            }
            return;
        }
		else if (this.bootsActive) {
			// Update energy
			this.energy -= dt * this.bootsEnergyPerSec;

			// Max height boots height
			float currHeight = this.transform.position.y;
			LevelManager levelMgr = ObjectTracker.GetObject<LevelManager>();
			// Without a LevelManager, the height limit falls back to 1000.
			float maxBootsHeight = levelMgr != null ? levelMgr.HeightToDeactivateBoots : 1000.0f;

			// The UseBoots input that turns the boots on also turns them off here. Running out of
			// energy or reaching the height limit turns them off as well.
			if (this.energy <= 0.0f || this.inputController.UseBoots || currHeight >= maxBootsHeight) {
				// No energy or deactivated
				DeactivateBoots();
			}
			else if (this.energy < this.energyValToPlayBootsSound && !bootsAboutToEndSoundPlayed)
			{
                SFXManager sfxManager = ObjectTracker.GetObject<SFXManager>();
                if (sfxManager != null && this.bootsAboutToEnd != null)
                {
				    this.bootsAboutToEndSFXItem = sfxManager.PlaySound(this.bootsAboutToEnd, 1.0f, this.transform.position, this.gameObject);
                } 
				this.bootsAboutToEndSoundPlayed = true;
			}
		}
		else {
			// Stops a warning sound still playing after the boots went off.
			if (this.bootsAboutToEndSFXItem != null) {
				this.bootsAboutToEndSFXItem.FinishSound();
				this.bootsAboutToEndSFXItem = null;
			}
			// Update energy if we are on the ground
			var magnetHook = this.attachedHook as MagnetHook;
			// Recharges only while CanJump is true. While hanging from a magnet hook attached to a
			// magnet, it recharges only if that magnet's rechargeBoots is set.
			if (this.charController.CanJump && (magnetHook == null || magnetHook.Magnet == null || magnetHook.Magnet.rechargeBoots)) {
				this.energy = Mathf.Min(this.energy + dt * this.energyRechargeRate, 1.0f);
			}
			// TryToActivateBoots
			if (this.inputController.UseBoots && this.energy >= 1.0f) {
				// Enable boots if we are not hooked
				if (this.State == PlayerState.Normal || this.State == PlayerState.Recovering) {
					if (this.charController.State == CharacterController2D.CharState.Normal) {
						this.bootsActive = true;
						this.charController.InvertGravity(true);
					}
				}
			}
		}

		GameManager gameManager = ObjectTracker.GetObject<GameManager>();
		if (gameManager != null) {
			gameManager.Hud.EnergyValue = this.energy;
		}
	}

	public void DeactivateBoots() {
		this.bootsActive = false;
		// The drain can take energy below zero on the last frame, so it is clamped back to 0.
		this.energy = Mathf.Max(0.0f, this.energy);
		this.bootsAboutToEndSoundPlayed = false;
		this.charController.InvertGravity(false);
	}

	// Called to force invert gravity (it could be active even if bootsActive is false is grappling
	// hook).
	public void ForceInvertGravity(bool invertGravity) {
		// Sets gravity without touching bootsActive, so gravity can be inverted while the boots
		// are off.
		this.charController.InvertGravity(invertGravity);
	}

	//
	// Shield
	//
	public void StartShield() {
        bool moreEffectiveShield = GameSetupInfo.Instance.userInfo.storyModeInfo.MoreEffectiveShield;

		this.shieldActive = true;
		// Calling it again while a shield is active restarts the full duration.
		this.shieldTimer = (moreEffectiveShield ? PowerUp.LongMaxShieldDuration : PowerUp.DefaultMaxShieldDuration); // Adjust time if more effective: total shield
		this.shield.gameObject.SetActive(true);
	}

	public void RemoveShield() {
		this.shieldActive = false;
		this.shieldTimer = 0.0f;
		this.shield.gameObject.SetActive(false);
	}

	private void UpdateShield(float dt) {
		// Update Shield
		if (this.shieldActive)
		{
			// Flash the shield when it is about to end
			if(this.shieldTimer < this.timeToStartFlashingShield)
			{
				// Below the threshold, the shield toggles every 0.25 seconds. For example, timer
				// 2.7 gives step 10, so it is shown, and 2.9 gives step 11, so it is hidden. The
				// blink is read before the timer drops.
				int blinkStep = (int) (4.0f * this.shieldTimer);
				bool active = (blinkStep % 2 == 0);
				this.shield.gameObject.SetActive(active);
			}
			this.shieldTimer -= dt;
			if (this.shieldTimer <= 0.0f) {
				RemoveShield();
			}
		}
	}

	//
	// DoubleHook
	//

	public void StartDoubleHook() {
        // Calling it again resets the timer. TripleHook raises the cap to 3 instead of 2.
        bool tripleHook = GameSetupInfo.Instance.userInfo.storyModeInfo.TripleHook;
		this.doubleHookActive = true;
		this.doubleHookTimer = PowerUp.DoubleHookDuration;
        if (!tripleHook)
        {
            this.maxHooksActive = 2;
        }
        else
        {
            this.maxHooksActive = 3;
        }
        // Only a selected Hook becomes DoubleHook. Other weapons keep their type, and
        // MaxHooksActive ignores the raised cap for them.
        if (this.selectedWeapon == WeaponType.Hook)
        {
            this.selectedWeapon = WeaponType.DoubleHook;
        }
        var gameManager = ObjectTracker.GetObject<GameManager>();
        gameManager.Hud.WeaponType = this.selectedWeapon;
	}

	public void StopDoubleHook() {
		this.doubleHookActive = false;
		this.doubleHookTimer = 0.0f;
        // Sets the cap back to 1 whatever weapon is selected. The HUD update is skipped when there
        // is no GameManager or HUD.
        this.maxHooksActive = 1;
        if (this.selectedWeapon == WeaponType.DoubleHook)
        {
            this.selectedWeapon = WeaponType.Hook;
        }
        var gameManager = ObjectTracker.GetObject<GameManager>();
        if (gameManager != null && gameManager.Hud != null)
            gameManager.Hud.WeaponType = this.selectedWeapon;
	}

	private void UpdateDoubleHook(float dt) {
		if (this.doubleHookActive) {
			this.doubleHookTimer -= dt;
			if (this.doubleHookTimer <= 0.0f) {
				StopDoubleHook();
			}
		}
	}

	//
	// Callbacks
	//
    // Called when a hook is destroyed
	protected void OnHookDestroyed(Hook hook) {
        // Called when a hook is destroyed; it removes the hook from activeHooks and clears
        // attachedHook if they match.
        if (hook == null) return;
		this.activeHooks.Remove(hook);
		// Casting both to object compares references directly, without UnityEngine.Object's
		// overloaded equality operator.
		if ((object) hook == (object) attachedHook) {
			attachedHook = null;
		}
		// Only a magnet hook's destruction returns a hooked player to Normal and tells the
		// controller the hook is gone.
		if (State == PlayerState.Hooked && hook.HookType == WeaponType.MagnetHook) {
			stateMachine.ChangeState(LogicPlayer.PlayerState.Normal);
			charController.GrapplingHookReleased();
		}
	}
	
	protected void OnJumpStarted(CharacterController2D charController)
	{
        if (this.jumpSound != null)
        {
            SFXManager sfxManager = ObjectTracker.GetObject<SFXManager>();
            sfxManager.PlaySound(this.jumpSound, 1.0f, this.transform);
        }
	}
	
	protected void OnCharacterLanded(CharacterController2D charController, Vector2 velocity)
	{
        if (this.landSound != null)
        {
            SFXManager sfxManager = ObjectTracker.GetObject<SFXManager>();
            sfxManager.PlaySound(this.landSound, 1.0f, this.transform);
        }
		// The landing effect is queued here and played by UpdateFX on the next Update.
		this.triggerLandingFXNextUpdate = true;
	}
}
