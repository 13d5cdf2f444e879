using UnityEngine;

/// <summary>
/// Drives the player during cutscenes. MoveToPosition sets a target x and a callback. Each Update
/// steers the horizontal stick toward the target and calls the callback once the player is within a
/// threshold.
/// </summary>
public class PlayerStateInCutscene : PlayerState
{
	private Vector2 targetPoint = new Vector2(0f, 0f);
	private bool targetPointActive = false;
	private MoveToPositionDelegate pointReachedCallback;

	public PlayerStateInCutscene(BaseStateMachine stateMachine) : base(stateMachine)
	{
	}
	
	public override int TypeIdentifier { get { return (int)LogicPlayer.PlayerState.InCutscene; } }
	
	public override void EnterState ()
	{
		base.EnterState ();
	}
	
	public override void ExitState ()
	{
		base.ExitState ();
	}
	
	public override void Update (float dt)
	{
		base.Update (dt);
		CharacterController2D ctrl = player.CharController;
		float accTime = 0.5f * Time.fixedDeltaTime;
		// The threshold is the distance covered in half a fixed step at maxSpeed; for example,
		// fixedDeltaTime 0.02 and maxSpeed 10 give 0.1.
		float threshold = accTime * ctrl.maxSpeed;

		Vector2 movDir = new Vector2(0f, 0f);
		if(targetPointActive)
		{
			float diffX = targetPoint.x - player.transform.position.x;
			// The tolerance grows with a time scale above 1 and never drops below the base
			// threshold.
			float maxDiff = Mathf.Max(1f, Time.timeScale) * threshold;
			if(Mathf.Abs(diffX) > maxDiff)
			{
				float maxDistDt = ctrl.maxSpeed * dt;
				// Example: diffX 0.5 and maxDistDt 0.25 give 4, clamped to 1; as diffX shrinks the
				// stick eases below full. When dt is zero, the sign of diffX is used instead.
				float movTarget = maxDistDt > 0f ? 2f * diffX / maxDistDt : Mathf.Sign(diffX);
				movDir.x = Mathf.Clamp(movTarget, -1f, 1f);
			}
			else if(pointReachedCallback != null)
			{
				ctrl.ResetState(false);
				MoveToPositionDelegate callback = pointReachedCallback;
				// Additional code to avoid re-entrancy.
				pointReachedCallback = null;
				callback(player);
			}
		}
		// Zero input is sent when no target is set or the player is within tolerance.
		ctrl.SetMovementInputs(movDir, false);
		player.UpdateMovementAnim(dt);
	}

	public void MoveToPosition(Vector2 target, MoveToPositionDelegate pointReachedCallback)
	{
		targetPoint = target;
		targetPointActive = true;
		this.pointReachedCallback = pointReachedCallback;
	}
}
