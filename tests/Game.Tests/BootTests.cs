/*
 * Two checks of the boot path. The first resets the engine host, registers every scene, loads the
 * pre-intro scene and steps frames, recording each scene load with its mode and any load warning
 * the intro shows, until the menu has been added. The second feeds InputScript.Parse one accepted
 * script, then three bad ones, and checks that each rejection names its line.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootGoesFromPreIntroThroughIntroductionToTheMenu()
	{
		EngineHost.Reset();
		Scenes.RegisterAll();
		List<string> loads = new List<string>();
		// The handler is kept in a variable so the finally block can remove this same delegate
		// from the static event, where it would otherwise keep recording loads in later tests.
		System.Action<string, LoadSceneMode> onLoad = (name, mode) => loads.Add(name + " " + mode);
		EngineHost.SceneLoaded += onLoad;
		try
		{
			Assert.True(EngineHost.LoadFirstScene(BootScenes.PreIntro));
			string warning = null;
			// The 600-frame cap ends a boot that never reaches the menu; the check below then
			// fails on the recorded loads.
			for (int i = 0; i < 600 && !loads.Contains("menu Additive"); i++)
			{
				EngineHost.Frame();
				IntroController intro = ObjectTracker.GetObject<IntroController>();
				// The label is read on every frame while it is active in the hierarchy, because
				// the intro and its label are gone once the menu has loaded.
				if (intro != null && intro.loadWarningLabel.gameObject.activeInHierarchy)
				{
					warning = intro.loadWarningLabel.text;
				}
			}
			// One frame past the menu load runs before the checks, which expect the
			// IntroController to be gone from both the tracker and the scene search.
			EngineHost.Frame();

			Assert.Equal(new[] { "preintro Single", "introduction Single", "menu Additive" }, loads);
			Assert.Equal("This game saves automatically. Please don't turn off the computer while the saving icon is shown.", warning);
			Assert.Null(ObjectTracker.GetObject<IntroController>());
			Assert.Null(Object.FindObjectOfType<IntroController>());
			// The Single load of "introduction" unloads "preintro", while the Additive "menu"
			// joins it, so two scenes remain.
			Assert.Equal(new[] { "introduction", "menu" }, EngineHost.LoadedSceneNames);
			Assert.Empty(EngineHost.Exceptions);
		}
		finally
		{
			EngineHost.SceneLoaded -= onLoad;
		}
	}

	[Fact]
	public void InputScriptRejectsAMalformedLineWithItsNumber()
	{
		// This script must parse: a trailing '#' comment, both platform events and a key with
		// "down".
		InputScript.Parse(new[] { "5 signout # the platform", "6 controller-lost", "7 Return down" });
		foreach (string bad in new[] { "9 signout now", "x controller-lost", "9 Return held" })
		{
			System.FormatException e = Assert.Throws<System.FormatException>(() => InputScript.Parse(new[] { "# comment", bad }));
			Assert.StartsWith("input script line 2:", e.Message);
		}
	}
}
