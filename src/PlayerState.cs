/// <summary>
/// Base for the player states. It keeps the LogicPlayer of the owning PlayerStateMachine and
/// updates the player's inputs each frame after the base state update.
/// </summary>
public abstract class PlayerState : BaseState
{
	protected LogicPlayer player;

	public PlayerState(BaseStateMachine stateMachine) : base(stateMachine)
	{
		player = ((PlayerStateMachine)stateMachine).Player;
	}

	public PlayerStateMachine PlayerStateMachine
	{
		get { return (PlayerStateMachine)stateMachine; }
	}
	
	public override void Update (float dt)
	{
		base.Update (dt);
		player.Inputs.Update(dt);
	}
}
