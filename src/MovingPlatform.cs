/*
 * Makes a kinematic platform that loops through its route points at a constant speed. It waits
 * initialWaitTime, moves to the next point, pauses waitingTimeAtWaypoints, and repeats, wrapping
 * from the last point to the first. Each scaled physics step runs the current state's handler,
 * which moves the body with MovePosition and sets the velocity reported through Velocity. Reset
 * returns it to the first point in the initial wait, and Stopped freezes it.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(BoxCollider2D))]
public class MovingPlatform : MovingPlatformBase
{
	public enum State
	{
		WaitingInitialTime,
		WaitingAtWaypoint,
		Moving,

		Count,
	}

	public Transform[] routePoints = new Transform[2];
	public float speed = 10.0f;
	public float waitingTimeAtWaypoints = 0.5f;
	
	public float initialWaitTime = 0.0f;
	private State state;
	private float timer;
	/// <summary>
	/// Start index of the segment being travelled or just finished. It advances only when a
	/// waypoint wait ends.
	/// </summary>
	private int currIniPoint = 0;
	
	private bool stopped = false;
	private Vector2 vel = new Vector2(0.0f, 0.0f);
	private Rigidbody2D rb;
	
	public override Vector2 Velocity { get { return vel; } }
	
	public bool Stopped
	{
		get { return stopped; }
		set { stopped = value; }
	}
	
	public int CurrIniPoint { get { return currIniPoint; } }
	/// <summary>
	/// For example, with 3 points, index 2 maps to end 0, closing the loop.
	/// </summary>
	public int CurrEndPoint { get { return currIniPoint < routePoints.Length-1 ? currIniPoint+1 : 0; } }
	
	protected override void Init ()
	{
		if(initialized)
		{
			return;
		}
	
		rb = GetComponent<Rigidbody2D>();
		rb.isKinematic = true;
		
		// Reset uses rb, so it must come after the body is cached.
		Reset();
	
		base.Init ();
	}
	
	protected override void DoFixedUpdate (float dt)
	{
		// When stopped the platform freezes in its current state and timer, and reports no speed.
		if(stopped)
		{
			vel = new Vector2(0.0f, 0.0f);
			return;
		}
	
		switch(state)
		{
		case State.WaitingInitialTime:
			UpdateWaitingInitialTime(dt);
			break;
		case State.WaitingAtWaypoint:
			UpdateWaiting(dt);
			break;
		case State.Moving:
			UpdateMoving(dt);
			break;
		default:
			DebugUtils.Assert(false, "Unknown state: " + state);
			break;
		}	
	}
	
	public void Reset ()
	{
		transform.position = routePoints[0].position;
		currIniPoint = 0;
		vel = CalculateSpeed(currIniPoint);
		
		rb.velocity = new Vector2(0.0f, 0.0f);
   	 	rb.angularVelocity = 0.0f;
   	 	
   	 	state = State.WaitingInitialTime;
   	 	timer = 0.0f;
	}
	
	private Vector2 CalculateSpeed (int iniPoint)
	{
		// The method also writes the field, so Velocity reports the value it returns.
		vel = new Vector2(0.0f, 0.0f);
		
		if(state == State.Moving && !stopped)
		{
			int endPoint = iniPoint < routePoints.Length-1 ? iniPoint+1 : 0;
			Vector3 movement = routePoints[endPoint].position - routePoints[iniPoint].position;
			movement.Normalize();
			vel = speed * movement;
		}
		
		return vel;
	}
	
	private void UpdateMoving (float dt)
	{
		Vector3 endPosition = routePoints[CurrEndPoint].position;
		Vector3 currPosition = transform.position;
		Vector2 movement = new Vector2(endPosition.x - currPosition.x, endPosition.y - currPosition.y);
		
		float distToMove = movement.magnitude;
		if(distToMove > 0.0f)
		{
			float moveAmount = speed * dt;
			moveAmount = Mathf.Min(moveAmount, distToMove);
			// vel stays at full speed toward the target even on a shortened last step. For
			// example, speed 10, dt 0.02 and 0.1 left gives a 0.1 move but a velocity of length
			// 10.
			vel = (speed / distToMove) * movement;
			Vector2 stepMovement = (moveAmount / distToMove) * movement;
			
			rb.MovePosition(new Vector2(currPosition.x, currPosition.y) + stepMovement);
			
			// Arrival is judged on this step's move, so the wait begins in the same step the final
			// MovePosition is issued.
			if(moveAmount >= distToMove - Mathf.Epsilon)
			{
				state = State.WaitingAtWaypoint;
				timer = 0.0f;
			}
		}
		else
		{
			state = State.WaitingAtWaypoint;
			timer = 0.0f;
		}

		// The body's velocity is cleared each step so only MovePosition moves it.
		rb.velocity = new Vector2(0.0f, 0.0f);
   	 	rb.angularVelocity = 0.0f;
	}
	
	private void UpdateWaiting (float dt)
	{
		timer += dt;
		if(timer >= waitingTimeAtWaypoints)
		{
			// The segment advances only when leaving the waypoint, wrapping past the last point.
			currIniPoint = (currIniPoint + 1) % routePoints.Length;
			
			state = State.Moving;
			timer = 0.0f;
		}
		
		vel = new Vector2(0.0f, 0.0f);
		rb.velocity = new Vector2(0.0f, 0.0f);
   	 	rb.angularVelocity = 0.0f;
	}
	
	private void UpdateWaitingInitialTime (float dt)
	{
		timer += dt;
		if(timer >= initialWaitTime)
		{
			state = State.Moving;
			timer = 0.0f;
		}
		
		vel = new Vector2(0.0f, 0.0f);
		rb.velocity = new Vector2(0.0f, 0.0f);
   	 	rb.angularVelocity = 0.0f;
	}
}
