/// <summary>
/// Turns a level name such as "3-5" into chapter 3 and sublevel 5, and raises the stats' highest
/// finished level when this one is further along.
/// </summary>
public class LevelFinishedEvent : Porting.BaseGameEvent
{
    public int chapter;
    public int sublevel;

    public string levelName = string.Empty;

    public LevelFinishedEvent() {}

    public LevelFinishedEvent(string levelName)
    {
        this.levelName = levelName;
        // A name without a dash makes Substring throw, and a part that does not parse leaves that
        // number at 0.
        int indexOfDash = levelName.IndexOf('-');

        string chapterStr = levelName.Substring(0, indexOfDash);
        string sublevelStr = levelName.Substring(indexOfDash + 1);

        int.TryParse(chapterStr, out chapter);
        int.TryParse(sublevelStr, out sublevel);
    }

    public override void UpdateUserStats(Porting.BaseUserStats userStats)
    {
        UserStats stats = userStats as UserStats;
        // A higher chapter replaces both values, e.g. 2-8 becomes 3-1.
        if (stats.highestChapterFinished < chapter)
        {
            stats.highestChapterFinished = chapter;
            stats.highestSublevelFinished = sublevel;
        }
        else if (stats.highestChapterFinished == chapter && stats.highestSublevelFinished < sublevel)
        {
            stats.highestSublevelFinished = sublevel;
        }

        userStats.Dirty = true;
    }

}
