/// <summary>
/// Registers every scene builder with the engine stand-in. A later registration of the same name replaces an
/// earlier one, so a full scene added after BootScenes overrides its placeholder.
/// </summary>
public static class Scenes
{
	public static void RegisterAll()
	{
		BootScenes.Register();
		MenuScene.Register();
		LoadingScene.Register();
		CutsceneScene.Register();
		LevelScene.Register();
	}
}
