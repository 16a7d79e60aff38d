// Stand-ins for Unity's yield instructions: YieldInstruction, WaitForSeconds, WaitForFixedUpdate and Coroutine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Base of what a coroutine may yield to wait.</summary>
	public class YieldInstruction
	{
	}

	/// <summary>Waits the given seconds of scaled time.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>Waits until after the next fixed step.</summary>
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// <summary>
	/// A running coroutine: a stack of routines (a yielded IEnumerator runs nested) and what it waits for.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool finished;
		internal float resumeTime;
		internal bool waitFixed;
		internal object waitingOn;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal void Stop()
		{
			finished = true;
		}

		/// <summary>True while what the coroutine yielded still holds it back.</summary>
		internal bool Waiting(bool fixedStep)
		{
			if (waitFixed)
				return !fixedStep;
			if (fixedStep)
				return true;
			if (Time.time < resumeTime)
				return true;
			Coroutine other = waitingOn as Coroutine;
			if (other != null)
				return !other.finished;
			AsyncOperation op = waitingOn as AsyncOperation;
			if (op != null)
				return !op.isDone;
			return false;
		}

		/// <summary>Runs the routine on to its next yield.</summary>
		internal void Step()
		{
			waitFixed = false;
			waitingOn = null;
			resumeTime = 0f;
			while (!finished)
			{
				if (owner == null || !owner.gameObject.activeInHierarchy)
				{
					finished = true;
					return;
				}
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (System.Exception e)
				{
					Engine.ReportException(e);
					finished = true;
					return;
				}
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0)
						finished = true;
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					stack.Push(nested);
					continue;
				}
				WaitForSeconds wait = current as WaitForSeconds;
				if (wait != null)
					resumeTime = Time.time + wait.seconds;
				waitFixed = current is WaitForFixedUpdate;
				if (current is Coroutine || current is AsyncOperation)
					waitingOn = current;
				return;
			}
		}
	}
}
