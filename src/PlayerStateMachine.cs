/// <summary>
/// Runs the state machine for one LogicPlayer. The constructor stores the player before calling
/// Init, and PlayerState's constructor reads it back through Player. NumStates comes from the
/// enum's Count value, and the machine starts in Normal.
/// </summary>
public class PlayerStateMachine : BaseStateMachine
{
	private LogicPlayer player;

	public PlayerStateMachine(LogicPlayer player)
	{
		this.player = player;
		Init();
	}

	public LogicPlayer Player
	{
		get { return player; }
	}

	public LogicPlayer.PlayerState CurrState
	{
		// Casts the base machine's integer current state back to the enum.
		get { return (LogicPlayer.PlayerState)currState; }
	}

	public override int NumStates
	{
		get { return (int)LogicPlayer.PlayerState.Count; }
	}

	/// <summary>
	/// Maps each of the seven enum values to its state class; any other value asserts and returns
	/// null.
	/// </summary>
	protected override BaseState CreateState(int stateType)
	{
		PlayerState state = null;
		LogicPlayer.PlayerState playerState = (LogicPlayer.PlayerState)stateType;
		switch(playerState)
		{
		case LogicPlayer.PlayerState.Normal:
			state = new PlayerStateNormal(this);
			break;
		case LogicPlayer.PlayerState.PreparingShot:
			state = new PlayerStatePreparingShot(this);
			break;
		case LogicPlayer.PlayerState.Hooked:
			state = new PlayerStateHooked(this);
			break;
		case LogicPlayer.PlayerState.InCutscene:
			state = new PlayerStateInCutscene(this);
			break;
		case LogicPlayer.PlayerState.Dying:
			state = new PlayerStateDying(this);
			break;
		case LogicPlayer.PlayerState.Dead:
			state = new PlayerStateDead(this);
			break;
		case LogicPlayer.PlayerState.Recovering:
			state = new PlayerStateRecovering(this);
			break;
		default:
			DebugUtils.Assert(false, "Unknown state: " + playerState + " (" + stateType + ")");
			break;
		}
		return state;
	}

	protected override int GetInitialState()
	{
		return (int)LogicPlayer.PlayerState.Normal;
	}
}
