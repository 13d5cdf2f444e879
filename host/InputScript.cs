using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Key changes to apply before given frames. One change per line: <c>FRAME KEYCODE down|up</c>
/// (KeyCode names as in UnityEngine.KeyCode); <c>#</c> starts a comment.
/// </summary>
public class InputScript
{
	readonly Dictionary<int, List<KeyValuePair<KeyCode, bool>>> changes = new Dictionary<int, List<KeyValuePair<KeyCode, bool>>>();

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
			if (parts.Length != 3 || !int.TryParse(parts[0], out frame) || !Enum.TryParse(parts[1], false, out key)
				|| (parts[2] != "down" && parts[2] != "up"))
			{
				throw new FormatException("input script line " + lineNo + ": expected 'FRAME KEYCODE down|up', got '" + raw.Trim() + "'");
			}
			List<KeyValuePair<KeyCode, bool>> list;
			if (!script.changes.TryGetValue(frame, out list))
			{
				list = new List<KeyValuePair<KeyCode, bool>>();
				script.changes[frame] = list;
			}
			list.Add(new KeyValuePair<KeyCode, bool>(key, parts[2] == "down"));
		}
		return script;
	}

	/// <summary>Sets the keys the script changes at that frame; call it just before running the frame.</summary>
	public void Apply(int frame)
	{
		List<KeyValuePair<KeyCode, bool>> list;
		if (changes.TryGetValue(frame, out list))
		{
			foreach (KeyValuePair<KeyCode, bool> change in list)
			{
				Input.SetKey(change.Key, change.Value);
			}
		}
	}
}
