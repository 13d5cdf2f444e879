/*
 * Tracks the world-space top and bottom of a ladder's box collider. It registers itself with a
 * character controller on the same plane that enters, and clears the link when that controller
 * leaves. Both ends are recomputed every frame, so a moving ladder stays correct.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class Ladder : MonoBehaviour
{
	BoxCollider2D col;

	private Vector2 bottom;
	private Vector2 top;
	
	public Vector2 Bottom { get { return bottom; } }
	public Vector2 Top { get { return top; } }
	
	// Use this for initialization
	void Start ()
	{
		col = GetComponent<BoxCollider2D>();
		
		Vector2 position = new Vector2(transform.position.x, transform.position.y) + col.offset;
		// The ends sit at the collider's horizontal centre. For example, position (2,0), offset
		// (0,1) and height 6 give bottom (2,-2) and top (2,4).
		bottom = position - new Vector2(0.0f, 0.5f*col.size.y);
		top = position + new Vector2(0.0f, 0.5f*col.size.y);
	}
	
	void Update ()
	{
		Vector2 position = new Vector2(transform.position.x, transform.position.y) + col.offset;
		bottom = position - new Vector2(0.0f, 0.5f*col.size.y);
		top = position + new Vector2(0.0f, 0.5f*col.size.y);
	}
	
	void OnTriggerEnter2D (Collider2D col)
	{
		CharacterController2D controller = col.GetComponent<CharacterController2D>();
		if(controller != null && BackgroundController.OnSamePlane(transform, controller.transform))
		{
			controller.OverLadder = this;
		}
	}
	
	void OnTriggerExit2D (Collider2D col)
	{
		CharacterController2D controller = col.GetComponent<CharacterController2D>();
		// The link is cleared only if this ladder is still the registered one, so leaving a ladder
		// after entering an overlapping one keeps the newer link.
		if(controller != null && BackgroundController.OnSamePlane(transform, controller.transform) && controller.OverLadder == this)
		{
			controller.OverLadder = null;
		}
	}
}
