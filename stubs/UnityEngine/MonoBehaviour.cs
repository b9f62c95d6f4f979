// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, the base of game scripts: coroutines
// and Invoke run in Player's frame loop.
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Coroutine calls are handed to Routine, and Invoke to Player's frame loop.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Routine.Start(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator e = Messages.Call(this, methodName, value, true) as IEnumerator;
			if (e == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Routine.Start(this, e, methodName);
		}

		public void StopCoroutine(string methodName) { Routine.Stop(this, methodName); }

		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_routine.StopTree(); }

		public void StopAllCoroutines() { Routine.Stop(this, null); }

		public void Invoke(string methodName, float time) { Player.AddInvoke(this, methodName, time); }
	}
}
