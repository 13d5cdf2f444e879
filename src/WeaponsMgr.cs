/*
 * Registers itself with ObjectTracker for its whole lifetime and, in Start, builds one object pool
 * for each hook prefab, simple, grappling and electric, exposed through read-only properties.
 * Pools are null until Start runs, so a lookup made during another Awake gets a manager whose
 * pools aren't built yet.
 */
using UnityEngine;

public class WeaponsMgr : MonoBehaviour {
  public GameObject simpleHookPrefab;
  public GameObject grapplingHookPrefab;
  public GameObject electricHookPrefab;
  
  private GameObjectPool simpleHookPool;
  private GameObjectPool grapplingHookPool;
  private GameObjectPool electricHookPool;
  
  public GameObjectPool SimpleHookPool {
    get { return simpleHookPool; }
  }
  
  public GameObjectPool GrapplingHookPool {
    get { return grapplingHookPool; }
  }
  public GameObjectPool ElectricHookPool {
    get { return electricHookPool; }
  }
  
  private void Awake() {
    ObjectTracker.RegisterObject<WeaponsMgr>(this);
  }
  
  private void OnDestroy() {
    ObjectTracker.UnregisterObject<WeaponsMgr>(this);
  }
  
  private void Start() {
    // Each pool holds at most 8 hooks and starts with 4.
    simpleHookPool = new GameObjectPool(simpleHookPrefab, 8, 4);
    grapplingHookPool = new GameObjectPool(grapplingHookPrefab, 8, 4);
    electricHookPool = new GameObjectPool(electricHookPrefab, 8, 4);
  }
}
