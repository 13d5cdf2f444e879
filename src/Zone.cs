/*
 * A trigger area that locks players in until its balls are cleared. PlayerEntersTrigger turns an
 * Idle zone Active, raising its walls and fixing the camera. While Active, Update drops players
 * whose point just above their position has left the collider or plane, and returns to Idle,
 * lowering the walls over 0.5 s, once none remain. With no balls for TimeWithNoBallsToFinishArea
 * it becomes Finished and drops the walls instantly. Balls are tracked by trigger events and
 * destroyed events, and removals wait in ballsToUnregister until the next Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class Zone : MonoBehaviour {
  public enum ZoneState {
    Idle							= 0,
    Active							= 1,
    Finished						= 2,
    
    /// <summary>
    /// Not a real state; it gives the number of states.
    /// </summary>
    Count							= 3
  }
  
  /// <summary>
  /// Seconds with no tracked balls before an active zone finishes.
  /// </summary>
  public const float TimeWithNoBallsToFinishArea = 0.2f;
  
  public ZoneEnterTrigger enterTrigger;
  public ZoneWall[] walls;
  
  public bool fixCameraXAxis = true;
  public bool fixCameraYAxis = true;
  public Vector2 localCamPos = new Vector2(0.0f, 0.0f);
  
  /// <summary>
  /// Shielded balls never enter this list, so they don't keep the zone from finishing.
  /// </summary>
  private List<Ball> balls = new List<Ball>();
  /// <summary>
  /// Deferred removals; OnTriggerEnter2D can cancel one before Update applies it.
  /// </summary>
  private List<Ball> ballsToUnregister = new List<Ball>();
  private List<LogicPlayer> players = new List<LogicPlayer>();
  
  private ZoneState state;
  private Collider2D col;
  private GameCamera gameCam;
  private float timeWithNoBalls;
  
  public ZoneState State {
    get { return state; }
  }
  
  private void Start() {
    Init();
  }
  
  private void Update() {
    float dt = Time.deltaTime;
    
    #region unregister balls
    for(int i = 0; i < ballsToUnregister.Count; ++i) {
      Ball ball = ballsToUnregister[i];
      balls.Remove(ball);
      
      // Unsubscribing keeps a ball that left from queueing itself again when destroyed.
      ball.BallDestroyedEvent -= OnBallDestroyed;
    }
    ballsToUnregister.Clear();
    #endregion
    
    #region check state
    if(state == ZoneState.Active) {
      // Check players inside the zone
      for(int i = players.Count - 1; i >= 0; --i) {
        // Tested one unit above the player's position rather than at it.
        Vector2 pos = players[i].Pos + new Vector2(0, 1);
        if((!col.OverlapPoint(pos)) ||
           (!BackgroundController.OnSamePlane(players[i].transform, transform))) {
          players.RemoveAt(i);
        }
      }
      
      // Check players
      if(players.Count == 0) {
        state = ZoneState.Idle;
        // Unfix cam
        gameCam.UnfixCamera();
        // Unfix walls
        for(int i = 0; i < walls.Length; ++i) {
          walls[i].DeactivateWall(0.5f);
        }
      }
      
      // Check enemies
      if(balls.Count == 0) {
        // Counts up only while no tracked ball remains and resets as soon as one is present.
        timeWithNoBalls += dt;
        
        if(timeWithNoBalls >= TimeWithNoBallsToFinishArea) {
          // Finished
          state = ZoneState.Finished;
          // Unfix cam
          gameCam.UnfixCamera();
          // Quick unfix walls (replace walls with destructible walls?)
          for(int i = 0; i < walls.Length; ++i) {
            walls[i].DeactivateWall(0.0f);
          }
        }
      }
      else {
        timeWithNoBalls = 0.0f;
      }
    }
    #endregion
  }
  
  private void OnTriggerEnter2D(Collider2D col) {
    if(BackgroundController.OnSamePlane(transform, col.transform)) {
      #region balls
      Ball ball = col.GetComponent<Ball>();
      if(ball != null) {
        // IndexOf avoids double registration and double event subscription.
        int index = balls.IndexOf(ball);
        if(index < 0) {
          AddBallToZone(ball);
        }
        // A ball that left and came back in the same frame stays in the zone.
        ballsToUnregister.Remove(ball);
      }
      #endregion
    }
  }
  
  private void OnTriggerExit2D(Collider2D col) {
    if(BackgroundController.OnSamePlane(transform, col.transform)) {
      #region balls
      Ball ball = col.GetComponent<Ball>();
      if(ball != null) {
        // Deferred removal; a ball re-entering in the same frame is taken off this list again.
        ballsToUnregister.Add(ball);
      }
      #endregion
      
      #region players
      // Was this the last player inside??
      if(state == ZoneState.Active) {
        LogicPlayer logicPlayer = col.GetComponent<LogicPlayer>();
        if(logicPlayer != null) {
          // Players are only tracked while Active, so exits in other states are ignored.
          players.Remove(logicPlayer);
          
          if(players.Count == 0) {
            state = ZoneState.Idle;
            // Unfix cam
            gameCam.UnfixCamera();
            // Unfix walls
            for(int i = 0; i < walls.Length; ++i) {
              walls[i].DeactivateWall(0.5f);
            }
          }
        }
      }
      #endregion
    }
  }
  
  private void Init() {
    state = ZoneState.Idle;
    timeWithNoBalls = 0.0f;
    // Uses the first GameCamera found in the scene for fixing and unfixing.
    gameCam = Object.FindObjectOfType<GameCamera>();
    col = GetComponent<Collider2D>();
    // Forced to a trigger so the enter and exit callbacks fire.
    col.isTrigger = true;
    
    // Registers active balls already inside the collider on the same plane when the zone starts.
    FindBallsInZone();
    
    // Gives the enter trigger and each wall a reference to this zone.
    enterTrigger.Init(this);
    for(int i = 0; i < walls.Length; ++i) {
      walls[i].Init(this);
    }
  }
  
  private void AddBallToZone(Ball b) {
    int index = balls.IndexOf(b);
    // Skips balls already listed and any ShieldedBall.
    if((index < 0) && !(b is ShieldedBall)) {
      balls.Add(b);
      
      b.BallDestroyedEvent += OnBallDestroyed;
    }
  }
  
  public void PlayerEntersTrigger(LogicPlayer player) {
    // An idle zone activates and an active one tracks each player who enters; entering a finished
    // zone does nothing.
    if(state == ZoneState.Idle) {
      // Activate zone
      state = ZoneState.Active;
      timeWithNoBalls = 0.0f;
      
      // Start walls
      for(int i = 0; i < walls.Length; ++i) {
        walls[i].ActivateWall();
      }
      
      // Include player
      int index = players.IndexOf(player);
      if(index < 0) {
        players.Add(player);
      }
      
      // Fix cam
      if(fixCameraXAxis || fixCameraYAxis) {
        // The camera is fixed at the zone's position plus localCamPos, only on the enabled axes.
        Vector2 pos = new Vector2(transform.position.x, transform.position.y) + localCamPos;
        gameCam.FixCameraOnPos(pos, fixCameraXAxis, fixCameraYAxis);
      }
    }
    else if(state == ZoneState.Active && players.IndexOf(player) < 0) {
      players.Add(player);
    }
  }
  
  private void FindBallsInZone() {
    EnemiesManager eMgr = ObjectTracker.GetObject<EnemiesManager>();
    
    List<Ball> activeBalls = eMgr.ActiveBalls;
    for(int i = 0; i < activeBalls.Count; ++i) {
      Vector2 pos = new Vector2(activeBalls[i].transform.position.x, activeBalls[i].transform.position.y);
      if(col.OverlapPoint(pos) && BackgroundController.OnSamePlane(transform, activeBalls[i].transform)) {
        AddBallToZone(activeBalls[i]);
      }
    }
  }
  
  /// <summary>
  /// Removal is deferred, and the rescan then adds any active balls now inside the collider.
  /// </summary>
  public void OnBallDestroyed(Ball b) {
    ballsToUnregister.Add(b);
    
    // Should we finish the area?
    FindBallsInZone();
  }
}
