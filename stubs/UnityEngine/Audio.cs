// Stand-in for the Unity engine: AudioClip (a name and a length, no samples), AudioSource (playback position on a clock, no sound) and AudioRolloffMode.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1
	}

	public sealed class AudioClip : Object
	{
		AudioClip()
		{
		}

		/// <summary>Seconds.</summary>
		public float length { get; private set; }

		/// <summary>Stand-in only: a silent clip lasting about that many seconds (a whole number of samples at 44100 Hz).</summary>
		public static AudioClip Create(string name, float seconds)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.length = (float)(int)Math.Round(seconds * 44100.0) / 44100;
			return clip;
		}
	}

	/// <summary>
	/// Playback runs on unscaled time (audio ignores Time.timeScale), at |pitch| times real speed, while the source is
	/// enabled on an active object: once a non-looping clip's length has played the source stops, a looping one wraps.
	/// Disabling the source stops it; enabling it starts the clip if playOnAwake is set. Nothing is heard.
	/// </summary>
	public sealed class AudioSource : Behaviour
	{
		[NonSerialized]
		static readonly List<AudioSource> live = new List<AudioSource>();

		[NonSerialized]
		bool playing;
		[NonSerialized]
		bool paused;
		[NonSerialized]
		float position;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1.0f;
		public float pitch { get; set; } = 1.0f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
		public float minDistance { get; set; } = 1.0f;
		public float maxDistance { get; set; } = 500.0f;
		public float dopplerLevel { get; set; } = 1.0f;
		public bool bypassEffects { get; set; }
		public bool bypassReverbZones { get; set; }

		/// <summary>True from Play until Stop, Pause or the end of a non-looping clip.</summary>
		public bool isPlaying { get { return playing && !paused; } }

		/// <summary>
		/// Resumes a paused source where it was; otherwise plays the clip from the start. A source that is disabled,
		/// on an inactive object or without a clip does not play (Unity warns about the disabled case).
		/// </summary>
		public void Play()
		{
			if (!isActiveAndEnabled)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			if (clip == null)
			{
				return;
			}
			if (!(playing && paused))
			{
				position = 0.0f;
			}
			playing = true;
			paused = false;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			position = 0.0f;
		}

		public void Pause()
		{
			if (playing)
			{
				paused = true;
			}
		}

		void Advance(float unscaledDt)
		{
			if (!playing || paused)
			{
				return;
			}
			float length = clip == null ? 0.0f : clip.length;
			position += unscaledDt * Math.Abs(pitch);
			if (position >= length)
			{
				if (loop && length > 0.0f)
				{
					position %= length;
				}
				else
				{
					Stop();
				}
			}
		}

		void OnEnable()
		{
			live.Add(this);
			if (playOnAwake && clip != null)
			{
				Play();
			}
		}

		void OnDisable()
		{
			live.Remove(this);
			Stop();
		}

		/// <summary>Called once a frame by LoopHooks.StepMedia with the unscaled frame time.</summary>
		internal static void StepAll(float unscaledDt)
		{
			for (int i = live.Count - 1; i >= 0; --i)
			{
				live[i].Advance(unscaledDt);
			}
		}
	}
}
