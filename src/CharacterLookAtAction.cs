/// <summary>
/// Turns the action's character toward the side given by lookRight and returns true from its first
/// Update.
/// </summary>
public class CharacterLookAtAction : BaseCutsceneActionExecution
{
	public CharacterLookAtAction()
	{
	}

	public override CutsceneActionType ActionType { get { return CutsceneActionType.PlayerLookAt; } }

	public override bool Update (float dt)
	{
		action.character.PlayerLookAt(action.lookRight);
		return true;
	}
}
