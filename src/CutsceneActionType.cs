/// <summary>
/// What a cutscene action does.
/// </summary>
public enum CutsceneActionType
{
	PlayerMoveToPosition,
	PlayerTalk,
	PlayerLookAt,
	PlayerForceInputs,
	MoveCameraToPosition,
	EnableObject
}
