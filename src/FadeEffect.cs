using UnityEngine;

/// <summary>
/// Full-screen pixelation used as a transition: StartPixelization coarsens the picture from
/// normal pixels to pixelSize-wide blocks over a duration, StartDepixelization goes back, and each
/// calls its callback when done. It runs on unscaled time, so it works while the game time is
/// stopped (the player's death freezes it). The current block size is what the image effect
/// renders with.
/// </summary>
public class FadeEffect : MonoBehaviour
{
	public delegate void FadeFinishedDelegate(FadeEffect fadeEffect);

	private static FadeEffect instance;

	private float fromPixelSize = 1.0f;
	private float toPixelSize = 1.0f;
	private float currentPixelSize = 1.0f;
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

	/// <summary>
	/// Size in screen pixels of the blocks the picture is drawn with; 1 means no pixelation.
	/// </summary>
	public float CurrentPixelSize
	{
		get { return currentPixelSize; }
	}

	public void StartPixelization(int pixelSize, float duration, FadeFinishedDelegate onFinished)
	{
		StartFade(1.0f, pixelSize, duration, onFinished);
	}

	public void StartDepixelization(int pixelSize, float duration, FadeFinishedDelegate onFinished)
	{
		StartFade(pixelSize, 1.0f, duration, onFinished);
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
		float t = duration > 0.0f ? Mathf.Clamp01(timer / duration) : 1.0f;
		currentPixelSize = Mathf.Lerp(fromPixelSize, toPixelSize, t);

		if (t >= 1.0f)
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

	private void StartFade(float from, float to, float duration, FadeFinishedDelegate onFinished)
	{
		fromPixelSize = from;
		toPixelSize = to;
		currentPixelSize = from;
		this.duration = duration;
		this.onFinished = onFinished;
		timer = 0.0f;
		fading = true;
	}
}
