// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (lifecycle flags, component queries, coroutines).
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized]
		GameObject owner;
		[NonSerialized]
		internal bool awakeDone;
		[NonSerialized]
		internal bool enableDone;
		[NonSerialized]
		internal bool startDone;

		public GameObject gameObject
		{
			get { return owner; }
			internal set { owner = value; }
		}

		public Transform transform { get { return owner == null ? null : owner.transform; } }

		public override string name
		{
			get { return owner == null ? base.name : owner.name; }
			set
			{
				if (owner != null)
				{
					owner.name = value;
				}
				else
				{
					base.name = value;
				}
			}
		}

		/// <summary>Behaviours answer their enabled flag; other components count as always enabled.</summary>
		internal virtual bool IsEnabledFlag { get { return true; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
				{
					return;
				}
				isEnabled = value;
				if (gameObject != null)
				{
					PlayerLoop.RefreshActivation(gameObject);
				}
			}
		}

		internal override bool IsEnabledFlag { get { return isEnabled; } }

		public bool isActiveAndEnabled { get { return isEnabled && gameObject != null && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// Unlike Unity, which logs an error and starts nothing when the object is inactive,
			// this stub starts the routine anyway and runs it at once up to its first yield;
			// RunAll ends it at the next frame if the object is still inactive.
			return Coroutines.Start(this, routine);
		}
	}
}
