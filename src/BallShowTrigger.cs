/*
 * Fires PlayerEntersTriggerEvent when a LogicPlayer collider enters this 2D trigger and
 * OnSamePlane holds for both.
 */
using UnityEngine;

public class BallShowTrigger : MonoBehaviour
{
	public event BallShowTriggerDelegate PlayerEntersTriggerEvent;
	
	private void OnTriggerEnter2D(Collider2D other)
	{
		LogicPlayer player = other.GetComponent<LogicPlayer>();
		
		if (player != null && BackgroundController.OnSamePlane(player.transform, transform))
		{
			if (PlayerEntersTriggerEvent != null)
			{
				PlayerEntersTriggerEvent();
			}
		}
	}
}
