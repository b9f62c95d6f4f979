// Stand-in for the Unity engine (UnityEngine): coroutines and what they can wait for (null,
// WaitForSeconds, WaitForEndOfFrame, a nested IEnumerator or Coroutine, WWW, AsyncOperation).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal Routine m_routine;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;

		public bool isDone { get { return m_done; } }
		public float progress { get { return m_done ? 1f : 0f; } }
	}

	/// A running coroutine of a MonoBehaviour. Player steps the live ones each frame.
	sealed class Routine
	{
		internal static readonly List<Routine> s_all = new List<Routine>();

		/// The routines as they are now; a routine may be started on a network callback's thread.
		static Routine[] All()
		{
			lock (s_all) return s_all.ToArray();
		}

		internal readonly MonoBehaviour m_owner;
		readonly IEnumerator m_enum;
		readonly string m_method;
		internal bool m_done;
		object m_wait;
		float m_resumeAt;
		int m_readyFrame;
		Routine m_child;

		Routine(MonoBehaviour owner, IEnumerator e, string method)
		{
			m_owner = owner;
			m_enum = e;
			m_method = method;
		}

		/// Runs the routine up to its first yield now, as Unity does.
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator e, string method)
		{
			if (e == null) return null;
			Player.OffFrame("StartCoroutine");
			if (!owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Routine r = new Routine(owner, e, method);
			r.Advance();
			lock (s_all) s_all.Add(r);	// after its first step, which the frame loop must not run at once from another thread
			return new Coroutine { m_routine = r };
		}

		internal static void Stop(MonoBehaviour owner, string method)
		{
			foreach (Routine r in All())
				if ((object)r.m_owner == owner && (method == null || r.m_method == method)) r.StopTree();
		}

		internal void StopTree()
		{
			m_done = true;
			if (m_child != null) m_child.StopTree();
		}

		void Advance()
		{
			bool moved;
			try
			{
				moved = m_enum.MoveNext();
			}
			catch (System.Exception ex)
			{
				Player.Report(ex);
				moved = false;
			}
			if (!moved)
			{
				m_done = true;
				// a routine waiting for this one goes on in the same frame, as in Unity
				foreach (Routine r in All())
					if (r.m_child == this && !r.m_done && !(r.m_wait is WaitForEndOfFrame)) r.Advance();
				return;
			}
			m_wait = m_enum.Current;
			m_child = null;
			WaitForSeconds ws = m_wait as WaitForSeconds;
			if (ws != null) m_resumeAt = Time.time + ws.m_seconds;
			Coroutine co = m_wait as Coroutine;
			if (co != null) m_child = co.m_routine;
			IEnumerator nested = m_wait as IEnumerator;
			if (nested != null)
			{
				Coroutine c = Start(m_owner, nested, null);
				m_child = c == null ? null : c.m_routine;
			}
			m_readyFrame = Player.ResumeFrame;
		}

		bool Ready(bool endOfFrame)
		{
			if (m_wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (m_wait is WaitForSeconds) return Time.time >= m_resumeAt - 1E-04f;
			if (m_wait is Coroutine || m_wait is IEnumerator) return m_child == null || m_child.m_done;
			WWW www = m_wait as WWW;
			if (www != null) return www.isDone;
			AsyncOperation op = m_wait as AsyncOperation;
			if (op != null) return op.isDone;
			return Time.frameCount >= m_readyFrame;
		}

		/// Resumes every live routine whose wait is over (endOfFrame: those waiting for the end of frame).
		internal static void Step(bool endOfFrame)
		{
			foreach (Routine r in All())
			{
				if (r.m_done) continue;
				if (Object.IsNull(r.m_owner) || !r.m_owner.m_gameObject.activeInHierarchy)
				{
					r.m_done = true;
					continue;
				}
				if (r.Ready(endOfFrame)) r.Advance();
			}
			lock (s_all) s_all.RemoveAll(r => r.m_done);
		}
	}
}
