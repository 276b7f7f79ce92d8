// Stand-in for UnityEngine.Coroutine and the yield instructions (WaitForSeconds,
// WaitForEndOfFrame): a coroutine runs its first step when it
// starts and goes on after what it yields: null (next frame), seconds, the end of the frame, a
// nested IEnumerator, another Coroutine, or anything that keeps it waiting (AsyncOperation, WWW).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>What a coroutine waits on until it reports done (AsyncOperation, WWW).</summary>
	internal interface IYieldWait
	{
		bool IsDone { get; }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame
	{
	}

	public sealed class Coroutine
	{
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingOn;
		float resumeAt;
		int yieldedFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Owner = owner;
			Root = routine;
			stack.Push(routine);
		}

		internal MonoBehaviour Owner { get; private set; }
		internal IEnumerator Root { get; private set; }
		internal bool Done { get; private set; }

		internal void Stop()
		{
			Done = true;
		}

		internal bool IsReady(bool atEndOfFrame)
		{
			if (waitingOn is WaitForEndOfFrame)
			{
				return atEndOfFrame;
			}
			if (atEndOfFrame || yieldedFrame == Time.frameCount)
			{
				return false;
			}
			if (waitingOn is WaitForSeconds)
			{
				return Time.time >= resumeAt;
			}
			if (waitingOn is Coroutine)
			{
				return ((Coroutine)waitingOn).Done;
			}
			if (waitingOn is IYieldWait)
			{
				return ((IYieldWait)waitingOn).IsDone;
			}
			return true;
		}

		internal void Advance()
		{
			while (!Done)
			{
				IEnumerator top = stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Done = true;
					return;
				}
				if (Done)
				{
					return;
				}
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0)
					{
						Done = true;
					}
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					stack.Push((IEnumerator)current);
					continue;
				}
				waitingOn = current;
				yieldedFrame = current is WaitForEndOfFrame ? -1 : Time.frameCount;
				if (current is WaitForSeconds)
				{
					resumeAt = Time.time + ((WaitForSeconds)current).seconds;
				}
				return;
			}
		}
	}
}
