using UnityEngine;

/// <summary>
/// Moves the CutsceneManager's cutscene camera from its pose at StartAction to targetPos over
/// duration seconds. Both position and rotation are eased along the chosen interpolation curve.
/// </summary>
public class MoveCameraToPosAction : BaseCutsceneActionExecution
{
	private Vector3 initialPos;
	private Quaternion initialRot;
	private float timer = 0f;
	private Transform camera;

	public MoveCameraToPosAction()
	{
	}

	public override CutsceneActionType ActionType { get { return CutsceneActionType.MoveCameraToPosition; } }

	public override void StartAction ()
	{
		base.StartAction();
		// On a missing target, camera stays unset and Update ends the action at once.
		if(action.targetPos == null)
		{
			DebugUtils.Assert(false, "Either the target pos of this action is null. That's a big issue!");
			return;
		}

		CutsceneManager manager = ObjectTracker.GetObject<CutsceneManager>();
		camera = manager.cutsceneCamera.transform;

		// The starting pose is captured once here, so each frame interpolates from a fixed origin
		// rather than from the camera's current pose.
		initialPos = camera.position;
		initialRot = camera.rotation;
		timer = 0f;
	}
	
	public override void ActionEnded ()
	{
		base.ActionEnded ();
	}
	
	public override bool Update (float dt)
	{
		if(camera == null)
		{
			return true;
		}
		timer += dt;
		// On the last frame the pose snaps exactly to the target, so the final pose matches
		// targetPos.
		bool finished = timer >= action.duration;
		if(finished)
		{
			camera.position = action.targetPos.position;
			camera.rotation = action.targetPos.rotation;
		}
		else
		{
			// Example: duration 2 and timer 0.5 give t 0.25; the curve remaps t before it is used
			// for both Lerp and Slerp.
			float t = timer / action.duration;
			float interpolatedT = BasicInterpolation.Interpolate(action.moveInterpType, t);
			camera.position = Vector3.Lerp(initialPos, action.targetPos.position, interpolatedT);
			camera.rotation = Quaternion.Slerp(initialRot, action.targetPos.rotation, interpolatedT);
		}
		return finished;
	}
}
