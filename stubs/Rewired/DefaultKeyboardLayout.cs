// Stand-in for Rewired: the one fixed keyboard layout every player's actions read, through UnityEngine.Input.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	/// <summary>
	/// The keys of the game's own keyboard code (GamepadInputs.UpdateKeyboard): arrows or WASD
	/// move, Ctrl = A, Shift = B, Space = X, Alt = Y, Return = Start, Escape = Back, and Return
	/// also joins. The look axes have no keys.
	/// </summary>
	internal static class DefaultKeyboardLayout
	{
		private static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]>
		{
			{ "A Button", new KeyCode[] { KeyCode.LeftControl, KeyCode.RightControl } },
			{ "B Button", new KeyCode[] { KeyCode.LeftShift, KeyCode.RightShift } },
			{ "X Button", new KeyCode[] { KeyCode.Space } },
			{ "Y Button", new KeyCode[] { KeyCode.LeftAlt, KeyCode.RightAlt } },
			{ "Start Button", new KeyCode[] { KeyCode.Return } },
			{ "Back Button", new KeyCode[] { KeyCode.Escape } },
			{ "Join Game", new KeyCode[] { KeyCode.Return } },
		};

		// Axis action -> { negative keys, positive keys }.
		private static readonly Dictionary<string, KeyCode[][]> axes = new Dictionary<string, KeyCode[][]>
		{
			{ "Move Horizontal", new KeyCode[][] { new KeyCode[] { KeyCode.LeftArrow, KeyCode.A }, new KeyCode[] { KeyCode.RightArrow, KeyCode.D } } },
			{ "Move Vertical", new KeyCode[][] { new KeyCode[] { KeyCode.DownArrow, KeyCode.S }, new KeyCode[] { KeyCode.UpArrow, KeyCode.W } } },
		};

		public static bool GetButton(string actionName)
		{
			KeyCode[] keys;
			return actionName != null && buttons.TryGetValue(actionName, out keys) && AnyHeld(keys);
		}

		/// <summary>
		/// -1, 0 or +1; opposite keys cancel.
		/// </summary>
		public static float GetAxis(string actionName)
		{
			KeyCode[][] keys;
			if (actionName == null || !axes.TryGetValue(actionName, out keys))
			{
				return 0f;
			}
			float value = 0f;
			if (AnyHeld(keys[0]))
			{
				value -= 1f;
			}
			if (AnyHeld(keys[1]))
			{
				value += 1f;
			}
			return value;
		}

		public static bool IsActionActive(string actionName)
		{
			return GetButton(actionName) || GetAxis(actionName) != 0f;
		}

		private static bool AnyHeld(KeyCode[] keys)
		{
			for (int i = 0; i < keys.Length; ++i)
			{
				if (Input.GetKey(keys[i]))
				{
					return true;
				}
			}
			return false;
		}
	}
}
