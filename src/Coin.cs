/*
 * Makes a pickup that reacts when a player on the same plane touches it. It shrinks and flies to
 * that player's centre over goToDuration seconds, then credits the coin and deactivates itself.
 * The trigger only records the start position, scale and target. Update animates while the state
 * is GoingToPlayer, using unscaled time so a changed time scale does not slow it.
 */
using UnityEngine;

public class Coin : MonoBehaviour
{
	public enum State
	{
		Idle,
		GoingToPlayer,
		Gone,
		
		Count,
	}
	
	public float goToDuration = 0.5f;
	public InterpolationType scaleInterpType = InterpolationType.Quadratic;
	public InterpolationType movementInterpType = InterpolationType.Quadratic;
	
	private State state;
	private float timer;
	private LogicPlayer player;
	private Vector3 initialPos;
	private Vector3 initialScale;
	
	
	void Update () 
	{
		if(state == State.GoingToPlayer)
		{
			float dt = Time.unscaledDeltaTime;
			timer += dt;
			// Collection happens once, because the state leaves GoingToPlayer and the object is
			// deactivated in the same step.
			if(timer >= goToDuration)
			{
				player.CollectCoin();
				
				state = State.Gone;
				timer = 0.0f;
				gameObject.SetActive(false);
			}
			else
			{
				float t = timer / goToDuration;
				float scaleT = BasicInterpolation.Interpolate(scaleInterpType, t);
				float movementT = BasicInterpolation.Interpolate(movementInterpType, t);
				Vector3 scale = Vector3.Lerp(initialScale, new Vector3(0.0f, 0.0f, 0.0f), scaleT);
				// The target is read each frame, so the coin follows a player who keeps moving
				// during the flight.
				Vector3 pos = Vector3.Lerp(initialPos, player.Center, movementT);

				transform.position = pos;
				transform.localScale = scale;
			}
		}
	}
	
	/// <summary>
	/// There is no state check here, so a new touch during the flight restarts it from the coin's
	/// current position and scale.
	/// </summary>
	void OnTriggerEnter2D (Collider2D other)
	{
		LogicPlayer player = Utils.GetComponentInChildren<LogicPlayer>(other.gameObject, false);
		if(player != null && BackgroundController.OnSamePlane(transform, player.transform))
		{
			this.player = player;
			this.initialPos = transform.position;
			this.initialScale = transform.localScale;
			this.state = State.GoingToPlayer;
			this.timer = 0.0f;
		}
	}
}
