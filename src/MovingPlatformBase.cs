/*
 * Drives moving platforms. Start calls the overridable Init, and each physics step passes
 * DoFixedUpdate the fixed time step, multiplied by the game manager's BallTimeScale when one
 * exists. For example, 0.02 at scale 0.5 gives 0.01. Subclasses report their motion through
 * Velocity.
 */
using UnityEngine;

public abstract class MovingPlatformBase : MonoBehaviour
{
	protected bool initialized = false;

	public bool Initialized { get { return initialized; } }
	
	// Use this for initialization
	void Start ()
	{
		Init();
	}

	// Update is called once per frame
	void FixedUpdate ()
	{
		float dt = Time.fixedDeltaTime;
		
		GameManager gameManager = ObjectTracker.GetObject<GameManager>();
		if(gameManager != null)
		{
			dt *= gameManager.BallTimeScale;
		}
		
		DoFixedUpdate(dt);
	}
	
	protected virtual void Init ()
	{
		initialized = true;
	}
	
	protected virtual void DoFixedUpdate (float dt) {}
	
	public abstract Vector2 Velocity { get; }
}
