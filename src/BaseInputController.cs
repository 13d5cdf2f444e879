/*
 * Holds one frame of player input behind public properties that derived controllers write through
 * protected setters. The constructor and every Update call Reset, which zeroes all values. Any
 * input a derived class reports must therefore be written after the base Update runs, or it is
 * cleared in the same frame.
 */
using UnityEngine;

public abstract class BaseInputController
{
	protected Vector2 movement;
	protected Vector2 direction;
	protected bool prepareShot;
	protected bool fireShot;
	protected bool jump;
	protected bool shootMagneticHook;
	protected bool useBoots;
	protected float ropeChange;
	protected bool pause;

	public BaseInputController()
	{
		Reset();
	}

	public abstract InputType Type
	{
		get;
	}

	public virtual Vector2 Movement
	{
		get { return movement; }
		protected set { movement = value; }
	}

	public virtual Vector2 Direction
	{
		get { return direction; }
		protected set { direction = value; }
	}

	public virtual bool PrepareShot
	{
		get { return prepareShot; }
		protected set { prepareShot = value; }
	}

	public virtual bool FireShot
	{
		get { return fireShot; }
		protected set { fireShot = value; }
	}

	public virtual bool Jump
	{
		get { return jump; }
		protected set { jump = value; }
	}

	public virtual bool ShootMagneticHook
	{
		get { return shootMagneticHook; }
		protected set { shootMagneticHook = value; }
	}

	public virtual bool UseBoots
	{
		get { return useBoots; }
		protected set { useBoots = value; }
	}

	public virtual float RopeChange
	{
		get { return ropeChange; }
		protected set { ropeChange = value; }
	}

	public virtual bool Pause
	{
		get { return pause; }
		protected set { pause = value; }
	}

	/// <summary>
	/// This only clears the state, so an override that reads a device should call it first and then
	/// set values, because calling it afterwards would erase them.
	/// </summary>
	public virtual void Update(float dt)
	{
		Reset();
	}

	public void Reset()
	{
		movement = new Vector2(0.0f, 0.0f);
		direction = new Vector2(0.0f, 0.0f);
		prepareShot = false;
		fireShot = false;
		jump = false;
		shootMagneticHook = false;
		useBoots = false;
		ropeChange = 0.0f;
		pause = false;
	}
}
