/*
 * Lets switches start the MovingPlatform on the same object and, only if allowStopPlatform is set,
 * stop it. The platform's configured speed is saved at Start, zeroed while stopped and restored on
 * SwitchOn.
 */
using UnityEngine;

[RequireComponent(typeof(MovingPlatform))]
public class MovingPlatformButtonConnection : BaseSwitchConnectedObj
{
	private MovingPlatform movingPlatform;
	private bool stopped = true;
	private float platformSpeed = 10.0f;
	
	public bool startStopped = true;
	public bool allowStopPlatform = false;
	
	// Use this for initialization
	void Start ()
	{
		movingPlatform = GetComponent<MovingPlatform>();
		platformSpeed = movingPlatform.speed;
		stopped = startStopped;
		
		if(startStopped)
		{
			// Both speed and Stopped are set, so nothing moves until SwitchOn.
			movingPlatform.speed = 0.0f;
			movingPlatform.Stopped = true;
		}
	}

	public override void SwitchOn ()
	{
		if(stopped)
		{
			stopped = false;
			movingPlatform.speed = platformSpeed;
			movingPlatform.Stopped = false;
		}
	}

	public override void SwitchOff ()
	{
		if(!stopped && allowStopPlatform)
		{
			stopped = true;
			movingPlatform.speed = 0.0f;
			movingPlatform.Stopped = true;
		}
	}
}
