// Stand-in for the Unity engine: Random, a seedable generator with Unity's range rules.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random generator = new System.Random(0);

		/// <summary>Stand-in only: restarts the sequence (EngineHost.Reset seeds 0).</summary>
		public static void InitState(int seed)
		{
			generator = new System.Random(seed);
		}

		/// <summary>Inclusive of both ends.</summary>
		public static float value { get { return (float)(generator.Next(0, 16777217) / 16777216.0); } }

		/// <summary>Inclusive of both ends.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>Excludes max; returns min when max &lt;= min.</summary>
		public static int Range(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			return generator.Next(min, max);
		}
	}
}
