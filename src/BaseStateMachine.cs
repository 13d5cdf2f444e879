using System;

/// <summary>
/// A machine of NumStates states, indexed 0..NumStates-1, with one current state. Changing to the
/// current state does nothing (the state is not exited and entered again).
/// </summary>
public abstract class BaseStateMachine
{
	protected int currState = -1;
	private BaseState[] states;

	public abstract int NumStates { get; }

	protected abstract BaseState CreateState(int stateType);

	protected virtual int GetInitialState()
	{
		return 0;
	}

	/// <summary>
	/// Creates every state, asking CreateState for each index in turn, then enters the initial one.
	/// </summary>
	protected void Init()
	{
		int numStates = NumStates;
		states = new BaseState[numStates];
		for (int i = 0; i < numStates; ++i)
		{
			states[i] = CreateState(i);
		}

		currState = -1;
		ChangeState(GetInitialState());
	}

	/// <summary>
	/// Updates the current state, then switches to the state it asks for, if different.
	/// </summary>
	public void Update(float dt)
	{
		BaseState state = GetStateAt(currState);
		if (state == null)
		{
			return;
		}

		state.Update(dt);

		// The update may have changed the state already: ask the one that is current now.
		state = GetStateAt(currState);
		if (state != null)
		{
			ChangeState(state.MustChangeState());
		}
	}

	/// <summary>
	/// Exits the current state and enters newState. Does nothing if newState is the current state or
	/// not a valid state.
	/// </summary>
	public void ChangeState(int newState)
	{
		if (newState == currState)
		{
			return;
		}

		BaseState next = GetStateAt(newState);
		if (next == null)
		{
			DebugUtils.Assert(false, "Invalid state to change to: " + newState);
			return;
		}

		BaseState prev = GetStateAt(currState);
		if (prev != null)
		{
			prev.ExitState();
		}

		currState = newState;
		next.EnterState();
	}

	/// <summary>
	/// ChangeState with a value of the machine's state enum.
	/// </summary>
	public void ChangeState(Enum newState)
	{
		ChangeState(Convert.ToInt32(newState));
	}

	/// <summary>
	/// The state object for a value of the machine's state enum, as T (null if it is not a T).
	/// </summary>
	public T GetState<T>(Enum state) where T : BaseState
	{
		return GetStateAt(Convert.ToInt32(state)) as T;
	}

	private BaseState GetStateAt(int index)
	{
		if (states == null || index < 0 || index >= states.Length)
		{
			return null;
		}
		return states[index];
	}
}
