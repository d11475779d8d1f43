// Stand-in for Unity's coroutines and their yield instructions, and for the Invoke timers (Unity is not available on
// .NET). StartCoroutine runs to the first yield at once; a coroutine that yields another resumes in the frame it ends.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// What a coroutine waits on until it is done (AsyncOperation, WWW).
	internal interface IYieldWait { bool keepWaiting { get; } }

	public class AsyncOperation : YieldInstruction, IYieldWait
	{
		internal bool m_additive;
		bool m_done;
		public bool isDone { get { return m_done; } }
		/// <summary>
		/// Progress here is 0 until the queued load runs at the end of a frame and then 1, with
		/// none of the values in between that Unity reports while a load is under way.
		/// </summary>
		public float progress { get { return m_done ? 1f : 0f; } }
		internal void Complete() { m_done = true; }
		bool IYieldWait.keepWaiting { get { return !m_done; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_methodName;
		internal bool m_done;
		internal Coroutine m_parent;
		internal object m_wait;
		internal int m_readyFrame;
		internal float m_wakeTime;
		internal bool m_fixedPassed;
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> s_running = new List<Coroutine>();

		internal static void Clear() { s_running.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (owner.m_gameObject == null || !owner.m_gameObject.activeInHierarchy || owner.m_destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_owner = owner, m_routine = routine, m_methodName = methodName };
			s_running.Add(co);
			Advance(co);
			return co;
		}

		// Runs the coroutine to its next yield and notes what it waits for.
		static void Advance(Coroutine co)
		{
			if (co.m_done) return;
			bool more;
			try { more = co.m_routine.MoveNext(); }
			catch (Exception e) { Engine.ReportException(e); more = false; }
			if (co.m_done) return;
			if (!more)
			{
				Finish(co);
				Coroutine parent = co.m_parent;
				if (parent != null && !parent.m_done && parent.m_wait == co) { parent.m_wait = null; Advance(parent); }
				return;
			}
			object wait = co.m_routine.Current;
			co.m_wait = wait;
			co.m_fixedPassed = false;
			co.m_readyFrame = Time.frameCount + 1;
			if (wait is WaitForSeconds ws) co.m_wakeTime = Time.time + ws.m_seconds;
			else if (wait is Coroutine child)
			{
				if (child.m_done) co.m_wait = null;
				else child.m_parent = co;
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_done = true;
			s_running.Remove(co);
		}

		static bool Alive(Coroutine co)
		{
			return !co.m_done && !co.m_owner.m_destroyed;
		}

		internal static void ResumeFrame()
		{
			foreach (Coroutine co in s_running.ToArray())
			{
				if (!Alive(co)) continue;
				object w = co.m_wait;
				bool ready;
				if (w is WaitForSeconds) ready = Time.frameCount >= co.m_readyFrame && Time.time >= co.m_wakeTime;
				else if (w is WaitForFixedUpdate || w is WaitForEndOfFrame || w is Coroutine) ready = false;
				else if (w is IYieldWait yw) ready = !yw.keepWaiting;
				else ready = Time.frameCount >= co.m_readyFrame;
				if (ready) Advance(co);
			}
		}

		internal static void ResumeFixed()
		{
			foreach (Coroutine co in s_running.ToArray())
				if (Alive(co) && co.m_wait is WaitForFixedUpdate) Advance(co);
		}

		internal static void ResumeEndOfFrame()
		{
			foreach (Coroutine co in s_running.ToArray())
				if (Alive(co) && co.m_wait is WaitForEndOfFrame) Advance(co);
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine co in s_running.ToArray())
				if (co.m_owner == (object)owner && which(co)) Finish(co);
		}

		internal static void StopAll(MonoBehaviour owner) { Stop(owner, c => true); }
	}

	internal static class Invokes
	{
		class Entry { public MonoBehaviour owner; public string method; public float time; public float rate; }
		static readonly List<Entry> s_entries = new List<Entry>();

		internal static void Clear() { s_entries.Clear(); }

		internal static void Add(MonoBehaviour owner, string method, float delay, float rate)
		{
			s_entries.Add(new Entry { owner = owner, method = method, time = Time.time + delay, rate = rate });
		}

		internal static void CancelAll(MonoBehaviour owner, string method)
		{
			s_entries.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return s_entries.Exists(e => e.owner == (object)owner && (method == null || e.method == method));
		}

		internal static void Run()
		{
			foreach (Entry e in s_entries.ToArray())
			{
				if (!s_entries.Contains(e) || e.time > Time.time) continue;
				if (e.owner.m_destroyed) { s_entries.Remove(e); continue; }
				if (e.rate > 0f) e.time += e.rate; else s_entries.Remove(e);
				if (!Messages.Call(e.owner, e.method))
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
			}
		}
	}
}
