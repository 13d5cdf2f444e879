/// <summary>
/// Default gameplay state. It plays Idle on entry. Each frame it updates movement, weapon, magnet
/// hook and boots after the inputs, and it deactivates boots on exit.
/// </summary>
public class PlayerStateNormal : PlayerState
{
	public PlayerStateNormal(BaseStateMachine stateMachine) : base(stateMachine)
	{
	}
	
	public override int TypeIdentifier { get { return (int)LogicPlayer.PlayerState.Normal; } }
	
	public override void EnterState ()
	{
		base.EnterState ();
		player.Animator.Play("Idle");
	}
	
	public override void ExitState ()
	{
		base.ExitState ();
		player.DeactivateBoots();
	}
	
	public override void Update (float dt)
	{
		base.Update (dt);
		player.UpdateMovement(dt);
		player.UpdateWeapon(dt);
		player.UpdateMagnetHook(dt);
		player.UpdateBoots(dt);
	}
}
