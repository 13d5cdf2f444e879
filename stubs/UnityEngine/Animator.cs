// Stand-in for the Unity engine: Animator (current state, time in state and per-state lengths; poses nothing), AnimatorStateInfo, AnimatorClipInfo and AnimationClip.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		internal AnimationClip(string name)
		{
			this.name = name;
		}
	}

	public struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(float normalizedTime)
		{
			this.normalizedTime = normalizedTime;
		}

		/// <summary>Time in the state over its length: 1 after one pass, and it keeps growing after that.</summary>
		public float normalizedTime { get; }
	}

	public struct AnimatorClipInfo
	{
		internal AnimatorClipInfo(AnimationClip clip)
		{
			this.clip = clip;
		}

		public AnimationClip clip { get; }
	}

	/// <summary>
	/// One layer of named states. A state's length is what the scene builder gave SetStateLength (1 s otherwise), and its
	/// clip has the state's name. The default state is the first one given to SetStateLength; the animator is in it
	/// until the first Play and again after being disabled (as Unity resets an animator on disable).
	/// Enabled animators on active objects advance by scaled time × speed once per frame after Update
	/// (LoopHooks.StepMedia); Update(deltaTime) advances any animator by hand.
	/// </summary>
	public sealed class Animator : Behaviour
	{
		[NonSerialized]
		static readonly List<Animator> live = new List<Animator>();

		// Builder data; SetStateLength replaces the arrays rather than writing into them, so a copy made by
		// Instantiate never changes its original's lengths.
		string[] stateNames = new string[0];
		float[] stateLengths = new float[0];

		// Play state (null: the default state); not carried over by Instantiate.
		[NonSerialized]
		string currentState;
		[NonSerialized]
		float timeInState;

		public float speed { get; set; } = 1.0f;

		/// <summary>Stand-in only: the length in seconds of a state's clip (the first state given is the default state).</summary>
		public void SetStateLength(string state, float seconds)
		{
			Animation.SetLength(ref stateNames, ref stateLengths, state, seconds);
		}

		/// <summary>Enters the state: a state already playing goes on where it is (as in Unity), any other starts from its beginning.</summary>
		public void Play(string stateName)
		{
			if (stateName == CurrentState)
			{
				return;
			}
			currentState = stateName;
			timeInState = 0.0f;
		}

		/// <summary>Advances the current state by deltaTime × speed, whether or not the animator is enabled.</summary>
		public void Update(float deltaTime)
		{
			if (CurrentState != null)
			{
				timeInState += deltaTime * speed;
			}
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			string state = CurrentState;
			if (state == null)
			{
				return new AnimatorStateInfo(0.0f);
			}
			float length = StateLength(state);
			return new AnimatorStateInfo(length > 0.0f ? timeInState / length : 1.0f);
		}

		/// <summary>One clip named as the current state, or none before any state exists.</summary>
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			string state = CurrentState;
			if (state == null)
			{
				return new AnimatorClipInfo[0];
			}
			return new AnimatorClipInfo[] { new AnimatorClipInfo(new AnimationClip(state)) };
		}

		/// <summary>Parameters only drive transitions and poses, which the stand-in does not have: nothing reads them.</summary>
		public void SetBool(string name, bool value)
		{
		}

		/// <summary>As SetBool.</summary>
		public void SetFloat(string name, float value)
		{
		}

		string CurrentState
		{
			get { return currentState ?? (stateNames.Length > 0 ? stateNames[0] : null); }
		}

		float StateLength(string state)
		{
			int index = Array.IndexOf(stateNames, state);
			return index >= 0 ? stateLengths[index] : 1.0f;
		}

		void OnEnable()
		{
			live.Add(this);
		}

		void OnDisable()
		{
			live.Remove(this);
			currentState = null;
			timeInState = 0.0f;
		}

		/// <summary>Called once a frame by LoopHooks.StepMedia with the scaled frame time.</summary>
		internal static void StepAll(float dt)
		{
			for (int i = live.Count - 1; i >= 0; --i)
			{
				live[i].Update(dt);
			}
		}
	}
}
