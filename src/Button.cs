/*
 * Makes a switch that a hook can press. A hook hitting it against its facing presses it, or
 * releases it if canSwitchOff allows. Either change swaps the sprite and sends SwitchOn or
 * SwitchOff to each non-null connected object. Press and Unpress act only on a real state change,
 * so repeated calls never notify the connected objects twice. Start caches the sprite renderer
 * that both of them use, so it must run first.
 */
using UnityEngine;

public class Button : DestructibleObject
{
	public enum ButtonState
	{
		NotPressed,
		Pressed,
	}
	
	public Sprite notPressedSprite;
	public Sprite pressedSprite;
	public BaseSwitchConnectedObj[] connectedObjs;
	public bool canSwitchOff;
	
	private SpriteRenderer spriteRenderer;
	private ButtonState state = ButtonState.NotPressed;
	
	public bool Pressed { get { return state == ButtonState.Pressed; } }
	
	// Use this for initialization
	void Start () 
	{
		spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		spriteRenderer.sprite = notPressedSprite;
		state = ButtonState.NotPressed;
	}

	public void Press()
	{
		if(state == ButtonState.NotPressed)
		{
			state = ButtonState.Pressed;
			spriteRenderer.sprite = pressedSprite;
			
			for(int i=0; i<connectedObjs.Length; ++i)
			{
				if(connectedObjs[i] != null)
				{
					connectedObjs[i].SwitchOn();
				}
			}
		}
	}
	
	public void Unpress()
	{
		if(state == ButtonState.Pressed)
		{
			state = ButtonState.NotPressed;
			spriteRenderer.sprite = notPressedSprite;
		
			for(int i=0; i<connectedObjs.Length; ++i)
			{
				if(connectedObjs[i] != null)
				{
					connectedObjs[i].SwitchOff();
				}
			}
		}
	}
	
	public override bool HitHook (Hook hook)
	{
		bool hookStops = false;
	
		Vector3 up = transform.up;
		Vector2 up2 = new Vector2(up.x, up.y);
		Vector2 dir = hook.Dir;
		// The hit counts only when the hook travels against the button's local up. For example, a
		// hook moving straight down onto an upright button gives a dot of -1. A dot of -0.1 or
		// more returns false, so the hook is not stopped.
		float dot = Vector2.Dot(up2, dir);
		if(dot < -0.1f)
		{
			if(state == ButtonState.NotPressed)
			{
				Press();
			}
			else if(canSwitchOff)
			{
				Unpress();
			}
			hookStops = true;
		}
		
		return hookStops;
	}
	
	public override void DestroyObj ()
	{
		// Don't do anything, don't destroyt the button
	}
}
