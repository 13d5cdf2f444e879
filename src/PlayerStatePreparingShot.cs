using UnityEngine;

/// <summary>
/// Aiming state. On entry it plays the aim animation, using the boots variant when boots are
/// enabled, and zeroes horizontal velocity. Each frame it holds movement inputs at zero, updates
/// the weapon and magnet hook, and returns to Normal once the player cannot fire or holds neither
/// aim input.
/// </summary>
public class PlayerStatePreparingShot : PlayerState
{
	public PlayerStatePreparingShot(BaseStateMachine stateMachine) : base(stateMachine)
	{
	}
	
	public override int TypeIdentifier { get { return (int)LogicPlayer.PlayerState.PreparingShot; } }
	
	public override void EnterState ()
	{
		base.EnterState ();
		if(player.BootsEnabled)
		{
			player.Animator.Play("AimWithBoots");
		}
		else
		{
			player.Animator.Play("Aim");
		}
		Vector2 velocity = player.CharController.Velocity;
		velocity.x = 0f;
		player.CharController.Velocity = velocity;
	}
	
	public override void ExitState ()
	{
		base.ExitState ();
		// Clears the player's shot preparation time however the state ends.
		player.ResetTimePreparingShot();
	}
	
	public override void Update (float dt)
	{
		base.Update (dt);
		player.CharController.SetMovementInputs(new Vector2(0f, 0f), false);
		player.UpdateWeapon(dt);
		player.UpdateMagnetHook(dt);

		// Leaves when CanFire is false or when both PrepareShot and ShootMagneticHook are
		// released.
		if(!player.CanFire || (!player.Inputs.PrepareShot && !player.Inputs.ShootMagneticHook))
		{
			stateMachine.ChangeState((int)LogicPlayer.PlayerState.Normal);
		}
	}
}
