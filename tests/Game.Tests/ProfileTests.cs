/*
 * Builds a player profile through story, options and GameEventsSystem calls, saves and reloads it
 * with UserInfo.Save and UserInfo.Load, and checks the stats, achievements and defaults that come
 * back. Both calls report a SaveResult through a callback, which the tests capture into locals.
 * The last test checks which scene LoadNextLevel asks for first.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's profile: UserInfo saved and loaded through SaveSystem (in the temporary profile folder GameScope sets
/// up), the stats and achievements GameEventsSystem keeps, and where GameSetupInfo goes for the next level.
/// </summary>
public class ProfileTests
{
	/// <summary>
	/// Matches by comparing the stored int with the enum cast to int, and returns the first match
	/// or null; callers read Unlocked at once, so an unknown type throws.
	/// </summary>
	static Porting.BaseAchievement Achievement(UserInfo user, SpheroidsAchievement type)
	{
		foreach (Porting.BaseAchievement achievement in user.AchievementsMgr.Achievements)
		{
			if (achievement.AchievementType == (int)type)
			{
				return achievement;
			}
		}
		return null;
	}

	[Fact]
	public void ASavedProfileLoadsBackWithMoneyChaptersOptionsAndStats()
	{
		using (GameScope game = new GameScope())
		{
			UserInfo user = GameSetupInfo.Instance.userInfo;
			// Seven coins from the default of 0, so the reloaded Money must be exactly 7.
			for (int i = 0; i < 7; i++)
			{
				user.storyModeInfo.AcquireCoin();
			}
			user.storyModeInfo.UnlockedChapters = 3;
			user.optionsInfo.MusicVolume = 0.25f;
			user.optionsInfo.SFXVolume = 0.75f;
			GameEventsSystem events = GameEventsSystem.Instance;
			// Two balls of different types and sizes must count as 2 destroyed; the one Shield
			// purchase at 25 gives one item bought.
			events.TriggerBallDestroyedEvent(BallType.Yellow, BallSize.Big);
			events.TriggerBallDestroyedEvent(BallType.Heavy, BallSize.Small);
			events.TriggerCoinCollectedEvent();
			events.TriggerItemPurchasedEvent(ShopItemType.Shield, 25);

			// Starts on a failure value, so the assert passes only if the callback ran and
			// reported Ok.
			SaveResult saved = SaveResult.ErrorWriting;
			UserInfo.Save(user, InputType.Keyboard, (u, r) => saved = r);
			Assert.Equal(SaveResult.Ok, saved);
			Assert.True(File.Exists(game.ProfilePath));

			UserInfo loaded = new UserInfo();
			SaveResult result = SaveResult.ErrorReading;
			UserInfo.Load(loaded, InputType.Keyboard, (u, r) => result = r);
			Assert.Equal(SaveResult.Ok, result);
			Assert.Equal(7, loaded.storyModeInfo.Money);
			Assert.Equal(3, loaded.storyModeInfo.UnlockedChapters);
			Assert.Equal(0.25f, loaded.optionsInfo.MusicVolume);
			Assert.Equal(0.75f, loaded.optionsInfo.SFXVolume);
			Assert.Equal(2, loaded.Stats.TotalBallsDestroyed);
			Assert.Equal(1, loaded.Stats.CoinsCollected);
			Assert.Equal(1, loaded.Stats.TotalItemsPurchased);
			// Achievements are rebuilt from the loaded stats.
			Assert.True(Achievement(loaded, SpheroidsAchievement.GoneShopping).Unlocked);
			Assert.False(Achievement(loaded, SpheroidsAchievement.BallBuster).Unlocked);
		}
	}

	[Fact]
	public void LoadingWithNoProfileFileFailsAndKeepsTheDefaults()
	{
		using (GameScope game = new GameScope())
		{
			Assert.False(File.Exists(game.ProfilePath));
			UserInfo loaded = new UserInfo();
			// Starts on Ok and records the call, because here the expected result is anything but
			// Ok.
			SaveResult result = SaveResult.Ok;
			bool called = false;
			UserInfo.Load(loaded, InputType.Keyboard, (u, r) => { called = true; result = r; });

			Assert.True(called);
			Assert.NotEqual(SaveResult.Ok, result);
			Assert.Equal(0, loaded.storyModeInfo.Money);
			Assert.Equal(0, loaded.storyModeInfo.UnlockedChapters);
			Assert.Equal(5, loaded.storyModeInfo.MaxHealth);
			Assert.Equal(0.5f, loaded.optionsInfo.MusicVolume);
			Assert.Equal(0.5f, loaded.optionsInfo.SFXVolume);
			Assert.Equal(0, loaded.Stats.TotalBallsDestroyed);
			Assert.All(loaded.AchievementsMgr.Achievements, a => Assert.False(a.Unlocked));
		}
	}

	[Fact]
	public void DestroyedBallsRaiseTheStatsAndUnlockBallBusterAtTheHundredth()
	{
		using (GameScope game = new GameScope())
		{
			UserInfo user = GameSetupInfo.Instance.userInfo;
			Porting.BaseAchievement ballBuster = Achievement(user, SpheroidsAchievement.BallBuster);
			GameEventsSystem events = GameEventsSystem.Instance;
			for (int i = 0; i < 99; i++)
			{
				// i % 4 cycles through four size values, so every one of them counts; 99 events
				// stop one short of the threshold.
				events.TriggerBallDestroyedEvent(BallType.Yellow, (BallSize)(i % 4));
			}
			Assert.Equal(99, user.Stats.TotalBallsDestroyed);
			Assert.False(ballBuster.Unlocked);

			// A different type and size still counts, so the 100th ball unlocks BallBuster while
			// BallAnihilation stays locked.
			events.TriggerBallDestroyedEvent(BallType.Fast, BallSize.VerySmall);
			Assert.Equal(100, user.Stats.TotalBallsDestroyed);
			Assert.True(ballBuster.Unlocked);
			Assert.False(Achievement(user, SpheroidsAchievement.BallAnihilation).Unlocked);
		}
	}

	[Theory]
	[InlineData("1-1", "c_1-1")]
	[InlineData("1-2", GameSetupInfo.LoadingScene)]
	public void TheNextLevelStartsWithItsCutsceneIfItHasOne(string level, string firstScene)
	{
		using (GameScope game = new GameScope())
		{
			GameSetupInfo setup = GameSetupInfo.Instance;
			setup.levelName = level;
			setup.LoadNextLevel();
			// One frame lets the scene request reach game.Loads before index 0 is read.
			EngineHost.Frame();

			Assert.Equal(firstScene, game.Loads[0]);
			// Only a level without a cutscene goes through the loading scene, which then needs
			// levelToLoad.
			if (firstScene == GameSetupInfo.LoadingScene)
			{
				Assert.Equal(level, setup.levelToLoad);
			}
		}
	}
}
