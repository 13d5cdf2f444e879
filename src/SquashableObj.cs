/*
 * Kills a player or destroys a ball that is caught between a top and a bottom SquashingZone
 * closing on it. The zones report themselves from their trigger callbacks. Each FixedUpdate checks
 * them and then clears both, so they must be reported again every physics step and both must be
 * present in the same step.
 */
using UnityEngine;

public class SquashableObj : MonoBehaviour {

	private SquashingZone topZone;
	public SquashingZone TopZone { 
		get { return topZone; }
		set { topZone = value; }
	}

	private SquashingZone bottomZone;
	public SquashingZone BottomZone {
		get { return bottomZone; }
		set { bottomZone = value; }
	}

	private LogicPlayer player;
	private Ball ball;

	// Use this for initialization
	void Start () {
		player = GetComponent<LogicPlayer>();
		ball = GetComponent<Ball>();
		// With neither a player nor a ball there is nothing to squash, so the component disables
		// itself.
		if (player == null && ball == null) {
			enabled = false;
		}
		DebugUtils.Assert(player != null || ball != null,
			"This component should live with a player or a ball!");
	}

	void FixedUpdate () {
		if (topZone != null && bottomZone != null) {
			Vector3 thisPos = transform.position;
			if (player != null) {
				thisPos = player.Center;
			}
			
			bool topIsMinimizing = true;
			if (topZone.Platform != null) {
				Vector3 topRelativePos = thisPos - topZone.transform.position;
				Vector3 topPlatVel = new Vector3(topZone.Platform.Velocity.x, topZone.Platform.Velocity.y, 0);
				float topDot = Vector3.Dot(topRelativePos, topPlatVel);
				// A positive dot means the platform moves toward the object. For an object 2 units
				// above the zone, (0,2)·(0,1) = 2 when its platform rises. A zone with no platform
				// counts as closing.
				topIsMinimizing = topDot > 0;
			}
			
			bool bottomIsMinimizing = true;
			// The bottom check is skipped once the top is not closing, since both must close.
			if (bottomZone.Platform != null && topIsMinimizing) {
				Vector3 bottomRelativePos = thisPos - bottomZone.transform.position;
				Vector3 bottomPlatVel = new Vector3(bottomZone.Platform.Velocity.x, bottomZone.Platform.Velocity.y, 0);
				float bottomDot = Vector3.Dot(bottomRelativePos, bottomPlatVel);
				bottomIsMinimizing = bottomDot > 0;
			}
			
			if (topIsMinimizing && bottomIsMinimizing) {
				if (player != null) {
					player.KillPlayer();
				}
				if (ball != null) {
					ball.DestroyObj();
				}
			}
		}
		topZone = null;
		bottomZone = null;
	}
}
