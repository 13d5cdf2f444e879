/*
 * A magnet that cycles through its waypoints. It moves toward the current one at speed units per
 * second through its Rigidbody2D. Once within 0.05 units it waits that waypoint's waitTime, then
 * advances to the next, wrapping to the first. DoUpdate replaces the base version without calling
 * it, so the focus timeout never runs here.
 */
using UnityEngine;

public class MovingMagnet : BaseMagnet {
	public enum State {
		Moving,
		Waiting,
		
		Count
	}
	
	public MagnetWaypoint[] waypoints;
	public float speed = 4;
	
	private State state;
	private float timer;
	private Rigidbody2D rb;
	
	private int currentWaypoint;
	
	private MagnetWaypoint CurrWaypoint {
		get { return waypoints[currentWaypoint]; }
	}
	
	protected override void Init() {
		if (initialized) {
			return;
		}
		
		// The Rigidbody2D is cached before base.Init runs, because base.Init sets initialized.
		rb = GetComponent<Rigidbody2D>();
		base.Init();
	}
	
	protected override void DoUpdate(float dt) {
		switch (state) {
		case State.Moving:
			UpdateMoving(dt);
			break;
		case State.Waiting:
			UpdateWaiting(dt);
			break;
		default:
			DebugUtils.Assert(false, "Unknown state: " + state);
			break;
		}
	}
	
	private void UpdateMoving(float dt) {
		
		MagnetWaypoint wayp = CurrWaypoint;
		Vector3 thisPos = transform.position;
		Vector3 toWaypoint = wayp.transform.position - thisPos;
		float remainingDist = toWaypoint.magnitude;
		Vector3 movement = new Vector3(0, 0, 0);
		if (remainingDist > Mathf.Epsilon) {
			float maxMovement = speed * dt;
			// The clamp prevents overshoot. At speed 4 and dt 0.02 the step is 0.08, but with 0.03
			// left the magnet moves only 0.03.
			float distToMove = Mathf.Clamp(remainingDist, 0, maxMovement);
			movement = (distToMove / remainingDist) * toWaypoint;
		}
		
		Vector3 newPos = thisPos + movement;
		Vector2 newPos2 = new Vector2(newPos.x, newPos.y);
		
		rb.MovePosition(newPos2);
		
		if (remainingDist < 0.05f) {
			state = State.Waiting;
			timer = 0;
		}
	}
	
	private void UpdateWaiting(float dt) {
		timer += dt;
		float waitTime = CurrWaypoint.waitTime;
		if (timer >= waitTime) {
			state = State.Moving;
			// The modulo wraps the index: with 3 waypoints, index 2 goes back to 0.
			currentWaypoint = (currentWaypoint + 1) % waypoints.Length;
		}
	}
}
