using UnityEngine;

/// <summary>
/// A respawn point. When a player reaches it, it becomes the level's respawn point; when the
/// player respawns there, it puts the player back in play at its position.
/// </summary>
public class Checkpoint : MonoBehaviour
{
	/// <summary>
	/// Places the player at the checkpoint with its collider on and its controller reset.
	/// </summary>
	public void StartRespawningPlayer(LogicPlayer player)
	{
		player.Col.enabled = true;
		player.transform.position = transform.position;
		player.CharController.ResetState();
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		LogicPlayer player = other.GetComponent<LogicPlayer>();
		if (player == null || !BackgroundController.OnSamePlane(transform, player.transform))
		{
			return;
		}

		GameManager gameMgr = ObjectTracker.GetObject<GameManager>();
		if (gameMgr != null)
		{
			gameMgr.SetRespawnPoint(transform);
		}
	}
}
