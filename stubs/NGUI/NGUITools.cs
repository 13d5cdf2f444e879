// Stand-in for NGUI: NGUITools, the helper that plays interface sounds through one shared AudioSource.
using UnityEngine;

public static class NGUITools
{
	private static AudioSource mSource;

	/// <summary>
	/// Plays the clip on a shared AudioSource (on a "NGUITools Sound" object kept across scene
	/// loads, at full volume and normal pitch) and returns that source; a null clip plays nothing
	/// and returns null.
	/// </summary>
	public static AudioSource PlaySound(AudioClip clip)
	{
		if (clip == null)
		{
			return null;
		}
		if (mSource == null)
		{
			GameObject go = new GameObject("NGUITools Sound");
			Object.DontDestroyOnLoad(go);
			mSource = go.AddComponent<AudioSource>();
		}
		mSource.clip = clip;
		mSource.Play();
		return mSource;
	}
}
