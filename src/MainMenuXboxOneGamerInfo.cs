using UnityEngine;

/// <summary>
/// The main menu's console gamer-info widget. Only shown on consoles; the initial screen hides it.
/// </summary>
public class MainMenuXboxOneGamerInfo : MonoBehaviour
{
}
