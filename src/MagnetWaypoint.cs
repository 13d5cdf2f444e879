/*
 * Marks one stop on a MovingMagnet path and how long to pause there.
 */
using UnityEngine;

public class MagnetWaypoint : MonoBehaviour {
	public float waitTime;
}
