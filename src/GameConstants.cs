using System.Collections.Generic;

public static class GameConstants
{
    /// <summary>
    /// StoryModeInfo uses this to turn a chapter and level pair into a flat level index, so
    /// changing it reinterprets saved lastPlayedLevel values.
    /// </summary>
    public const int NumLevelsPerChapter = 4;
    public const int NumChapters = 8;
    public const int MaxHealthCapacityFullyUpgraded = 10;
    public const int PixelizationTargetInRespawnEffect = 64;

    public const string GameName = "Spheroids";
    public const string MenusScene = "menu";

    //------------------------------------------------

    public const string RichPresenceStringMenus = "SPHEROIDS_MENU";
    public const string RichPresenceStringGame = "SPHEROIDS_GAME";

    //------------------------------------------------

    // Used to avoid physics issues when the framerate drops so much that the deltaTime suddenly increases
    // (e.g. when loading a new level, pausing, etc.)
    public const float MaximumDeltaTime = 0.06f; // 60 milliseconds

    public const int MaxPlayersPerRace = 1;

    //------------------------------------------------

    private static Dictionary<string, string> cutscenesBeforeLevels = new Dictionary<string, string>(20);

    //------------------------------------------------

    static GameConstants()
    {
        InitCutscenesBeforeLevels();
    }

    static void InitCutscenesBeforeLevels()
    {
        // This is kind of a hack... level names: "chapter-level" (y is y-th level in chapter x)
        cutscenesBeforeLevels.Add("1-1", "c_1-1");
        cutscenesBeforeLevels.Add("1-3", "c_1-3");
        cutscenesBeforeLevels.Add("2-1", "c_2-1");
        cutscenesBeforeLevels.Add("2-4", "c_2-4");
        cutscenesBeforeLevels.Add("3-1", "c_3-1");
        cutscenesBeforeLevels.Add("3-2", "c_3-2");
        cutscenesBeforeLevels.Add("4-1", "c_4-1");
        cutscenesBeforeLevels.Add("4-4", "c_4-4");
        cutscenesBeforeLevels.Add("5-1", "c_5-1");
        cutscenesBeforeLevels.Add("6-1", "c_6-1");
        cutscenesBeforeLevels.Add("7-1", "c_7-1");
        cutscenesBeforeLevels.Add("8-1", "c_8-1");
        cutscenesBeforeLevels.Add("8-4", "c_8-4");
    }

    //------------------------------------------------

    public static string GetCutsceneBeforeLevel(string nextLevel)
    {
        // An empty result means the level has no cutscene before it.
        string cutsceneName = string.Empty;
        if (cutscenesBeforeLevels.ContainsKey(nextLevel))
        {
            cutsceneName = cutscenesBeforeLevels[nextLevel];
        }

        return cutsceneName;
    }

    // This method has a hard requirement in the naming of the levels, they must end with two numbers, separated
    // from the rest of the name by a '-' character. The first number is the chapter number, and the second the
    // level number inside the chapter
    public static bool GetLevelChapterAndIndex(string levelName, out int chapter, out int level)
    {
        // Only the first '-' splits the name, so "a-1-2" yields "a" and "1-2", both of which fail
        // to parse.
        int index = levelName.IndexOf('-');
        if (index < 0)
        {
            chapter = -1;
            level = -1;
            return false;
        }

        string first = levelName.Substring(0, index);
        string second = levelName.Substring(index + 1);
        bool success = int.TryParse(first, out chapter);
        // Both parses always run, so level is still assigned even when the chapter part fails.
        success = int.TryParse(second, out level) && success;

        // Make sure all returns aren't lying
        if (!success)
        {
            chapter = -1;
            level = -1;
        }

        return success;
    }
}
