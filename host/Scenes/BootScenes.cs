using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The boot scenes: "preintro" (first scene), "introduction" (logo, saving warning, loading bar) and a
/// placeholder "menu".
/// </summary>
public static class BootScenes
{
	public const string PreIntro = "preintro";
	public const string Introduction = "introduction";
	public const string Menu = "menu";

	/// <summary>Seconds each intro state fades in/out and shows (shorter than the script defaults, to boot quickly).</summary>
	public const float IntroFadeTime = 0.25f;
	public const float IntroShowTime = 1.0f;

	/// <summary>The localization table shipped with the game (src/Localization.csv, copied beside the program).</summary>
	public static string LocalizationPath
	{
		get { return Path.Combine(AppContext.BaseDirectory, "Localization.csv"); }
	}

	static TextAsset localization;

	public static TextAsset Localization
	{
		get
		{
			if (localization == null)
			{
				localization = new TextAsset(File.ReadAllText(LocalizationPath));
				localization.name = "Localization";
			}
			return localization;
		}
	}

	public static void Register()
	{
		EngineHost.RegisterScene(PreIntro, BuildPreIntro);
		EngineHost.RegisterScene(Introduction, BuildIntroduction);
		EngineHost.RegisterScene(Menu, BuildMenuPlaceholder);
	}

	/// <summary>A new GameObject with the component, under the parent when one is given.</summary>
	public static T Make<T>(string name, Transform parent) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		return go.AddComponent<T>();
	}

	static void BuildPreIntro()
	{
		Make<PreIntroController>("PreIntroController", null);
	}

	static void BuildIntroduction()
	{
		IntroController intro = Make<IntroController>("IntroController", null);
		Transform root = intro.transform;
		intro.localization = Localization;
		intro.fadeTime = IntroFadeTime;
		intro.showTime = IntroShowTime;
		intro.logoTexture = Make<UITexture>("Logo", root);
		intro.loadWarningTexture = Make<UITexture>("SavingIcon", root);
		intro.loadWarningLabel = Make<UILabel>("SavingWarningLabel", root);
		intro.loadingGameTexture = Make<UITexture>("LoadingGame", root);
		UIProgressBar bar = Make<UIProgressBar>("LoadingProgressBar", root);
		bar.backgroundWidget = Make<UIWidget>("Background", bar.transform);
		bar.foregroundWidget = Make<UIWidget>("Foreground", bar.transform);
		bar.value = 0;
		intro.loadingProgressBar = bar;
	}

	static void BuildMenuPlaceholder()
	{
		new GameObject("MenuPlaceholder");
	}
}
