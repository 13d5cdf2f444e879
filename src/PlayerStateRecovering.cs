using UnityEngine;

/// <summary>
/// Normal play with the player moved to the RespawningPlayers layer and flashing. Once
/// timeRecoveringAfterHit seconds have passed, MustChangeState returns Normal.
/// </summary>
public class PlayerStateRecovering : PlayerStateNormal
{
    private int respawnLayer;
    private int normalLayer;

	public PlayerStateRecovering(BaseStateMachine stateMachine) : base(stateMachine)
	{
        normalLayer = LayerMask.NameToLayer("Players");
        respawnLayer = LayerMask.NameToLayer("RespawningPlayers");
	}
	
	public override int TypeIdentifier { get { return (int)LogicPlayer.PlayerState.Recovering; } }
	
	public override void EnterState ()
	{
		base.EnterState ();
        player.Col.enabled = true;
        // The layer change is applied to the player object and all its children.
        Utils.SetLayerRecursively(player.gameObject, respawnLayer);
        player.CharController.ResetState();
        player.CharController.SetMovementInputs(new Vector2(0f, 0f), false);
        player.StartFlashingCharacter();
	}
	
	public override void ExitState ()
	{
        // Sets active itself instead of calling base.ExitState, so PlayerStateNormal's boot
        // deactivation is skipped.
        active = false;
        player.Col.enabled = true;
        Utils.SetLayerRecursively(player.gameObject, normalLayer);
        player.FinishFlashingCharacter();
	}
	
	public override void Update (float dt)
	{
		base.Update (dt);
        // The flashing is driven by the inherited timer, the time spent in this state.
        player.UpdateFlashingCharacter(timer);
	}
	
	public override int MustChangeState ()
	{
		// Example: with timeRecoveringAfterHit 2, the base rule decides until timer reaches 2,
		// after which Normal is returned.
		if(timer < player.timeRecoveringAfterHit)
		{
			return base.MustChangeState ();
		}
		return (int)LogicPlayer.PlayerState.Normal;
	}
}
