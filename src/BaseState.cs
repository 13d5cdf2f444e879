/// <summary>
/// One state of a BaseStateMachine. timer counts the seconds spent in the state since it was
/// entered; active is true while it is the machine's current state.
/// </summary>
public abstract class BaseState
{
	protected BaseStateMachine stateMachine;
	protected float timer;
	protected bool active;

	public BaseState(BaseStateMachine sm)
	{
		stateMachine = sm;
	}

	/// <summary>
	/// The state's index in its machine.
	/// </summary>
	public abstract int TypeIdentifier { get; }

	public virtual void EnterState()
	{
		timer = 0.0f;
		active = true;
	}

	public virtual void ExitState()
	{
		active = false;
	}

	public virtual void Update(float dt)
	{
		timer += dt;
	}

	/// <summary>
	/// Asked after every Update: the state to switch to. The default keeps the current one.
	/// </summary>
	public virtual int MustChangeState()
	{
		return TypeIdentifier;
	}
}
