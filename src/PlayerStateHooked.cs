/// <summary>
/// Each frame, the base class updates inputs, then movement, the hooked weapon and the boots are
/// updated in that order. Entry and exit add nothing to the base state.
/// </summary>
public class PlayerStateHooked : PlayerState
{
	public PlayerStateHooked(BaseStateMachine stateMachine) : base(stateMachine)
	{
	}
	
	public override int TypeIdentifier { get { return (int)LogicPlayer.PlayerState.Hooked; } }
	
	public override void EnterState ()
	{
		base.EnterState ();
	}
	
	public override void ExitState ()
	{
		base.ExitState ();
	}
	
	public override void Update (float dt)
	{
		base.Update (dt);
		player.UpdateMovement(dt);
		player.UpdateHookedWeapon(dt);
		player.UpdateBoots(dt);
	}
}
