using UnityEngine;

/// <summary>
/// Full-screen pixelation used as a transition: StartPixelization coarsens the picture from
/// normal pixels to pixelSize-wide blocks over a duration, StartDepixelization goes back, and each
/// calls its callback when done. It runs on unscaled time, so it works while the game time is
/// stopped (the player's death freezes it). This build has no image effect to draw the blocks, so
/// only the timing and the callbacks remain.
/// </summary>
public class FadeEffect : MonoBehaviour
{
	public delegate void FadeFinishedDelegate(FadeEffect fadeEffect);

	private static FadeEffect instance;

	private float duration;
	private float timer;
	private bool fading;
	private FadeFinishedDelegate onFinished;

	/// <summary>
	/// The scene's fade effect; one is created if the scene has none.
	/// </summary>
	public static FadeEffect Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<FadeEffect>();
				if (instance == null)
				{
					instance = new GameObject("FadeEffect").AddComponent<FadeEffect>();
				}
			}
			return instance;
		}
	}

	public void StartPixelization(int pixelSize, float duration, FadeFinishedDelegate onFinished)
	{
		StartFade(duration, onFinished);
	}

	public void StartDepixelization(int pixelSize, float duration, FadeFinishedDelegate onFinished)
	{
		StartFade(duration, onFinished);
	}

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	private void Update()
	{
		if (!fading)
		{
			return;
		}

		timer += Time.unscaledDeltaTime;
		if (timer >= duration)
		{
			fading = false;
			// Cleared before the call: the callback may start the next fade.
			FadeFinishedDelegate callback = onFinished;
			onFinished = null;
			if (callback != null)
			{
				callback(this);
			}
		}
	}

	private void StartFade(float duration, FadeFinishedDelegate onFinished)
	{
		this.duration = duration;
		this.onFinished = onFinished;
		timer = 0.0f;
		fading = true;
	}
}
