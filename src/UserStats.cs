using System;

/// <summary>
/// Gameplay counters of one user, updated by the game events and read by the achievements.
/// Saved with the profile under "userStats".
/// </summary>
public class UserStats : Porting.BaseUserStats, ISerializable
{
	/// <summary>
	/// Balls destroyed, indexed [(int)BallType, (int)BallSize].
	/// </summary>
	public int[,] ballsDestroyed = new int[SlotsFor(typeof(BallType)), SlotsFor(typeof(BallSize))];
	public int coinsCollected;
	public int coinsSpent;
	public int timePlayingInSecs;
	public int highestChapterFinished;
	public int highestSublevelFinished;
	/// <summary>
	/// Purchases per item, indexed by (int)ShopItemType.
	/// </summary>
	public int[] itemsPurchased = new int[SlotsFor(typeof(ShopItemType))];
	/// <summary>
	/// Pickups per power-up, indexed by (int)PowerUpType.
	/// </summary>
	public int[] powerUpsAcquired = new int[SlotsFor(typeof(PowerUpType))];

	public int CoinsCollected
	{
		get { return coinsCollected; }
	}

	public int HighestChapterFinished
	{
		get { return highestChapterFinished; }
	}

	public int TotalBallsDestroyed
	{
		get
		{
			int total = 0;
			foreach (int count in ballsDestroyed)
			{
				total += count;
			}
			return total;
		}
	}

	public int TotalItemsPurchased
	{
		get
		{
			int total = 0;
			for (int i = 0; i < itemsPurchased.Length; ++i)
			{
				total += itemsPurchased[i];
			}
			return total;
		}
	}

	/// <summary>
	/// One slot per value of the enum: its largest value plus one.
	/// </summary>
	private static int SlotsFor(Type enumType)
	{
		int max = -1;
		foreach (object value in Enum.GetValues(enumType))
		{
			max = Math.Max(max, Convert.ToInt32(value));
		}
		return max + 1;
	}

	//--------------------------------------
	// Serializable Interface Methods
	//--------------------------------------

	// Arrays are stored one value per key, named after the indices (e.g. "ballsDestroyed_2_1").

	public virtual void Serialize(IBasicSerializer serializer, string attribName)
	{
		serializer.StartObject(attribName);

		for (int type = 0; type < ballsDestroyed.GetLength(0); ++type)
		{
			for (int size = 0; size < ballsDestroyed.GetLength(1); ++size)
			{
				serializer.Serialize("ballsDestroyed_" + type + "_" + size, ballsDestroyed[type, size]);
			}
		}
		serializer.Serialize("coinsCollected", coinsCollected);
		serializer.Serialize("coinsSpent", coinsSpent);
		serializer.Serialize("timePlayingInSecs", timePlayingInSecs);
		serializer.Serialize("highestChapterFinished", highestChapterFinished);
		serializer.Serialize("highestSublevelFinished", highestSublevelFinished);
		for (int i = 0; i < itemsPurchased.Length; ++i)
		{
			serializer.Serialize("itemsPurchased_" + i, itemsPurchased[i]);
		}
		for (int i = 0; i < powerUpsAcquired.Length; ++i)
		{
			serializer.Serialize("powerUpsAcquired_" + i, powerUpsAcquired[i]);
		}

		serializer.EndObject(attribName);
		Dirty = false;
	}

	public virtual bool Deserialize(IBasicDeserializer deserializer)
	{
		// Every value is attempted; a missing key keeps the current value and makes the result false.
		bool success = true;

		for (int type = 0; type < ballsDestroyed.GetLength(0); ++type)
		{
			for (int size = 0; size < ballsDestroyed.GetLength(1); ++size)
			{
				success = deserializer.Deserialize("ballsDestroyed_" + type + "_" + size, ref ballsDestroyed[type, size]) && success;
			}
		}
		success = deserializer.Deserialize("coinsCollected", ref coinsCollected) && success;
		success = deserializer.Deserialize("coinsSpent", ref coinsSpent) && success;
		success = deserializer.Deserialize("timePlayingInSecs", ref timePlayingInSecs) && success;
		success = deserializer.Deserialize("highestChapterFinished", ref highestChapterFinished) && success;
		success = deserializer.Deserialize("highestSublevelFinished", ref highestSublevelFinished) && success;
		for (int i = 0; i < itemsPurchased.Length; ++i)
		{
			success = deserializer.Deserialize("itemsPurchased_" + i, ref itemsPurchased[i]) && success;
		}
		for (int i = 0; i < powerUpsAcquired.Length; ++i)
		{
			success = deserializer.Deserialize("powerUpsAcquired_" + i, ref powerUpsAcquired[i]) && success;
		}

		Dirty = false;
		return success;
	}
}
