/*
 * Makes a switch-driven door that slides its visuals between downOffset and upOffset at speed
 * units per second. SwitchOn and SwitchOff only choose a moving state, and Update then steps the
 * visuals until they settle in Up or Down. invertSwitchOnOff swaps which signal opens, and
 * canMoveDown gates closing in that mode. switchAlwaysChangesState makes either signal reverse the
 * current direction.
 */
using UnityEngine;

public class MechanicDoor : BaseSwitchConnectedObj
{
	public enum DoorState
	{
		Down,
		MovingUp,
		Up,
		MovingDown,
		
		Count,
	}
	
	public Transform doorVisuals;
	public float speed = 10.0f;
	public DoorState initialState;
	public bool canMoveDown;
	public bool invertSwitchOnOff;
	public bool switchAlwaysChangesState;
	
	public Vector3 upOffset = new Vector3(0.0f, 8.0f, 0.0f);
	public Vector3 downOffset = new Vector3(0.0f, 0.0f, 0.0f);
	
	
	private DoorState state;
	
	
	// Use this for initialization
	void Start ()
	{
		// An initial MovingUp or MovingDown leaves the visuals where they are and moves from
		// there.
		state = initialState;
		if(state == DoorState.Up)
		{
			doorVisuals.localPosition = upOffset;
		}
		else if(state == DoorState.Down)
		{
			doorVisuals.localPosition = downOffset;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		float deltaTime = Time.deltaTime;
		switch(state)
		{
		case DoorState.MovingUp:
			UpdateMovingUp(deltaTime);
			break;
		case DoorState.MovingDown:
			UpdateMovingDown(deltaTime);
			break;
		}
	}
	
	public void UpdateMovingUp (float dt)
	{
		Vector3 position = doorVisuals.localPosition;
		Vector3 movement = upOffset - position;
		float distToMove = movement.magnitude;

		// The door snaps to the target when one step would reach it. For example, speed 10 at dt
		// 0.02 moves 0.2 per frame, so 8 units take 40 frames.
		float fullMovementDist = speed * dt;
		if(distToMove > fullMovementDist)
		{
			movement = fullMovementDist * movement.normalized;
			doorVisuals.localPosition += movement;
		}
		else
		{
			doorVisuals.localPosition = upOffset;
			state = DoorState.Up;
		}
	}
	
	public void UpdateMovingDown (float dt)
	{
		Vector3 position = doorVisuals.localPosition;
		Vector3 movement = downOffset - position;
		float distToMove = movement.magnitude;

		float fullMovementDist = speed * dt;
		if(distToMove > fullMovementDist)
		{
			movement = fullMovementDist * movement.normalized;
			doorVisuals.localPosition += movement;
		}
		else
		{
			doorVisuals.localPosition = downOffset;
			state = DoorState.Down;
		}
	}

	public override void SwitchOn ()
	{
		// In toggle mode the other flags are ignored. A closed or closing door starts opening, and
		// any other state, Up included, starts closing even when canMoveDown is false.
		if(!switchAlwaysChangesState)
		{
			if(!invertSwitchOnOff)
			{
				// A door already up or opening is left unchanged.
				if(state == DoorState.Down || state == DoorState.MovingDown)
				{
					state = DoorState.MovingUp;
				}
			}
			else
			{
				if(canMoveDown)
				{
					if(state == DoorState.Up || state == DoorState.MovingUp)
					{
						state = DoorState.MovingDown;
					}
				}
			}
		}
		else
		{
			if(state == DoorState.Down || state == DoorState.MovingDown)
			{
				state = DoorState.MovingUp;
			}
			else
			{
				state = DoorState.MovingDown;
			}
		}
	}

	public override void SwitchOff ()
	{
		if(!switchAlwaysChangesState)
		{
			if(!invertSwitchOnOff)
			{
				// Closing in plain mode happens only if canMoveDown is set; otherwise SwitchOff
				// leaves the door open.
				if(canMoveDown)
				{
					if(state == DoorState.Up || state == DoorState.MovingUp)
					{
						state = DoorState.MovingDown;
					}
				}
			}
			else
			{
				if(state == DoorState.Down || state == DoorState.MovingDown)
				{
					state = DoorState.MovingUp;
				}
			}
		}
		else
		{
			if(state == DoorState.Down || state == DoorState.MovingDown)
			{
				state = DoorState.MovingUp;
			}
			else
			{
				state = DoorState.MovingDown;
			}
		}
	}
}
