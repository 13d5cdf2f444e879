/// <summary>
/// Base for the runtime behaviour of a cutscene action. Init keeps the CutsceneAction whose fields
/// subclasses read. StartAction and ActionEnded log, and subclasses override them to set up and
/// tear down. Update reports whether the action is done.
/// </summary>
public abstract class BaseCutsceneActionExecution
{
	public const float ActionWindowHeight = 100f;

	protected CutsceneAction action;

	public BaseCutsceneActionExecution()
	{
	}

	public virtual void Init(CutsceneAction action)
	{
		this.action = action;
	}

	public abstract CutsceneActionType ActionType { get; }

	public virtual void StartAction()
	{
		Logger.Log(LogLevel.Verbose, LogChannels.Cutscenes, "Starting action of type " + ActionType);
	}

	public virtual void ActionEnded()
	{
		Logger.Log(LogLevel.Verbose, LogChannels.Cutscenes, "Ending action of type " + ActionType);
	}

	public abstract bool Update(float dt);
}
