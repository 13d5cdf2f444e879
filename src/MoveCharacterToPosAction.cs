using UnityEngine;

/// <summary>
/// Puts the character in cutscene mode and walks it to targetPos. The action finishes when the
/// character reports reaching the point. ActionEnded hands control back and sets the character's
/// facing.
/// </summary>
public class MoveCharacterToPosAction : BaseCutsceneActionExecution
{
	private bool actionFinished = false;

	public MoveCharacterToPosAction()
	{
	}

	public override CutsceneActionType ActionType { get { return CutsceneActionType.PlayerMoveToPosition; } }

	public override void StartAction ()
	{
		base.StartAction();

		if(action.character == null || action.targetPos == null)
		{
			actionFinished = true;
			DebugUtils.Assert(false, "Either the character or the target pos of this action are null. That's a big issue!");
			return;
		}

		action.character.StartCutscene();
		Vector3 targetPos = action.targetPos.position;
		// Only x and y of the target transform are passed; z is dropped.
		Vector2 point = new Vector2(targetPos.x, targetPos.y);
		// The private OnCharacterReachedTargetPos callback is the only thing that ends the action
		// after a successful start.
		action.character.MoveToPosition(point, OnCharacterReachedTargetPos);
	}

	public override void ActionEnded ()
	{
		base.ActionEnded ();
		// With no character there is nobody to give control back to.
		if(action.character == null)
		{
			return;
		}
		action.character.EndCutscene();
		// After control is returned, the character's final facing is set from lookRight.
		action.character.PlayerLookAt(action.lookRight);
	}

	public override bool Update (float dt)
	{
		return actionFinished;
	}

	private void OnCharacterReachedTargetPos(LogicPlayer character)
	{
		actionFinished = true;
	}
}
