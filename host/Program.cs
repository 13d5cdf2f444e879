using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start of the game: registers the scene builders, loads the first scene and runs frames of 1/60 s on the
/// engine stand-in's virtual clock, feeding keys from an input script and printing what happens.
/// </summary>
public static class Program
{
	public const int DefaultFrames = 600;
	public const int StatusEvery = 60;

	public static int Main(string[] args)
	{
		int frames = DefaultFrames;
		string inputPath = null;
		string scene = BootScenes.PreIntro;
		for (int i = 0; i < args.Length; i++)
		{
			string a = args[i];
			bool hasValue = i + 1 < args.Length;
			if (a == "--frames" && hasValue && int.TryParse(args[i + 1], out frames) && frames >= 0)
			{
				i++;
			}
			else if (a == "--input" && hasValue)
			{
				inputPath = args[++i];
			}
			else if (a == "--scene" && hasValue)
			{
				scene = args[++i];
			}
			else
			{
				Console.Error.WriteLine("usage: Host [--frames N] [--input FILE] [--scene NAME]");
				return 2;
			}
		}

		InputScript input = null;
		if (inputPath != null)
		{
			try
			{
				input = InputScript.Load(inputPath);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("cannot read input script: " + e.Message);
				return 2;
			}
		}

		Scenes.RegisterAll();
		if (scene != BootScenes.PreIntro && scene != BootScenes.Introduction)
		{
			// Started past the intro, which loads the localization table: load it as the intro would have.
			Localization.LoadCSV(BootScenes.Localization);
		}
		EngineHost.Log = line => Console.WriteLine("[frame " + EngineHost.FrameCount + "] LOG: " + line);
		EngineHost.SceneLoaded += (name, mode) =>
		{
			Console.WriteLine("[frame " + EngineHost.FrameCount + "] scene loaded: " + name + " (" + mode + ")");
			switchedScene |= mode == LoadSceneMode.Single;
		};
		if (!EngineHost.LoadFirstScene(scene))
		{
			return 1;
		}

		HashSet<GameObject> roots = new HashSet<GameObject>(EngineHost.RootObjects(), ReferenceEqualityComparer.Instance);
		for (int frame = 1; frame <= frames && !EngineHost.QuitRequested; frame++)
		{
			if (input != null)
			{
				input.Apply(frame);
			}
			switchedScene = false;
			EngineHost.Frame();
			roots = ReportDestroyedRoots(roots);
			ReportScreenChange();
			if (frame % StatusEvery == 0)
			{
				Console.WriteLine(StatusLine());
			}
		}
		if (EngineHost.QuitRequested)
		{
			Console.WriteLine("[frame " + EngineHost.FrameCount + "] quit requested");
		}
		return 0;
	}

	/// <summary>Set when a single-mode scene load happened during the current frame.</summary>
	static bool switchedScene;

	/// <summary>Prints the scene-root objects that went away during a frame with no single-mode scene switch.</summary>
	static HashSet<GameObject> ReportDestroyedRoots(HashSet<GameObject> before)
	{
		HashSet<GameObject> now = new HashSet<GameObject>(EngineHost.RootObjects(), ReferenceEqualityComparer.Instance);
		if (!switchedScene)
		{
			foreach (GameObject go in before)
			{
				if (go == null)
				{
					Console.WriteLine("[frame " + EngineHost.FrameCount + "] destroyed: " + go.name);
				}
			}
		}
		return now;
	}

	static string lastScreen;
	static string lastFocus;

	/// <summary>Prints the menu screen shown (none: the menu hub) and the control it focuses when either changes; nothing outside the menu.</summary>
	static void ReportScreenChange()
	{
		string screen = ScreenName();
		if (screen != null && screen != lastScreen)
		{
			Console.WriteLine("[frame " + EngineHost.FrameCount + "] screen: " + screen);
		}
		string focus = FocusedWidget();
		if (focus != null && focus != lastFocus)
		{
			Console.WriteLine("[frame " + EngineHost.FrameCount + "] focus: " + focus);
		}
		lastScreen = screen;
		lastFocus = focus;
	}

	/// <summary>
	/// The control the shown menu screen has focused once it has faded in, or null. BaseScreen keeps the index
	/// protected, so it is read by reflection.
	/// </summary>
	static string FocusedWidget()
	{
		MenuManager menu = ObjectTracker.GetObject<MenuManager>();
		BaseScreen screen = menu != null ? menu.CurrScreen : null;
		if (screen == null || screen.iterativeWidgets == null || !screen.ActiveAndNotFading)
		{
			return null;
		}
		int index = (int)typeof(BaseScreen).GetField("focusedWidget", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen);
		return index >= 0 && index < screen.iterativeWidgets.Length ? screen.iterativeWidgets[index].name : null;
	}

	/// <summary>The menu screen shown ("none" for the menu hub), or null when there is no menu.</summary>
	public static string ScreenName()
	{
		MenuManager menu = ObjectTracker.GetObject<MenuManager>();
		// EventsSystem is found in MenuManager.Init, so it tells a started menu from one just built.
		if (menu == null || menu.EventsSystem == null)
		{
			return null;
		}
		return menu.CurrScreenType == ScreenType.Invalid ? "none" : menu.CurrScreenType.ToString();
	}

	/// <summary>Loaded scenes, menu screen and focus, player position and state, and the visible labels' texts, sliders' values and toggles' states.</summary>
	public static string StatusLine()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("[frame ").Append(EngineHost.FrameCount).Append("] status: scenes=").Append(string.Join(",", EngineHost.LoadedSceneNames));
		string screen = ScreenName();
		if (screen != null)
		{
			sb.Append(" screen=").Append(screen);
			string focus = FocusedWidget();
			if (focus != null)
			{
				sb.Append(" focus=").Append(focus);
			}
		}
		LogicPlayer player = UnityEngine.Object.FindObjectOfType<LogicPlayer>();
		if (player != null)
		{
			Vector3 pos = player.transform.position;
			sb.Append(" player=(").Append(pos.x.ToString("0.0", CultureInfo.InvariantCulture)).Append(',')
				.Append(pos.y.ToString("0.0", CultureInfo.InvariantCulture)).Append(") ").Append(player.Initialized ? player.State.ToString() : "-");
		}
		sb.Append(LevelScene.StatusText());
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
		{
			if (label.alpha > 0 && !string.IsNullOrEmpty(label.text))
			{
				sb.Append(" | ").Append(label.name).Append(": \"").Append(label.text).Append('"');
			}
		}
		foreach (UISlider slider in UnityEngine.Object.FindObjectsOfType<UISlider>())
		{
			sb.Append(" | ").Append(slider.name).Append(": ").Append(slider.value.ToString("0.00", CultureInfo.InvariantCulture));
		}
		foreach (UIToggle toggle in UnityEngine.Object.FindObjectsOfType<UIToggle>())
		{
			sb.Append(" | ").Append(toggle.name).Append(": ").Append(toggle.value ? "on" : "off");
		}
		return sb.ToString();
	}
}
