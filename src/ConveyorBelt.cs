/*
 * Makes a stationary platform that never moves itself and reports the constant inspector velocity,
 * by default 10 units per second along x, as its Velocity.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class ConveyorBelt : MovingPlatformBase
{
	public Vector2 velocity = new Vector2(10.0f, 0.0f);
	
	public override Vector2 Velocity { get { return velocity; } }
	
	protected override void Init ()
	{
		if(initialized)
		{
			return;
		}
	
		base.Init ();
	}
}
