// Stand-in for the Unity engine: Time, a virtual clock the player loop advances.
namespace UnityEngine
{
	public static class Time
	{
		static float frameDelta;
		static float scale = 1f;

		internal static bool inFixedStep;
		internal static float fixedTimeValue;

		/// <summary>Scaled and capped frame step; inside FixedUpdate, the fixed step.</summary>
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }

		public static float unscaledDeltaTime { get; private set; }

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float maximumDeltaTime { get; set; } = 1f / 3f;

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0 ? 0 : value; }
		}

		/// <summary>Scaled time since start; inside FixedUpdate, the fixed clock.</summary>
		public static float time { get { return inFixedStep ? fixedTimeValue : scaledTime; } }

		public static float realtimeSinceStartup { get; private set; }

		public static int frameCount { get; private set; }

		static float scaledTime;

		internal static void Advance(float realStep)
		{
			unscaledDeltaTime = realStep;
			realtimeSinceStartup += realStep;
			frameDelta = System.Math.Min(realStep, maximumDeltaTime) * scale;
			scaledTime += frameDelta;
			frameCount++;
		}

		internal static void ResetClock()
		{
			frameDelta = 0;
			scale = 1f;
			inFixedStep = false;
			fixedTimeValue = 0;
			scaledTime = 0;
			unscaledDeltaTime = 0;
			realtimeSinceStartup = 0;
			frameCount = 0;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
		}
	}
}
