/// <summary>
/// Entry point for gameplay events: each trigger adds the event to the current user's stats
/// (GameSetupInfo.Instance.userInfo) and then lets that user's achievements check the new totals.
/// </summary>
public class GameEventsSystem
{
	private static GameEventsSystem instance;

	private float gameProgress = 0f;

	/// <summary>
	/// Created on first use, so it is never null.
	/// </summary>
	public static GameEventsSystem Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameEventsSystem();
			}
			return instance;
		}
	}

	/// <summary>
	/// The last story progress sent, 0-100 %.
	/// </summary>
	public float GameProgress
	{
		get { return gameProgress; }
	}

	public void TriggerBallDestroyedEvent(BallType type, BallSize size)
	{
		UserInfo user = UpdateStats(new BallDestroyedEvent(type, size));
		user.AchievementsMgr.TriggerBallDestroyedEvent(user.Stats);
	}

	public void TriggerCoinCollectedEvent()
	{
		UserInfo user = UpdateStats(new CoinCollectedEvent());
		user.AchievementsMgr.TriggerCoinCollectedEvent(user.Stats);
	}

	public void TriggerItemPurchasedEvent(ShopItemType type, int price)
	{
		UserInfo user = UpdateStats(new ItemPurchasedEvent(type, price));
		user.AchievementsMgr.TriggerItemPurchasedEvent(user.Stats);
	}

	public void TriggerLevelExitEvent(int timePlayingInSecs, int coinsCollected)
	{
		UserInfo user = UpdateStats(new LevelExitEvent(timePlayingInSecs, coinsCollected));
		user.AchievementsMgr.TriggerLevelExitEvent(user.Stats);
	}

	public void TriggerLevelFinishedEvent(string levelName)
	{
		UserInfo user = UpdateStats(new LevelFinishedEvent(levelName));
		user.AchievementsMgr.TriggerLevelFinishedEvent(user.Stats);
	}

	public void TriggerPowerUpAcquiredEvent(PowerUpType type)
	{
		UserInfo user = UpdateStats(new PowerUpAcquiredEvent(type));
		user.AchievementsMgr.TriggerPowerUpAcquiredEvent(user.Stats);
	}

	/// <summary>
	/// Reports the story progress (0-100 %) to the platform; here it is kept and logged.
	/// </summary>
	public void SendGameProgress(float percent)
	{
		gameProgress = percent;
		Logger.Log(LogChannels.GameLogic, "Game progress: " + percent + " %");
	}

	// Stats are updated before the achievements are checked, so a threshold is reached on the
	// event that crosses it.
	private UserInfo UpdateStats(Porting.BaseGameEvent gameEvent)
	{
		UserInfo user = GameSetupInfo.Instance.userInfo;
		gameEvent.UpdateUserStats(user.Stats);
		return user;
	}
}
