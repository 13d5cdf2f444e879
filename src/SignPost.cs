/*
 * Shows a message on the HUD while a LogicPlayer is inside this trigger and hides it when the
 * player leaves. The text is messageStr localized, with the button icon drawn for the entering
 * player's input type.
 */
using UnityEngine;

public class SignPost : MonoBehaviour
{	
	public string messageStr = string.Empty;
	public GamepadButtonType buttonIcon = GamepadButtonType.Count;
	
	void OnTriggerEnter2D (Collider2D other)
	{
		LogicPlayer player = other.GetComponent<LogicPlayer>();
		if(player != null)
		{
			GameManager gameManager = ObjectTracker.GetObject<GameManager>();
			HUD hud = gameManager.Hud;
			string localizedStr = Localization.Get(messageStr);
			hud.ShowSignPostMessage(localizedStr, buttonIcon, player.Inputs.Type);
		}
	}
	
	void OnTriggerExit2D (Collider2D other)
	{
		LogicPlayer player = other.GetComponent<LogicPlayer>();
		if(player != null)
		{
			GameManager gameManager = ObjectTracker.GetObject<GameManager>();
			HUD hud = gameManager.Hud;
			hud.HideSignPostMessage();
		}
	}
}
