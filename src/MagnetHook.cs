/*
 * A grappling hook built on Hook that runs a state machine: Flying, then Hooked once HookUp
 * attaches it to a target, then Rewinding or Pulling, and Dead. Each fixed step DoUpdate moves the
 * head, puts the hook at the player's centre, measures the length and acts on the state. A flying
 * hook records its length; a pulling one draws its head back to the player and dies once short
 * enough; a hooked or rewinding one moves the player along the cable to hookedSize by writing
 * player.Center. The cable is then redrawn, overstretching drops the magnet and flying past
 * maxLength switches to Pulling. UpdateHookAfterCharacterCollider takes back the player centre
 * after character collision and resyncs the length.
 */
using System;
using UnityEngine;

public partial class MagnetHook : Hook, IGrapplingHook {
  
  #region members
  // Types
  public enum HookState {
    Flying,
    Hooked,
    Pulling,
    Rewinding,
    Dead
  }
  
  // Consts
  public const int MaxHooks = 1;
  /// <summary>
  /// A pulling hook dies once its length drops below this.
  /// </summary>
  public const float SizeToDie = 1.0f;
  /// <summary>
  /// With maxSizeHooked 60, a hooked cable lets go once it passes 61.2 units.
  /// </summary>
  public const float MaxSizeFactorToRelease = 1.02f;
  
  // Exposed
  public float minSizeHooked = 5.0f;
  public float maxSizeHooked = 60.0f;
  public float sizeChangingRate = 20.0f;
  public float pullSpeed = 300.0f;
  public float rewindSpeed = 100.0f;
  
  // Members
  protected HookState state;
  /// <summary>
  /// World position of the head; Flying moves it along dir and Pulling moves it toward the player.
  /// </summary>
  protected Vector2 headPos;
  protected Vector2 lastPos;
  protected Vector2 charVel = new Vector2(0, 0);
  protected Vector2 lastHeadPos;
  /// <summary>
  /// Init narrows this to the Magnets layer.
  /// </summary>
  protected int headMask = ~0;
  /// <summary>
  /// Kept in [-1, 1] by SetSizeChangingInput and scaled by sizeChangingRate while hooked.
  /// </summary>
  protected float sizeChangingInput = 0.0f;
  protected float sizeChangingVel = 0.0f;
  /// <summary>
  /// Target cable length while hooked or rewinding; the player is pinned this far from the head.
  /// </summary>
  protected float hookedSize = 0.0f;
  protected BaseMagnet magnet;
  #endregion
  
  #region accessors
  // Accessors
  public override WeaponType HookType {
    get { return WeaponType.MagnetHook; }
  }
  
  public HookState State {
    get { return state; }
  }
  
  public virtual Vector2 HeadPos {
    get { return headPos; }
  }
  
  public virtual float SizeChangingVel {
    get { return sizeChangingVel; }
  }
  
  public BaseMagnet Magnet {
    get { return magnet; }
  }
  #endregion
  
  #region state
  // Setup
  protected override void DoUpdate(float dt) {
    // Dead body
    if(state == HookState.Dead) {
      // A hook marked Dead during the last step is returned to the pool here.
      Release();
      return;
    }
    
    // Update head
    if(state == HookState.Flying) {
      float delta = dt*speed;
      headPos += dir*delta;
    }
    else if(state == HookState.Pulling) {
      // Capped at the current length so the head never overshoots: size 2, pullSpeed 300, dt 0.02
      // gives 6, cut to 2.
      float delta = Mathf.Min(size, dt*pullSpeed);
      Vector2 playerPos = new Vector2(transform.position.x, transform.position.y);
      Vector2 hookDir = playerPos - headPos;
      hookDir.Normalize();
      headPos += hookDir*delta;
    }
    
    // Update transforms
    transform.position = player.Center;
    Vector3 headPosVec = new Vector3(headPos.x, headPos.y, z);
    head.transform.position = headPosVec;
    
    Vector3 vec = transform.position - headPosVec;
    vec.z = 0;
    
    size = vec.magnitude;
    
    // Skips the head orientation when the head is on the player, to avoid dividing by zero.
    if(size > Mathf.Epsilon) {
      // Update head sprite
      head.transform.up = -vec*(1/size);
    }
    
    // Update size
    if(state == HookState.Flying) {
      hookedSize = size;
      sizeChangingVel = 0;
    }
    else if(state == HookState.Pulling) {
      const float width = 0;
      // With width 0 the pulled-back hook dies once it is shorter than 1 unit.
      if(size < (width + SizeToDie)) {
        state = HookState.Dead;
        
        // Callback
        if(hookDestroyedCallback != null) {
          hookDestroyedCallback(this);
        }
        hookDestroyedCallback = null;
        
        // The state is now Dead, so the checks further down skip it; the cable is still redrawn
        // this step.
        Release();
      }
      sizeChangingVel = 0;
    }
    else if(state == HookState.Hooked) {
      UpdateHookedSize(dt);
      
      // Follow a moving magnet
      MovingMagnet movingMagnet = magnet as MovingMagnet;
      if(movingMagnet != null) {
        headPosVec = movingMagnet.transform.position;
        headPos = new Vector2(headPosVec.x, headPosVec.y);
      }
      
      // Update transform
      vec *= hookedSize/size;
      Vector3 pos = headPosVec + vec;
      transform.position = pos;
      player.Center = pos;
      head.transform.position = headPosVec;
      
      // Calc the char vel
      Vector2 currPos = new Vector2(transform.position.x, transform.position.y);
      // Velocity by finite difference against the previous step's position: 0.1 units in 0.02 s
      // gives 5 units/s.
      charVel = (1.0f/dt)*(currPos - lastPos);
    }
    else if(state == HookState.Rewinding) {
      sizeChangingVel = -rewindSpeed;
      
      // sizeChangingVel is negative here: hookedSize shrinks each tick, down to minSizeHooked.
      float sizeDelta = Mathf.Max(minSizeHooked - hookedSize, dt*sizeChangingVel);
      hookedSize += sizeDelta;
      vec *= hookedSize/size;
      
      // Update transform
      Vector3 pos = headPosVec + vec;
      transform.position = pos;
      player.Center = pos;
      head.transform.position = headPosVec;
    }
    
    // Update cable
    cable.UpdateCable(transform.position, headPosVec, maxSizeHooked);
    
    // Check state
    if(state != HookState.Dead && state != HookState.Pulling) {
      // If hooked and too far, destroy hook
      if(state == HookState.Hooked && size > maxSizeHooked*MaxSizeFactorToRelease) {
        // Too stretched: the hook lets go of the magnet and the head returns.
        ReleaseHook(false);
      }
      
      // Check collisions
      Surface surface;
      Vector3 collisionPos;
      // The return value isn't used here.
      CheckCollisions(out surface, out collisionPos);
      // Hook flyin
      if(state == HookState.Flying && size > maxLength) {
        // Turn the hook directly to pullin
        state = HookState.Pulling;
      }
    }
    
    // Stored for the next step's charVel and as the last known position.
    lastPos = new Vector2(transform.position.x, transform.position.y);
    lastHeadPos = headPos;
  }
  
  private void UpdateHookedSize(float dt) {
    sizeChangingVel = sizeChangingRate*sizeChangingInput;
    // dir.y below -0.5 means the shot was within 60° of straight down; then the input may only
    // shorten the cable.
    if(dir.y < -0.5f) {
      sizeChangingVel = Mathf.Min(sizeChangingVel, 0);
    }
    
    // Update size
    float sizeDelta = dt*sizeChangingVel;
    // Rate 20, full input and dt 0.02 add 0.4 per step, clamped to [minSizeHooked, maxSizeHooked].
    hookedSize = Mathf.Clamp(hookedSize + sizeDelta, minSizeHooked, maxSizeHooked);
  }
  
  public override void Init(GameObjectPool pool) {
    base.Init(pool);
    
    // Unlike the base mask, this one excludes Switches and leaves FX in.
    colMask = ~(LayerMask.GetMask("Players", "Hooks", "Ladders", "Zones", "Triggers",
        "DontCollidePlayers", "Switches", "RespawningPlayers"));
    // Only colliders on the Magnets layer count for the head.
    headMask = LayerMask.GetMask("Magnets");
  }
  
	public override void Reset() {
    base.Reset();
    
    magnet = null;
    state = HookState.Flying;
    charVel = new Vector2(0, 0);
    sizeChangingInput = 0.0f;
	}
	#endregion
  
  #region virtual interface
  // Operations
  public virtual void SetSizeChangingInput(float factor) {
    sizeChangingInput = Mathf.Clamp(factor, -1.0f, 1.0f);
  }
  
	/// <summary>
	/// The magnet is always notified and dropped. With instantRelease the hook dies now and fires
	/// its callback; otherwise a live hook switches to Pulling and dies when it reaches the player.
	/// </summary>
	public virtual void ReleaseHook(bool instantRelease) {
    if(magnet != null) {
      magnet.HookDetached();
    }
    magnet = null;
    
    if(!instantRelease) {
      if(state != HookState.Dead) {
        state = HookState.Pulling;
      }
    }
    else {
      state = HookState.Dead;
      
      // Callback
      if(hookDestroyedCallback != null) {
        hookDestroyedCallback(this);
      }
      hookDestroyedCallback = null;
      
      Release();
    }
  }
  
	/// <summary>
	/// Only a hooked hook can start rewinding; calls in other states are ignored.
	/// </summary>
	public virtual void RewindHook() {
    if(state == HookState.Hooked) {
      state = HookState.Rewinding;
    }
  }
  
  public override void StartHook(Vector2 pos, float angleRads, LogicPlayer player, HookDelegate hookDestroyedCallback) {
    // The base positions the hook at the base point, but it is moved to the player's centre right
    // after.
    base.StartHook(pos, angleRads, player, hookDestroyedCallback);
    
    state = HookState.Flying;
    
    Vector3 playerCenter = player.Center;
    transform.position = playerCenter;
    // dir is unit length, so the head starts one unit from the player's centre.
    headPos = new Vector2(playerCenter.x + dir.x, playerCenter.y + dir.y);
    lastPos = playerCenter;
    charVel = new Vector2(0, 0);
    sizeChangingInput = 0.0f;
    lastHeadPos = headPos;
  }
  
  /// <summary>
  /// The length at the moment of attachment becomes hookedSize, so the player is not yanked toward
  /// the target.
  /// </summary>
  private void HookUp(Transform target) {
    Vector3 pos = target.position;
    Vector2 target2D = new Vector2(pos.x, pos.y);
    
    state = HookState.Hooked;
    headPos = target2D;
    
    Vector3 vec = transform.position - pos;
    vec.z = 0;
    size = vec.magnitude;
    hookedSize = size;
    
    // The player is told before the magnet, so both see the hook already in the Hooked state.
    player.GrapplingHookFixed(this);
    
    // Check if a ball/magnet and alert
    magnet = target.GetComponent<BaseMagnet>();
    if(magnet != null) {
      magnet.HookAttached(this);
    }
  }
  #endregion
  
  // To keep hook alive!
  internal void UpdateHookAfterCharacterCollider(Vector2 center, int totalHits) {
    // Update transform
    Vector3 pos = transform.position;
    pos.x = center.x;
    pos.y = center.y;
    transform.position = pos;
    
    // Update size
    Vector2 vec = headPos - center;
    size = vec.magnitude;
    
    hookedSize = size;
    
    // A rewind that runs into something stops and keeps the length it reached.
    if(state == HookState.Rewinding && totalHits > 0) {
      state = HookState.Hooked;
    }
  }
}
