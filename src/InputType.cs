/// <summary>
/// Source of a player's inputs. Invalid means none assigned yet.
/// </summary>
public enum InputType
{
	Invalid = -1,
	Keyboard = 0,
	Controller1,
	Controller2,
	Controller3,
	Controller4,
	CutsceneController,
	AI
}
