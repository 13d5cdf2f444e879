using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rewired;

/// <summary>
/// Shown while the player's controller is missing; leaves only when a keyboard or joystick presses
/// Join Game.
/// </summary>
public class ControllerDisconnectedScreen : InGameUIScreen
{
	public override InGameUIScreenType Type
	{
		get
		{
			return InGameUIScreenType.ControllerDisconnected;
		}
	}

	public override void Init(InGameUIManager manager)
	{
		base.Init(manager);
	}

	public override void ScreenUpdate(float dt)
	{
		// Figure out if any controllers/mouse/keyboard have the 'Join Game' action
		// and attempt to switch back to Player 1.
		GameSetupInfo gameSetupInfo = GameSetupInfo.Instance;
		bool switchBackToPlayer1 = false;
		// The system player sees every device, so any keyboard or joystick can reclaim player 0.
		Rewired.Player sysPlayer = ReInput.players.GetSystemPlayer();
		if(sysPlayer.GetButton("Join Game"))
		{
		    switchBackToPlayer1 = true;

		    // Switch back to 1 player and player 0 (System). 
            Player user = ReInput.players.GetPlayer(0); // Yeah, I know this looks wrong... but trust me on this mkay?
		    // All controllers are cleared first so only the devices that pressed Join Game end up
		    // on player 0.
		    user.controllers.ClearAllControllers();

		    // Get all sources with the 'Join Game' action and assign them to Player 0
		    IList<InputActionSourceData> actionSources = sysPlayer.GetCurrentInputSources("Join Game");
		    foreach(InputActionSourceData source in actionSources)
		    {
		        if(source.controllerType == ControllerType.Keyboard) // It's the mouse/keyboard, so assign everything
		        {
		            user.controllers.hasKeyboard = true;
		            user.controllers.hasMouse = true;

                    // Redo the map loading
                    user.controllers.maps.LoadMap(ControllerType.Keyboard, 0, "UI", "Default", true);
                    user.controllers.maps.LoadMap(ControllerType.Keyboard, 0, "Default", "Default", true);

                    // Keyboard owner is kept out of auto assignment, and only its UI map is left
                    // enabled.
                    user.controllers.excludeFromControllerAutoAssignment = true;
                    user.controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, "UI");
			        user.controllers.maps.SetMapsEnabled(false, ControllerType.Keyboard, "Default");

                    // We need to set up this stuff (but with key/mouse) in the game setup as well
                    // so that the player will stop listening to keyboard input.
                    gameSetupInfo.DefaultInputType = InputType.Keyboard;
                    gameSetupInfo.userInfo.RewiredPlayer = user;
		        }
		        else if(source.controllerType == ControllerType.Joystick)
		        {
		            user.controllers.AddController(source.controller, true);
					user.controllers.maps.SetMapsEnabled(true, ControllerType.Joystick, "Default"); // Since it's Joystick, it'll also auto-include Custom Controllers

                    // Re-set up the input
                    gameSetupInfo.DefaultInputType = InputType.Controller1;
                    gameSetupInfo.userInfo.RewiredPlayer = user;
		        }
		        else
		        {
		            // Unsupported controller type
		            switchBackToPlayer1 = false;
		        }
		    }
		}

		if(switchBackToPlayer1)
		{
		    // Return to the Pause screen and resume the game
            manager.SwapScreens(InGameUIScreenType.PauseScreen);
		}
	}
}
