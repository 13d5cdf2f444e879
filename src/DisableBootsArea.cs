/*
 * Makes a trigger zone that switches off an entering player's active boots. It also plays an
 * optional sound at the entering collider's transform.
 */
using UnityEngine;

public class DisableBootsArea : MonoBehaviour
{
	public AudioClip bootsDisabledSound;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	void OnTriggerEnter2D (Collider2D other)
	{
		LogicPlayer player = Utils.GetComponentInChildren<LogicPlayer>(other.gameObject, false);
		if(player != null)
		{
			// The sound plays only when boots were actually turned off, so a player without active
			// boots passes silently.
			if(player.BootsActive)
			{
				player.DeactivateBoots();
				
				if(bootsDisabledSound != null)
				{
					SFXManager sfxManager = ObjectTracker.GetObject<SFXManager>();
					if(sfxManager != null)
					{
						sfxManager.PlaySound(bootsDisabledSound, 1.0f, other.transform);
					}
				}
			}
		}
	}
}
