/// <summary>
/// Sets targetObj active or inactive according to enableObject, or logs a warning when no object is
/// set. Update returns true either way.
/// </summary>
public class EnableObjectAction : BaseCutsceneActionExecution
{
    public EnableObjectAction()
    {
    }

    public override CutsceneActionType ActionType
    {
        get { return CutsceneActionType.EnableObject; }
    }

    public override bool Update(float dt)
    {
        if (action.targetObj != null)
        {
            action.targetObj.SetActive(action.enableObject);
        }
        else
        {
            Logger.LogWarning(LogChannels.Cutscenes, "Error activating object: there's no object to activate!");
        }
        return true;
    }
}
