using UnityEngine;

/// <summary>
/// Only fires for the player, and only when both objects share a plane; zone must be set through
/// Init first, since it is never assigned elsewhere.
/// </summary>
[RequireComponent (typeof (Collider2D))]
public class ZoneEnterTrigger : MonoBehaviour
{
	Zone zone;

	void OnTriggerEnter2D (Collider2D collider)
	{
		// Make sure that it collided with the Player
		LogicPlayer player = collider.GetComponent<LogicPlayer> ();
		if ((player != null) && BackgroundController.OnSamePlane(player.transform, this.transform))
		{
			// Notify the Zone
			zone.PlayerEntersTrigger (player);
		}
	}

	public void Init(Zone zone)
	{
		this.zone = zone;
	}
}
