/*
 * A hook shot grows from a base point along a direction every fixed step until the collision check
 * reports a hit or it passes maxLength, then fires its destroyed callback, spawns hit effects and
 * goes back to its pool. Init builds the raycast layer mask and must run before StartHook.
 * StartHook turns the angle into a direction, raycasts back from ahead of the shot point to find
 * the base, places the transform and resets the cable. DoUpdate then advances the length, the head
 * position and the cable. The cable is measured from the base point whenever a moving platform was
 * found under the base.
 */
using UnityEngine;

public partial class Hook : PooledObject {
  
  #region members
  // Consts
  protected const int MaxRaycastHits = 8;
  
  // Exposed
  public float hookSize = 0.5f;
  public float speed = 5.0f;
  public float headOffset = 0.5f;
  public float maxLength = 60.0f;
  public float maxHeightToFindBase = 6.0f;
  public float initialSize = 4;
  public float hookHeadSize = 0.3f;
  /// <summary>
  /// StartHook overwrites this with the shooting player's z, so the inspector value is only a
  /// default.
  /// </summary>
  public float z = -1;
  public MeshRenderer head;
  public Cable cable;
  public bool electrified = false;
  public AudioClip ShootSound;
  
  // Members
  protected float angle = 0.0f;
  protected float size = 0.0f;
  protected Vector2 basePos = new Vector2(0, 0);
  protected Vector2 dir = new Vector2(0, 1);
  protected LogicPlayer player;
  protected MovingPlatform movingPlatform;
  /// <summary>
  /// Invoked once per shot: every path that calls it clears it right after.
  /// </summary>
  protected HookDelegate hookDestroyedCallback;
  
  // Caching
  protected int colMask = int.MaxValue;
  /// <summary>
  /// Reused by RaycastNonAlloc so base finding allocates nothing; hits past the eighth are dropped.
  /// </summary>
  protected RaycastHit2D[] hits = new RaycastHit2D[MaxRaycastHits];
  #endregion
  
  #region accessors
  // Accessors
  public LogicPlayer Player {
    get { return player; }
  }
  
  public Vector2 Dir {
    get { return dir; }
  }
  
  public Vector2 BasePos {
    get { return basePos; }
  }
  
  public float Angle {
    get { return angle; }
  }
  
  public float Size {
    get { return size; }
  }
  
  public virtual WeaponType HookType {
    get { return WeaponType.Hook; }
  }
  #endregion
  
  #region unity
  // FixedUpdate is called once per fixed. Only good place for movement, character and RB stuff
  void FixedUpdate () {
    float dt = Time.fixedDeltaTime;
    DoUpdate(dt);
  }
  #endregion
  
  #region state
  public override void Init(GameObjectPool pool) {
    base.Init(pool);
    
    // Complementing the named layers gives every other layer, so the base raycast skips players,
    // other hooks, triggers and effects.
    colMask = ~(LayerMask.GetMask("Players", "Hooks", "Ladders", "Zones", "Triggers",
        "DontCollidePlayers", "RespawningPlayers", "FX"));
  }
  
  public override void Reset() {
    basePos = new Vector2(0, 0);
    dir = new Vector2(0, 1);
    angle = 0.0f;
    size = 0.0f;
    movingPlatform = null;
    
    // Only the moving-platform path in DoUpdate shifts the cable, so it is put back at the origin
    // for reuse.
    cable.transform.localPosition = new Vector3(0, 0);
  }
	#endregion
  
  #region virtual interface
  protected virtual void DoUpdate(float dt) {
    // With speed 5 and a fixed step of 0.02 the hook grows 0.1 units per step.
    size += dt*speed;
    
    head.transform.localPosition = new Vector3(0, size + headOffset);
    
    Surface surface;
    Vector3 pos;
    bool collided = CheckCollisions(out surface, out pos);
    // Release happens inside this step, yet the cable below is still resized for the same step.
    if(collided || size > maxLength) {
      // Callback
      if(hookDestroyedCallback != null) {
        hookDestroyedCallback(this);
      }
      hookDestroyedCallback = null;
      
      // Don't spawn particles for no reason
      if(collided && surface != null) {
        GameManager gameMgr = ObjectTracker.GetObject<GameManager>();
        if(gameMgr != null && gameMgr.Player1 != null) {
          // Hooks pointing up or sideways (dir.y >= 0) flip the hit sprite; downward hooks don't.
          bool flipSprite = (dir.y >= 0.0f);
          gameMgr.Player1.PlaceHitFX(head.transform.position, flipSprite, surface);
        }
      }
      
      Release();
    }
    
    if(movingPlatform == null) {
      cable.UpdateSize(size);
    }
    else {
      // The cable starts at the base height relative to the moving hook: with basePos.y 2 and
      // transform y 3 it sits at -1; a head at local y 4.5 with headOffset 0.5 then gives a cable
      // of 4.5 - (-1 + 0.5) = 5.
      cable.transform.localPosition = new Vector3(0, basePos.y - transform.position.y);
      float cableSize = head.transform.localPosition.y - (cable.transform.localPosition.y + headOffset);
      cable.UpdateSize(cableSize);
    }
  }
  
  public virtual void StartHook(Vector2 pos, float angleRads, LogicPlayer player, HookDelegate hookDestroyedCallback) {
    this.player = player;
    this.hookDestroyedCallback = hookDestroyedCallback;
    angle = angleRads;
    // The angle is measured clockwise from straight up: 0 gives (0, 1), π/2 gives (1, 0).
    dir = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle));
    size = initialSize;
    z = player.transform.position.z;
    movingPlatform = null;
    
    // FindBaseForHook may set movingPlatform, so the clear just above has to come first.
    basePos = FindBaseForHook(pos);
    
    // Play sound
    if(ShootSound != null) {
      SFXManager sfx = ObjectTracker.GetObject<SFXManager>();
      sfx.PlaySound(ShootSound, 1.0f, transform);
    }
    
    transform.position = new Vector3(basePos.x, basePos.y, z);
    // 57.29578 is 180/π; the sign is negated because a positive z rotation turns counterclockwise,
    // while dir turns clockwise as the angle grows.
    transform.localEulerAngles = new Vector3(0, 0, -57.29578f*angleRads);
    head.transform.localPosition = new Vector3(0, size + headOffset);
    cable.transform.localPosition = new Vector3(0, 0);
    
    // Make hook of the right space
    Renderer headRenderer = head.GetComponent<Renderer>();
    Renderer cableRenderer = cable.GetComponent<Renderer>();
    bool isBack = BackgroundController.IsBackground(player.transform);
    string sortingLayer = (isBack ? "BgDefault" : "Default");
    headRenderer.sortingLayerName = sortingLayer;
    cableRenderer.sortingLayerName = sortingLayer;
    
    // Cable.Reset zeroes the length; UpdateSize then sets it to initialSize.
    cable.Reset();
    cable.UpdateSize(size);
  }
  
  protected virtual Vector2 FindBaseForHook(Vector2 pos) {
    basePos = pos;
    
    // The ray starts maxHeightToFindBase ahead along dir and runs back past pos by 0.5. With pos
    // (0,0), dir up and 6, it goes from (0,6) down to y = -0.5, so hits[0] is the first surface
    // met coming back. With no hit the base stays at pos.
    Vector2 origin = pos + dir*maxHeightToFindBase;
    // Accepts colliders within 25 units of the hook's z on either side.
    float depth0 = transform.position.z - 25;
    float depth1 = depth0 + 50;
    int hitCount = Physics2D.RaycastNonAlloc(origin, -dir, hits, maxHeightToFindBase + 0.5f, colMask, depth0, depth1);
    if(hitCount > 0) {
      basePos = hits[0].point;
      // Look for a moving platform among them (should be only one)
      for(int i = 0; i < hitCount; ++i) {
        MovingPlatform platform = hits[i].collider.GetComponent<MovingPlatform>();
        if(platform != null) {
          movingPlatform = platform;
        }
      }
    }
    
    return basePos;
  }
	#endregion
}
