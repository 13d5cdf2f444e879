/*
 * A trigger that, on each stay, reports itself as the top or bottom zone of any SquashableObj on
 * the same plane. It exposes the MovingPlatform found on it or above it, which may be null.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class SquashingZone : MonoBehaviour {

	public bool isTopZone = false;
	
	private MovingPlatform movingPlatform;
	public MovingPlatform Platform {
		get { return movingPlatform; }
	}
	
	// Use this for initialization
	void Start () {
		movingPlatform = GetComponentInParent<MovingPlatform>();
	}
	
	private void OnTriggerStay2D(Collider2D other) {
		SquashableObj squishable = other.GetComponent<SquashableObj>();
		if (squishable != null && BackgroundController.OnSamePlane(other.transform, transform)) {
			if (isTopZone) {
				squishable.TopZone = this;
			}
			else {
				squishable.BottomZone = this;
			}
		}
	}
}
