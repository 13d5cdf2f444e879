// Stand-in for the Unity engine: the per-frame step of the media clocks (animators, legacy animations, particle systems on scaled time; audio sources on unscaled time).
namespace UnityEngine
{
	internal static partial class LoopHooks
	{
		static partial void StepMedia(float dt)
		{
			Animator.StepAll(dt);
			Animation.StepAll(dt);
			ParticleSystem.StepAll(dt);
			AudioSource.StepAll(Time.unscaledDeltaTime);
		}
	}
}
