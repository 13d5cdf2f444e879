// Stand-in for the Unity engine: hooks the player loop calls so the physics and media parts can step their clocks.
namespace UnityEngine
{
	internal static partial class LoopHooks
	{
		static partial void StepPhysics(float dt);
		static partial void StepMedia(float dt);

		internal static void AfterFixedUpdate(float dt)
		{
			StepPhysics(dt);
		}

		internal static void AfterUpdate(float dt)
		{
			StepMedia(dt);
		}
	}
}
