/*
 * Keeps one lazily created set of display settings (width, height, fullscreen), seeded from the
 * current screen, read from and written to a key=value text file under the local application data
 * folder, and applied to the screen by Apply. Load goes back to the screen values first, so a key
 * that is missing or invalid in the file falls back to them. Save writes all three keys in the
 * format Load parses. Errors in either are logged as warnings, not thrown.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The player's display settings, kept in a small text file beside the saved profile and applied to the screen.
/// </summary>
public class GraphicsOptions
{
	static GraphicsOptions instance;

	public static GraphicsOptions Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GraphicsOptions();
			}
			return instance;
		}
	}

	public int ScreenWidth { get; set; }
	public int ScreenHeight { get; set; }
	public bool Fullscreen { get; set; }

	GraphicsOptions()
	{
		SetDefaults();
	}

	void SetDefaults()
	{
		ScreenWidth = Screen.width;
		ScreenHeight = Screen.height;
		Fullscreen = Screen.fullScreen;
	}

	static string FilePath
	{
		get
		{
			string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), GameConstants.GameName);
			return Path.Combine(dir, "graphics.txt");
		}
	}

	/// <summary>Reads the saved settings; without a readable file the current screen values are kept.</summary>
	public void Load()
	{
		// Starting from the screen values means a malformed line or a non-positive size leaves
		// that setting as the screen reports it, e.g. "width=0" keeps Screen.width.
		SetDefaults();
		string path = FilePath;
		if (!File.Exists(path))
		{
			return;
		}
		try
		{
			foreach (string line in File.ReadAllLines(path))
			{
				// Lines without '=' are skipped; each line is split at its first '=' and both
				// sides trimmed, so "width = 1280" gives key "width" and value "1280".
				int eq = line.IndexOf('=');
				if (eq < 0)
				{
					continue;
				}
				string key = line.Substring(0, eq).Trim();
				string value = line.Substring(eq + 1).Trim();
				int number;
				bool flag;
				// Numbers are parsed with the invariant culture, matching how Save writes them.
				if (key == "width" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) && number > 0)
				{
					ScreenWidth = number;
				}
				else if (key == "height" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) && number > 0)
				{
					ScreenHeight = number;
				}
				else if (key == "fullscreen" && bool.TryParse(value, out flag))
				{
					Fullscreen = flag;
				}
			}
		}
		catch (Exception exc)
		{
			Logger.LogWarning(LogChannels.IO, "Error reading graphics options: " + exc.Message);
		}
	}

	public void Save()
	{
		string path = FilePath;
		try
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, "width=" + ScreenWidth.ToString(CultureInfo.InvariantCulture) + "\n"
				+ "height=" + ScreenHeight.ToString(CultureInfo.InvariantCulture) + "\n"
				+ "fullscreen=" + (Fullscreen ? "true" : "false") + "\n");
		}
		catch (Exception exc)
		{
			Logger.LogWarning(LogChannels.IO, "Error writing graphics options: " + exc.Message);
		}
	}

	public void Apply()
	{
		Screen.SetResolution(ScreenWidth, ScreenHeight, Fullscreen);
	}
}
