/*
 * Holds one serializable cutscene step and schedules it at runtime. Init creates the execution
 * object that matches actionType. PrepareForExecution uses the CutsceneManager to link the step to
 * the action it waits on. MustStart compares the manager's current time against that action's
 * recorded start or finish time plus timeToStart. StartAction and EndAction stamp those times from
 * manager.CurrTime, and later steps that depend on this one read them. Update forwards to the
 * execution object.
 */
using UnityEngine;

[System.Serializable]
public class CutsceneAction
{
	public CutsceneActionStartType startType;
	/// <summary>
	/// Delay in seconds added to the related action's start or finish time, or the absolute start
	/// time for AtGivenTime.
	/// </summary>
	public float timeToStart = 0f;
	public string customActionName = string.Empty;
	public CutsceneActionType actionType;
	public LogicPlayer character;
	/// <summary>
	/// Read in seconds by ForceCharacterInputsAction and MoveCameraToPosAction.
	/// </summary>
	public float duration = 0.1f;
	public Transform targetPos;
	public string dialog = string.Empty;
    public SpeechBalloonType balloonType;
    public Vector2 movementDir;
    public bool shoot = false;
    public bool jump = false;
    public bool grapplingHook = false;
    public bool useBoots = false;
    public bool lookRight = true;
    public InterpolationType moveInterpType;
    public GameObject targetObj;
	public bool enableObject = true;

	private CutsceneManager manager;
	private BaseCutsceneActionExecution action;
	/// <summary>
	/// Both stay at -1 until StartAction or EndAction runs; MustStart treats a negative value as
	/// not yet started or not yet finished.
	/// </summary>
	private float startingTime = -1f;
	private float finishingTime = -1f;
	/// <summary>
	/// Action this one waits on; set to null for AtGivenTime.
	/// </summary>
	private CutsceneAction relatedAction;

	/// <summary>
	/// Copies all eighteen serialized fields, then calls Init so the copy gets its own execution
	/// object; the runtime fields keep their defaults.
	/// </summary>
	public CutsceneAction(CutsceneAction other)
	{
		startType = other.startType;
		timeToStart = other.timeToStart;
		customActionName = other.customActionName;
		actionType = other.actionType;
		character = other.character;
		duration = other.duration;
		targetPos = other.targetPos;
		dialog = other.dialog;
		balloonType= other.balloonType;
		movementDir = other.movementDir;
		shoot = other.shoot;
		jump = other.jump;
		grapplingHook = other.grapplingHook;
		useBoots = other.useBoots;
		lookRight = other.lookRight;
		moveInterpType = other.moveInterpType;
		targetObj = other.targetObj;
		enableObject = other.enableObject;
		Init();
	}
	
	public CutsceneAction ()
	{
	}

	public float FinishingTime
	{
		get { return finishingTime; }
	}

	public float StartingTime
	{
		get { return startingTime; }
	}

	public void Init()
	{
		// Every call builds a fresh execution object for actionType, so its per-run state, such as
		// timers and finished flags, starts clean.
		switch(actionType)
		{
		case CutsceneActionType.PlayerMoveToPosition:
			action = new MoveCharacterToPosAction();
			break;
		case CutsceneActionType.PlayerTalk:
			action = new CharacterTalkAction();
			break;
		case CutsceneActionType.PlayerLookAt:
			action = new CharacterLookAtAction();
			break;
		case CutsceneActionType.PlayerForceInputs:
			action = new ForceCharacterInputsAction();
			break;
		case CutsceneActionType.MoveCameraToPosition:
			action = new MoveCameraToPosAction();
			break;
		case CutsceneActionType.EnableObject:
			action = new EnableObjectAction();
			break;
		default:
			DebugUtils.Assert(false, "Unknown action type: " + actionType);
			break;
		}
		// The execution object keeps this instance and reads its fields while running.
		action.Init(this);
	}

	/// <summary>
	/// Must run before MustStart, StartAction or EndAction, because all three read manager.
	/// </summary>
	public void PrepareForExecution(CutsceneManager manager, int index)
	{
		this.manager = manager;
		switch(startType)
		{
		case CutsceneActionStartType.AfterLastActionStarts:
			// Both AfterLast kinds ask the manager for the entry at index - 1, passing the
			// character.
			relatedAction = manager.GetAction(character, index - 1);
			break;
		case CutsceneActionStartType.AfterLastActionFinishes:
			relatedAction = manager.GetAction(character, index - 1);
			break;
		case CutsceneActionStartType.AfterCustomActionStarts:
			relatedAction = manager.GetActionByName(customActionName);
			break;
		case CutsceneActionStartType.AfterCustomActionFinishes:
			relatedAction = manager.GetActionByName(customActionName);
			break;
		case CutsceneActionStartType.AtGivenTime:
			relatedAction = null;
			break;
		default:
			DebugUtils.Assert(false, "Unknown start action type: " + startType);
			break;
		}
	}

	/// <summary>
	/// Example: with AfterLastActionFinishes, timeToStart 0.5 and the related action finished at
	/// 2.0, this turns true once CurrTime reaches 2.5. While that action is unfinished, its
	/// finishingTime is -1 and the check stays false.
	/// </summary>
	public bool MustStart()
	{
		bool canStart;
		float currTime = manager.CurrTime;
		// A missing related action counts as time 0, so a relative start type with no related
		// action starts once CurrTime reaches timeToStart.
		float relatedStart = relatedAction != null ? relatedAction.StartingTime : 0f;
		float relatedFinish = relatedAction != null ? relatedAction.FinishingTime : 0f;
		switch(startType)
		{
		case CutsceneActionStartType.AfterLastActionStarts:
			canStart = relatedStart >= 0f && currTime >= relatedStart + timeToStart;
			break;
		case CutsceneActionStartType.AfterLastActionFinishes:
			canStart = relatedFinish >= 0f && currTime >= relatedFinish + timeToStart;
			break;
		case CutsceneActionStartType.AfterCustomActionStarts:
			canStart = relatedStart >= 0f && currTime >= relatedStart + timeToStart;
			break;
		case CutsceneActionStartType.AfterCustomActionFinishes:
			canStart = relatedFinish >= 0f && currTime >= relatedFinish + timeToStart;
			break;
		case CutsceneActionStartType.AtGivenTime:
			canStart = currTime >= timeToStart;
			break;
		default:
			DebugUtils.Assert(false, "Unknown start action type: " + startType);
			// An unknown start type lets the action start at once instead of blocking the
			// cutscene.
			canStart = true;
			break;
		}
		return canStart;
	}

	public void StartAction()
	{
		action.StartAction();
		// Stamped after the execution's StartAction; actions waiting on this one's start compare
		// against this value.
		startingTime = manager.CurrTime;
	}

	public void EndAction()
	{
		action.ActionEnded();
		// Setting finishingTime is what releases actions waiting with an AfterLastActionFinishes
		// or AfterCustomActionFinishes start type.
		finishingTime = manager.CurrTime;
	}

	public bool Update(float dt)
	{
		// Returns the execution object's completion flag unchanged.
		return action.Update(dt);
	}

	public void OnCharacterReachedTargetPos(LogicPlayer character)
	{
		// Only checks the action type; MoveCharacterToPosAction handles reaching the target
		// through its own callback.
		DebugUtils.Assert(actionType == CutsceneActionType.PlayerMoveToPosition, "WTF? We're receiving a player reached target pos but we didn't tell the player to move?");
	}
}
