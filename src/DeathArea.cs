/*
 * Makes a trigger zone that passes deathTime to KillPlayer for an entering player. Otherwise it
 * destroys an entering destructible object or, failing that, a death sprite.
 */
using UnityEngine;

public class DeathArea : MonoBehaviour
{
	public float deathTime = 0.3f;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	void OnTriggerEnter2D (Collider2D other)
	{
		LogicPlayer player = Utils.GetComponentInChildren<LogicPlayer>(other.gameObject, false);
		if(player != null)
		{
			player.KillPlayer(deathTime);
		}
		else
		{
			DestructibleObject destructibleObj = other.GetComponent<DestructibleObject>();
			DeathSprite deathSprite = other.GetComponent<DeathSprite>();
			// A destructible object takes precedence, so a collider carrying both components only
			// gets DestroyObj.
			if(destructibleObj != null)
			{
				destructibleObj.DestroyObj();
			}
			else if(deathSprite != null)
			{
				deathSprite.DestroySprite();
			}
		}
	}
}
