/// <summary>
/// Lets a cutscene fill in a player's inputs each update.
/// </summary>
public delegate void UpdateInputsDelegate(GamepadInputs inputs);
