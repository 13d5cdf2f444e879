// Stand-in for the Unity engine: YieldInstruction, WaitForSeconds, Coroutine and the coroutine scheduler.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal float resumeAt;
		internal object waitingOn;
		internal int lastStepFrame = -1;

		internal Coroutine()
		{
		}
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			if (routine == null)
			{
				c.done = true;
				return c;
			}
			c.stack.Push(routine);
			running.Add(c);
			Step(c);
			return c;
		}

		/// <summary>Resumes every coroutine whose wait is over (after Update each frame).</summary>
		internal static void RunAll()
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done)
				{
					continue;
				}
				if (c.owner == null || !c.owner.gameObject.activeInHierarchy)
				{
					// Unity stops coroutines whose object is destroyed or deactivated.
					c.done = true;
					continue;
				}
				if (c.lastStepFrame == Time.frameCount || !Ready(c))
				{
					continue;
				}
				Step(c);
			}
			running.RemoveAll(c => c.done);
		}

		static bool Ready(Coroutine c)
		{
			if (c.waitingOn is Coroutine)
			{
				return ((Coroutine)c.waitingOn).done;
			}
			if (c.waitingOn is AsyncOperation)
			{
				return ((AsyncOperation)c.waitingOn).isDone;
			}
			return Time.time >= c.resumeAt;
		}

		static void Step(Coroutine c)
		{
			c.lastStepFrame = Time.frameCount;
			c.waitingOn = null;
			c.resumeAt = 0;
			while (!c.done && c.stack.Count > 0)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (System.Exception e)
				{
					EngineHost.RecordException(e);
					c.done = true;
					return;
				}
				if (!more)
				{
					c.stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					c.stack.Push((IEnumerator)y);
					continue;
				}
				if (y is WaitForSeconds)
				{
					c.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				}
				else if (y is Coroutine || y is AsyncOperation)
				{
					c.waitingOn = y;
				}
				return;
			}
			c.done = true;
		}

		internal static void ResetState()
		{
			running.Clear();
		}
	}
}
