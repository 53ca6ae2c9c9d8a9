// Stand-in for the Unity engine: coroutines and what they yield. A coroutine's first step runs in
// StartCoroutine; later steps run once a frame after Update, when what it yielded is over: null
// (the next frame), WaitForSeconds (scaled time), WaitForEndOfFrame (after OnGUI), a Coroutine (it
// ended), a WWW or an AsyncOperation (isDone).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityHost;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		enum Wait { Frame, Seconds, EndOfFrame, Coroutine, Done }

		/// <summary>
		/// Every coroutine not yet over, in start order.
		/// </summary>
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal MonoBehaviour owner;
		IEnumerator routine;
		/// <summary>
		/// The method name it was started by, for StopCoroutine(string); else null.
		/// </summary>
		internal string methodName;
		internal bool finished;
		int stepFrame;
		Wait wait;
		double until;
		object awaited;
		/// <summary>
		/// Coroutines waiting for this one; they go on as soon as its routine runs to its end. A
		/// coroutine that is stopped before that, or fails, leaves them waiting, as in Unity.
		/// </summary>
		List<Coroutine> waiters;

		Coroutine()
		{
		}

		internal static Coroutine Begin(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			c.methodName = methodName;
			owner.coroutines.Add(c);
			running.Add(c);
			c.Step();
			return c;
		}

		internal void Stop()
		{
			if (finished)
				return;
			finished = true;
			owner.coroutines.Remove(this);
		}

		void Step()
		{
			if (finished)
				return;
			if (owner.destroyed)
			{
				Stop();
				return;
			}
			bool more;
			try
			{
				more = routine.MoveNext();
			}
			catch (Exception e)
			{
				Stop();
				Host.Fail(e);
				return;
			}
			// A routine that runs to its end counts as ended for its waiters, also when it stopped
			// its own coroutines on the way (a behaviour that removes itself).
			if (!more)
			{
				Stop();
				if (waiters != null)
				{
					List<Coroutine> resumed = waiters;
					waiters = null;
					foreach (Coroutine w in resumed)
						w.Step();
				}
				return;
			}
			if (finished)
				return;
			stepFrame = Time.frameCount;
			Await(routine.Current);
		}

		void Await(object yielded)
		{
			awaited = null;
			Coroutine other = yielded as Coroutine;
			if (other != null && !other.finished)
			{
				wait = Wait.Coroutine;
				if (other.waiters == null)
					other.waiters = new List<Coroutine>();
				other.waiters.Add(this);
			}
			else if (yielded is WaitForSeconds)
			{
				wait = Wait.Seconds;
				until = Time.timeValue + ((WaitForSeconds)yielded).seconds;
			}
			else if (yielded is WaitForEndOfFrame)
			{
				wait = Wait.EndOfFrame;
			}
			else if (yielded is WWW || yielded is AsyncOperation)
			{
				wait = Wait.Done;
				awaited = yielded;
			}
			else
			{
				wait = Wait.Frame;
			}
		}

		/// <summary>
		/// Ready in the step after Update: never in the frame of its last step.
		/// </summary>
		bool Ready()
		{
			if (stepFrame >= Time.frameCount)
				return false;
			switch (wait)
			{
				case Wait.Frame:
					return true;
				case Wait.Seconds:
					return Time.timeValue >= until;
				case Wait.Done:
					WWW www = awaited as WWW;
					return www != null ? www.isDone : ((AsyncOperation)awaited).isDone;
				default:
					return false;
			}
		}

		/// <summary>
		/// Steps the coroutines whose wait is over (the frame's step after Update and Invokes).
		/// </summary>
		internal static void RunPhase()
		{
			if (running.Count == 0)
				return;
			foreach (Coroutine c in running.ToArray())
				if (!c.finished && c.Ready())
					c.Step();
			running.RemoveAll(c => c.finished);
		}

		/// <summary>
		/// Steps the coroutines that yielded WaitForEndOfFrame before this phase began.
		/// </summary>
		internal static void RunEndOfFrame()
		{
			if (running.Count == 0)
				return;
			List<Coroutine> batch = running.FindAll(c => !c.finished && c.wait == Wait.EndOfFrame);
			foreach (Coroutine c in batch)
				if (!c.finished && c.wait == Wait.EndOfFrame)
					c.Step();
			running.RemoveAll(c => c.finished);
		}

		internal static void ResetAll()
		{
			foreach (Coroutine c in running)
				c.finished = true;
			running.Clear();
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		/// <summary>
		/// Waits that many seconds of game time (scaled by Time.timeScale).
		/// </summary>
		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		bool done;

		internal AsyncOperation(bool isDone)
		{
			done = isDone;
		}

		public bool isDone { get { return done; } }

		public float progress { get { return done ? 1f : 0f; } }

		internal void MarkDone()
		{
			done = true;
		}
	}
}
