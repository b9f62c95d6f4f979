// Stand-in for the Unity engine (UnityEngine): engine messages (Awake, Update, SendMessage...) are
// found by name by reflection on public and private instance methods, as Unity does. An exception
// in a message is logged and the frame goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string, int), MethodInfo> s_cache = new Dictionary<(Type, string, int), MethodInfo>();

		/// The method named so on the type or a base type (game script types only), taking no
		/// parameter (argCount 0), one (1), or either, one preferred (-1).
		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			MethodInfo found;
			if (s_cache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				MethodInfo zero = null, one = null;
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == 0 && zero == null) zero = m;
					else if (n == 1 && one == null) one = m;
				}
				found = argCount == 0 ? zero : argCount == 1 ? one : (one ?? zero);
				if (found != null) break;
			}
			s_cache[key] = found;
			return found;
		}

		/// Calls an engine message with no argument; Start returning IEnumerator runs as a coroutine.
		internal static void Invoke(Component c, string name)
		{
			MethodInfo m = Find(c.GetType(), name, 0);
			if (m == null) return;
			object r = Run(c, m, null);
			IEnumerator e = r as IEnumerator;
			MonoBehaviour mb = c as MonoBehaviour;
			if (e != null && (object)mb != null) Routine.Start(mb, e, null);
		}

		internal static bool Has(Component c, string name) { return Find(c.GetType(), name, 0) != null; }

		/// Calls a method by name with an optional argument (StartCoroutine(string), Invoke).
		internal static object Call(Component c, string name, object value, bool logMissing)
		{
			MethodInfo m = Find(c.GetType(), name, -1);
			if (m == null)
			{
				if (logMissing) Debug.LogError("Method " + name + " not found on " + c.GetType().Name);
				return null;
			}
			return Run(c, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
		}

		internal static object Run(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException ex)
			{
				Player.Report(ex.InnerException ?? ex);
			}
			catch (ArgumentException ex)
			{
				Player.Report(ex);
			}
			return null;
		}

		internal static void Send(GameObject go, string name, object value, SendMessageOptions options)
		{
			bool received = SendOne(go, name, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static bool SendOne(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_destroyed) continue;
				MethodInfo m = Find(c.GetType(), name, -1);
				if (m == null) continue;
				received = true;
				Run(c, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			return received;
		}

		internal static void Broadcast(GameObject go, string name, object value, SendMessageOptions options)
		{
			bool received = BroadcastOne(go, name, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + name + " has no receiver!");
		}

		static bool BroadcastOne(GameObject go, string name, object value)
		{
			if (!go.activeInHierarchy) return false;
			bool received = SendOne(go, name, value);
			foreach (Transform t in go.m_transform.m_children.ToArray())
				received |= BroadcastOne(t.m_gameObject, name, value);
			return received;
		}
	}
}
