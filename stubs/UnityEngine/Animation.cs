// Stand-in for the Unity engine: the legacy Animation component (named clips with a length, played on a clock; poses nothing), AnimationState and WrapMode.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2
	}

	/// <summary>The play state of one clip of an Animation component.</summary>
	public sealed class AnimationState
	{
		internal AnimationState(float length)
		{
			this.length = length;
		}

		/// <summary>Seconds.</summary>
		public float length { get; }

		/// <summary>Seconds into the clip; beyond the length while a Loop clip keeps playing.</summary>
		public float time { get; set; }

		/// <summary>Negative plays backwards.</summary>
		public float speed { get; set; } = 1.0f;

		/// <summary>True while the clip plays.</summary>
		public bool enabled { get; set; }
	}

	/// <summary>
	/// Clips are added by the scene builder with AddClip(name, length). Playing clips of an enabled component on an
	/// active object advance by scaled time × their speed once per frame after Update (LoopHooks.StepMedia). With
	/// wrapMode Once or Default a clip stops when it reaches its end in the direction it plays (time ≥ length,
	/// or time ≤ 0 when played backwards) and is rewound to 0; Loop plays until stopped.
	/// </summary>
	public sealed class Animation : Behaviour
	{
		[NonSerialized]
		static readonly List<Animation> live = new List<Animation>();

		// Builder data; AddClip replaces the arrays rather than writing into them, so a copy made by Instantiate never
		// changes its original's clips.
		string[] clipNames = new string[0];
		float[] clipLengths = new float[0];

		// Play states, made from the clips on first use; not carried over by Instantiate.
		[NonSerialized]
		Dictionary<string, AnimationState> states;

		public WrapMode wrapMode { get; set; } = WrapMode.Default;

		/// <summary>Stand-in only: adds (or replaces) a clip of that name and length in seconds.</summary>
		public void AddClip(string name, float length)
		{
			SetLength(ref clipNames, ref clipLengths, name, length);
			states = null;
		}

		/// <summary>Adds or replaces the length of that name in new arrays (also Animator's state lengths).</summary>
		internal static void SetLength(ref string[] names, ref float[] lengths, string name, float length)
		{
			int index = Array.IndexOf(names, name);
			string[] newNames = (string[])names.Clone();
			float[] newLengths = (float[])lengths.Clone();
			if (index < 0)
			{
				index = newNames.Length;
				Array.Resize(ref newNames, index + 1);
				Array.Resize(ref newLengths, index + 1);
				newNames[index] = name;
			}
			newLengths[index] = length;
			names = newNames;
			lengths = newLengths;
		}

		/// <summary>The state of that clip, or null when there is no such clip.</summary>
		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				return States.TryGetValue(name, out state) ? state : null;
			}
		}

		/// <summary>True while any clip plays.</summary>
		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in States.Values)
				{
					if (state.enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Plays the clip from its current time and stops (and rewinds) every other clip; false when there is no such
		/// clip.
		/// </summary>
		public bool Play(string animation)
		{
			AnimationState target = this[animation];
			if (target == null)
			{
				return false;
			}
			foreach (AnimationState state in States.Values)
			{
				if (state != target && state.enabled)
				{
					state.enabled = false;
					state.time = 0.0f;
				}
			}
			target.enabled = true;
			return true;
		}

		Dictionary<string, AnimationState> States
		{
			get
			{
				if (states == null)
				{
					states = new Dictionary<string, AnimationState>();
					for (int i = 0; i < clipNames.Length; ++i)
					{
						states[clipNames[i]] = new AnimationState(clipLengths[i]);
					}
				}
				return states;
			}
		}

		void Advance(float dt)
		{
			bool stopsAtEnd = wrapMode == WrapMode.Default || wrapMode == WrapMode.Once;
			foreach (AnimationState state in States.Values)
			{
				if (!state.enabled)
				{
					continue;
				}
				state.time += dt * state.speed;
				if (stopsAtEnd && ((state.speed > 0.0f && state.time >= state.length) || (state.speed < 0.0f && state.time <= 0.0f)))
				{
					state.enabled = false;
					state.time = 0.0f;
				}
			}
		}

		void OnEnable()
		{
			live.Add(this);
		}

		void OnDisable()
		{
			live.Remove(this);
		}

		/// <summary>Called once a frame by LoopHooks.StepMedia with the scaled frame time.</summary>
		internal static void StepAll(float dt)
		{
			for (int i = live.Count - 1; i >= 0; --i)
			{
				live[i].Advance(dt);
			}
		}
	}
}
