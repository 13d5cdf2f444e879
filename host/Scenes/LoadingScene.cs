using UnityEngine;

/// <summary>
/// The "loading" scene: LoadingScreenController with its labels, the progress bar it scales along x,
/// and the press-to-continue line (UILabelWithButton with the button icon), hidden until the level
/// has loaded.
/// </summary>
public static class LoadingScene
{
	public const string Name = GameSetupInfo.LoadingScene;

	/// <summary>The key and gamepad icon names UIKeyButton picks, each 32×32.</summary>
	public static readonly string[] ButtonIconNames =
	{
		"keyEnter", "keyEscape", "keyTab", "keySpacebar", "keyA", "keyS", "keyD",
		"xboxButtonA", "xboxButtonB", "xboxButtonX", "xboxButtonY", "xboxStartButton", "xboxBackButton",
	};

	public static void Register()
	{
		EngineHost.RegisterScene(Name, Build);
	}

	/// <summary>An atlas holding the button icons, for UISprites that show a button.</summary>
	public static UIAtlas ButtonIconsAtlas()
	{
		UIAtlas atlas = new UIAtlas();
		foreach (string name in ButtonIconNames)
		{
			UISpriteData data = new UISpriteData();
			data.name = name;
			data.width = 32;
			data.height = 32;
			atlas.spriteList.Add(data);
		}
		return atlas;
	}

	public static void Build()
	{
		LoadingScreenController loading = BootScenes.Make<LoadingScreenController>("LoadingScreenController", null);
		Transform root = loading.transform;
		loading.loadingLabel = BootScenes.Make<UILabel>("LoadingLabel", root);
		loading.loadingLabel.text = "Loading...";
		loading.celebSentenceLabel = BootScenes.Make<UILabel>("CelebSentenceLabel", root);
		UISprite bar = BootScenes.Make<UISprite>("ProgressBar", root);
		bar.width = 400;
		bar.height = 16;
		loading.progressBar = bar.transform;

		UILabel prompt = BootScenes.Make<UILabel>("FinishLoadingSentence", root);
		prompt.text = "Press      to continue";
		UILabelWithButton withButton = prompt.gameObject.AddComponent<UILabelWithButton>();
		withButton.keyButtonType = GamepadButtonType.A;
		withButton.buttonSprite = BootScenes.Make<UISprite>("ButtonIcon", prompt.transform);
		withButton.buttonSprite.atlas = ButtonIconsAtlas();
		withButton.buttonSprite.width = 32;
		withButton.buttonSprite.height = 32;
		loading.finishLoadingSentence = withButton;
	}
}
