/*
 * Keeps one GameObjectPool per power-up type, each built in Start from its prefab with MaxPoolSize
 * 8 and InitialPoolSize 4. CreateNewPowerUp pops an instance from the matching pool, detaches it
 * from any parent, places it at the requested position and moves it onto the same background or
 * foreground plane as that position. Awake registers the manager with ObjectTracker for lookup.
 */
using UnityEngine;

public class PowerUpManager : MonoBehaviour {
	
	public const int InitialPoolSize = 4;
	public const int MaxPoolSize = 8;
	
	public GameObject extraLifePrefab;
	public GameObject slowDownTimePrefab;
	public GameObject stopTimePrefab;
	public GameObject shieldPrefab;
	public GameObject destroyAllBallsPrefab;
	public GameObject doubleHookPrefab;

	public bool powerUpsEnabled = true;
	
	private GameObjectPool extraLifePool;
	private GameObjectPool slowDownTimePool;
	private GameObjectPool stopTimePool;
	private GameObjectPool shieldPool;
	private GameObjectPool destroyAllBallsPool;
	private GameObjectPool doubleHookPool;
	
	void Awake () {
		ObjectTracker.RegisterObject(this);
	}
	
	void OnDestroy() {
		ObjectTracker.UnregisterObject(this);
	}
	
	void Start() {
		
		extraLifePool = new GameObjectPool(extraLifePrefab, MaxPoolSize, InitialPoolSize);
		slowDownTimePool = new GameObjectPool(slowDownTimePrefab, MaxPoolSize, InitialPoolSize);
		stopTimePool = new GameObjectPool(stopTimePrefab, MaxPoolSize, InitialPoolSize);
		shieldPool = new GameObjectPool(shieldPrefab, MaxPoolSize, InitialPoolSize);
		destroyAllBallsPool = new GameObjectPool(destroyAllBallsPrefab, MaxPoolSize, InitialPoolSize);
		doubleHookPool = new GameObjectPool(doubleHookPrefab, MaxPoolSize, InitialPoolSize);
	}
	
	public GameObject CreateNewPowerUp(PowerUpType type, Vector3 position) {
		
		// Stays null for an unknown type or when Pop returns nothing, and the caller then receives
		// null.
		GameObject newPowerUp = null;		
		switch (type) {
		case PowerUpType.ExtraLife:
			newPowerUp = extraLifePool.Pop();
			break;
		case PowerUpType.SlowDownTime:
			newPowerUp = slowDownTimePool.Pop();
			break;
		case PowerUpType.StopTime:
			newPowerUp = stopTimePool.Pop();
			break;
		case PowerUpType.Shield:
			newPowerUp = shieldPool.Pop();
			break;
		case PowerUpType.DestroyAllBalls:
			newPowerUp = destroyAllBallsPool.Pop();
			break;
		case PowerUpType.DoubleHook:
			newPowerUp = doubleHookPool.Pop();
			break;
		default:
			DebugUtils.Assert(false, "Unknown power up type: " + type + ". Make sure you update this method if you change the power up types");
			break;
		}
		
		if (newPowerUp != null) {
			// Clearing the parent puts the instance at the scene root, so the position below is in
			// world space.
			newPowerUp.transform.parent = null;
			newPowerUp.transform.position = position;
			BackgroundController.MoveToSamePlane(newPowerUp.transform, position);
		}
		
		return newPowerUp;
	}
}
