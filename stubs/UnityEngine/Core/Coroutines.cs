// The stand-in's coroutine scheduler: runs each coroutine to its next yield and resumes it when what it waits on is over.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				return null;
			}
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine);
			running.Add(co);
			Step(co);
			return co;
		}

		internal static void Stop(Coroutine co)
		{
			if (co != null)
			{
				Finish(co);
			}
		}

		internal static void Clear()
		{
			foreach (Coroutine co in running.ToArray())
			{
				Finish(co);
			}
		}

		internal static void StopInactive()
		{
			foreach (Coroutine co in running.ToArray())
			{
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
				{
					Finish(co);
				}
			}
		}

		static void Finish(Coroutine co)
		{
			co.finished = true;
			co.stack.Clear();
			running.Remove(co);
		}

		// Runs the coroutine until it waits on something or ends.
		static void Step(Coroutine co)
		{
			co.waitingOn = null;
			while (!co.finished)
			{
				IEnumerator top = co.stack[co.stack.Count - 1];
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.finished)
				{
					return;
				}
				if (!more)
				{
					co.stack.RemoveAt(co.stack.Count - 1);
					if (co.stack.Count == 0)
					{
						Finish(co);
					}
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				Coroutine other = current as Coroutine;
				if (nested != null)
				{
					// A nested IEnumerator (or CustomYieldInstruction, which is one) runs inside this coroutine.
					co.stack.Add(nested);
					continue;
				}
				if (other != null && other.finished)
				{
					continue;
				}
				co.waitingOn = current;
				co.readyFrame = Time.frameCount + 1;
				WaitForSeconds wait = current as WaitForSeconds;
				if (wait != null)
				{
					co.resumeAt = Time.time + wait.seconds;
				}
				return;
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.waitingOn;
			if (w is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			if (endOfFrame || Time.frameCount < co.readyFrame)
			{
				return false;
			}
			if (w is WaitForSeconds)
			{
				return Time.time >= co.resumeAt;
			}
			if (w is Coroutine)
			{
				return ((Coroutine)w).finished;
			}
			if (w is AsyncOperation)
			{
				return ((AsyncOperation)w).isDone;
			}
			return true;
		}

		// Resumes the coroutines whose wait is over; endOfFrame resumes those waiting on WaitForEndOfFrame.
		// A coroutine whose object is destroyed or inactive stops, as in Unity.
		internal static void Resume(bool endOfFrame)
		{
			foreach (Coroutine co in running.ToArray())
			{
				if (co.finished)
				{
					continue;
				}
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
				{
					Finish(co);
					continue;
				}
				if (Ready(co, endOfFrame))
				{
					Step(co);
				}
			}
		}
	}
}
