/*
 * Unlocks when the stats show a given chapter fully finished. It registers on the level-finished
 * list, and its achievement id is derived from the chapter number.
 */
using UnityEngine;

public class ChapterFinishedAchievement : Porting.BaseAchievement
{
	private AchievementsManager manager;
	private int chapterIndex;
	private SpheroidsAchievement type;

	public ChapterFinishedAchievement(AchievementsManager manager, int chapterIndex)
    {
        this.manager = manager;
        this.chapterIndex = chapterIndex;

		// Chapter 1 maps to ChapterOne and chapter 3 to two values after it, which holds only
		// while the chapter ids are consecutive.
		type = SpheroidsAchievement.ChapterOne + chapterIndex - 1;
        manager.RegisterLevelFinishedAchievement(this);
	}

	public AchievementsManager Manager
    {
		get { return manager; }
	}

	public override int AchievementType
	{
		get { return (int)type; }
    }

    public override string AchievementName
    {
		get { return "Chapter " + chapterIndex.ToString() + " Completed"; }
	}

    public override string AchievementDesc
    {
		get { return "Finish all levels in chapter " + chapterIndex.ToString(); }
	}

    public override string AchievementIconSprite
    {
        get { return string.Empty; }
    }

	public override int PSNAchievementId 
	{
		get { return (int)type; }
	}

    public override bool MustUnlock(Porting.BaseUserStats userStats)
    {
        if (Unlocked)
        { 
            return false;
        }

        UserStats stats = userStats as UserStats;
		// E.g. for chapter 3: a highest chapter of 4 unlocks, and a highest chapter of 3 unlocks
		// only when its highest sublevel equals NumLevelsPerChapter.
		return stats.HighestChapterFinished > chapterIndex 
		                || (stats.highestChapterFinished == chapterIndex && stats.highestSublevelFinished == GameConstants.NumLevelsPerChapter);
	}
}
