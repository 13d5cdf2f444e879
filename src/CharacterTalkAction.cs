/// <summary>
/// Makes the action's character speak its dialog through the scene's SpeechManager. Update reports
/// finished once the speech-finished callback has fired.
/// </summary>
public class CharacterTalkAction : BaseCutsceneActionExecution
{
	private bool actionFinished = false;
	
	public CharacterTalkAction()
	{
	}

	public override CutsceneActionType ActionType { get { return CutsceneActionType.PlayerTalk; } }

	public override void StartAction ()
	{
		base.StartAction();
		// A missing character or empty dialog marks the action finished at once, so Update never
		// waits on a speech that was not started.
		if(action.character == null || action.dialog.Length == 0)
		{
			actionFinished = true;
			DebugUtils.Assert(false, "Either the character or the dialog of this action are null or invalid. That's a big issue!");
			return;
		}

		SpeechManager speechManager = ObjectTracker.GetObject<SpeechManager>();
		if(speechManager == null)
		{
			actionFinished = true;
			DebugUtils.Assert(false, "This scene doesn't have a speech manager! You need one to get players to talk");
			return;
		}
        // OnFinishedSpeech is passed as the completion callback; it is the only thing that ends a
        // started speech action.
        speechManager.StartNewSpeech(action.dialog, action.character.transform, action.balloonType, OnFinishedSpeech);
	}
	
	public override bool Update (float dt)
	{
		// Stays false until OnFinishedSpeech runs, unless StartAction already gave up and set it
		// to true.
		return actionFinished;
	}
	
	private void OnFinishedSpeech()
	{
		actionFinished = true;
	}
}
