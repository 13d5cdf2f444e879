using UnityEngine;

/// <summary>
/// On entry, spawns the player's death sprite at the player's position and scale. On exit,
/// re-enables the collider and stops the flashing effect.
/// </summary>
public class PlayerStateDead : PlayerState
{
	public PlayerStateDead(BaseStateMachine stateMachine) : base(stateMachine)
	{
	}
	
	public override int TypeIdentifier { get { return (int)LogicPlayer.PlayerState.Dead; } }

	public override void EnterState ()
	{
		base.EnterState ();
		GameObject deathSpriteObject = player.CreateDeathSpriteObject();
		// Skips placing the sprite when no object comes back or the object has no DeathSprite
		// component.
		DeathSprite sprite = deathSpriteObject != null ? deathSpriteObject.GetComponent<DeathSprite>() : null;
		if(sprite != null)
		{
			sprite.PlaceSprite(player.transform.position, player.transform.localScale);
		}
	}
	
	public override void ExitState ()
	{
		base.ExitState ();
		// The collider is turned back on here because PlayerStateDying turned it off.
		player.Col.enabled = true;
        player.FinishFlashingCharacter();
	}
	
	public override void Update (float dt)
	{
		base.Update (dt);
	}
	
	public override int MustChangeState ()
	{
		return base.MustChangeState ();
	}
}
