using UnityEngine;
using Vehicle;

/// <summary>The caller's concrete car: it drives with a ScriptedCarInput.</summary>
public class ExampleCar : Car
{
	public ScriptedCarInput.Phase[] phases;

	public ScriptedCarInput Input { get; private set; }

	protected override BaseCarInputController CreateInputController(InputType inputType)
	{
		Input = new ScriptedCarInput(inputType, phases);
		return Input;
	}
}

/// <summary>Inputs from a list of timed phases: each holds its pedals and steering until the next starts.</summary>
public class ScriptedCarInput : BaseCarInputController
{
	public struct Phase
	{
		public float start;		// seconds
		public float throttle;
		public float brake;
		public float steering;

		public Phase(float start, float throttle, float brake, float steering)
		{
			this.start = start;
			this.throttle = throttle;
			this.brake = brake;
			this.steering = steering;
		}
	}

	readonly Phase[] phases;

	public ScriptedCarInput(InputType type, Phase[] phases) : base(type)
	{
		this.phases = phases;
	}

	public Phase Current
	{
		get
		{
			Phase current = new Phase();
			foreach (Phase phase in phases)
			{
				if (Time.time >= phase.start)
				{
					current = phase;
				}
			}
			return current;
		}
	}

	public override void UpdateInputs()
	{
		Phase phase = Current;
		throttle = phase.throttle;
		brake = phase.brake;
		steering = phase.steering;
		handBrake = false;
		triggerBoost = false;
	}

	public override void RegisterCallbacks(bool register)
	{
		// Scripted inputs have no device events to listen to.
	}
}
