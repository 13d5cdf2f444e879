/*
 * Abstract Surface that initializes once on Start and calls an overridable DoUpdate every fixed
 * step; subclasses implement CharacterTouching to react when a character controller touches them.
 */
using UnityEngine;

public abstract class TouchInteractiveObject : Surface {
  #region members
  // Members
  protected bool initialized = false;
	#endregion
  
  #region unity
  // Unity
  void Start() {
    Init();
  }
  
  private void FixedUpdate() {
    float dt = Time.fixedDeltaTime;
    DoUpdate(dt);
  }
  #endregion
  
  #region state
  protected virtual void Init() {
    if(initialized) {
      return;
    }
    initialized = true;
  }
  
  protected virtual void DoUpdate(float dt) {
  }
  #endregion
  
  #region virtual interface
  public abstract void CharacterTouching(CharacterController2D charController);
  #endregion
}
