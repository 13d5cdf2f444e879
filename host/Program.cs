using System;
using System.Collections.Generic;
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
		EngineHost.Log = line => Console.WriteLine("[frame " + EngineHost.FrameCount + "] LOG: " + line);
		EngineHost.SceneLoaded += (name, mode) => Console.WriteLine("[frame " + EngineHost.FrameCount + "] scene loaded: " + name + " (" + mode + ")");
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
			string[] scenesBefore = EngineHost.LoadedSceneNames;
			EngineHost.Frame();
			roots = ReportDestroyedRoots(roots, scenesBefore);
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

	/// <summary>Prints the scene-root objects that went away during a frame with no single-mode scene switch.</summary>
	static HashSet<GameObject> ReportDestroyedRoots(HashSet<GameObject> before, string[] scenesBefore)
	{
		HashSet<GameObject> now = new HashSet<GameObject>(EngineHost.RootObjects(), ReferenceEqualityComparer.Instance);
		string[] scenesNow = EngineHost.LoadedSceneNames;
		bool switched = scenesBefore.Length > 0 && Array.IndexOf(scenesNow, scenesBefore[0]) < 0;
		if (!switched)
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

	/// <summary>Loaded scenes and the texts of the active labels.</summary>
	public static string StatusLine()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("[frame ").Append(EngineHost.FrameCount).Append("] status: scenes=").Append(string.Join(",", EngineHost.LoadedSceneNames));
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
		{
			sb.Append(" | ").Append(label.name).Append(": \"").Append(label.text).Append('"');
		}
		return sb.ToString();
	}
}
