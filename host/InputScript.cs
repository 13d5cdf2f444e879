using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Key changes and platform events to apply before given frames. One per line: <c>FRAME KEYCODE down|up</c>
/// (KeyCode names as in UnityEngine.KeyCode), <c>FRAME signout</c> (the platform's user signed out) or
/// <c>FRAME controller-lost</c> (the platform lost the controller); <c>#</c> starts a comment.
/// </summary>
public class InputScript
{
	readonly Dictionary<int, List<Action>> changes = new Dictionary<int, List<Action>>();

	public static InputScript Load(string path)
	{
		return Parse(File.ReadAllLines(path));
	}

	public static InputScript Parse(IEnumerable<string> lines)
	{
		InputScript script = new InputScript();
		int lineNo = 0;
		foreach (string raw in lines)
		{
			lineNo++;
			string line = raw;
			int hash = line.IndexOf('#');
			if (hash >= 0)
			{
				line = line.Substring(0, hash);
			}
			string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
			{
				continue;
			}
			int frame;
			KeyCode key;
			Action change = null;
			bool hasFrame = int.TryParse(parts[0], out frame);
			if (hasFrame && parts.Length == 2 && parts[1] == "signout")
			{
				change = () => GenericUserManager.Instance.SignOut();
			}
			else if (hasFrame && parts.Length == 2 && parts[1] == "controller-lost")
			{
				change = () => GameSetupInfo.Instance.wantsToGoToControllerDisconnectedScreen = true;
			}
			else if (hasFrame && parts.Length == 3 && Enum.TryParse(parts[1], false, out key) && (parts[2] == "down" || parts[2] == "up"))
			{
				bool down = parts[2] == "down";
				change = () => Input.SetKey(key, down);
			}
			if (change == null)
			{
				throw new FormatException("input script line " + lineNo + ": expected 'FRAME KEYCODE down|up', 'FRAME signout' or 'FRAME controller-lost', got '" + raw.Trim() + "'");
			}
			List<Action> list;
			if (!script.changes.TryGetValue(frame, out list))
			{
				list = new List<Action>();
				script.changes[frame] = list;
			}
			list.Add(change);
		}
		return script;
	}

	/// <summary>Applies the script's key changes and platform events of that frame; call it just before running the frame.</summary>
	public void Apply(int frame)
	{
		List<Action> list;
		if (changes.TryGetValue(frame, out list))
		{
			foreach (Action change in list)
			{
				change();
			}
		}
	}
}
