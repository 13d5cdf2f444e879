/// <summary>
/// Holds only the input type chosen for a player.
/// </summary>
public class PlayerSetupInfo
{
    public InputType inputType;
}
