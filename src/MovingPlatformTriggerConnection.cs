/*
 * Holds the linked MovingPlatform still until a LogicPlayer on the same plane enters this trigger,
 * then starts it. Nothing in this component stops it again except a respawn. With
 * resetPointOnDeath set, each player respawn sends the platform back to its first point and stops
 * it until the next entry.
 */
using UnityEngine;

public class MovingPlatformTriggerConnection : MonoBehaviour
{
	public MovingPlatform movingPlatform;
	public bool resetPointOnDeath;
	
	// Private stuff
	private bool stopped = true;
	private float platformSpeed = 10.0f;
	
	// Not modifiable
	public const bool allowStopPlatform = false;
	public const bool startStopped = true;
	
	// Use this for initialization
	void Start ()
	{
		DebugUtils.Assert(movingPlatform != null, "Error the moving associated platform to [" + gameObject.name + "] is null");
	
		// The configured speed is saved before zeroing so SwitchOn can restore it.
		platformSpeed = movingPlatform.speed;
		stopped = true;
		movingPlatform.speed = 0.0f;
		movingPlatform.Stopped = true;
		
		GameManager gameManager = ObjectTracker.GetObject<GameManager>();
		gameManager.PlayerRespawned += OnPlayerRespawned;
	}

	void OnTriggerEnter2D (Collider2D other)
	{
		if(other.GetComponent<LogicPlayer>() != null && BackgroundController.OnSamePlane(other.transform, transform))
		{
			SwitchOn();
		}
	}

	public void SwitchOn ()
	{
		if(stopped)
		{
			stopped = false;
			movingPlatform.speed = platformSpeed;
			movingPlatform.Stopped = false;
		}
	}

	public void OnPlayerRespawned (LogicPlayer player)
	{
		if(resetPointOnDeath)
		{
			movingPlatform.Reset();
			// Setting stopped again lets the next trigger entry pass the check in SwitchOn and
			// clear Stopped.
			movingPlatform.Stopped = true;
			stopped = true;
		}
	}
}
