/*
 * Holds level-wide settings (gravity and playable bounds) and one object pool per destructible
 * platform prefab, found by the platformName on each prefab's DestructiblePlatform component. Init
 * builds the pools once, from Start or lazily from the first lookup, and passes this manager to
 * every CloudMovement in the scene. Awake registers it with ObjectTracker so other objects can
 * fetch it.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour {
	
	public GameObject[] destructiblePlatformPrefabs;
	
	private GameObjectPool[] destructiblePlatformPools;

	public float gravity = -1.0f;
	public Vector2 boundsMin = new Vector2(-250.0f, 0.0f);
	public Vector2 boundsMax = new Vector2(250.0f, 100.0f);
	
	public float distToTopToDeactivateBoots = 8.0f;

	public float HeightToDeactivateBoots {
		get {
			// With the default bounds this gives 100 - 8 = 92.
			return boundsMax.y - distToTopToDeactivateBoots;
		}
	}
	
	// Use this for initialization
	void Awake () {
		ObjectTracker.RegisterObject(this);
	}
	
	void OnDestroy() {
		ObjectTracker.UnregisterObject(this);
	}
	
	void Start() {
		Init();
	}
	
	private void Init() {
		if (destructiblePlatformPools != null) {
			return;
		}		
		
		destructiblePlatformPools = new GameObjectPool[destructiblePlatformPrefabs.Length];
		for (int i = 0; i < destructiblePlatformPrefabs.Length; i++) {
			// The arguments follow the same (prefab, max, initial) order that PowerUpManager uses,
			// so 128 is the maximum and 32 the initial count.
			destructiblePlatformPools[i] = new GameObjectPool(destructiblePlatformPrefabs[i], 128, 32);
		}
		
		CloudMovement[] clouds = FindObjectsOfType<CloudMovement>();
		for (int i = 0; i < clouds.Length; i++) {
			clouds[i].SetLevelManager(this);
		}
	}

	public GameObjectPool GetPoolForDestructiblePlatform(string name) {
		if (destructiblePlatformPools == null) {
			Init();
		}
		// Prefabs and pools share indices, so the match found on the prefab returns the pool at
		// the same index. An unknown name returns null.
		for (int i = 0; i < destructiblePlatformPrefabs.Length; i++) {
			DestructiblePlatform dest = destructiblePlatformPrefabs[i].GetComponent<DestructiblePlatform>();
			if (dest.platformName == name) {
				return destructiblePlatformPools[i];
			}
		}
		return null;
	}
}
