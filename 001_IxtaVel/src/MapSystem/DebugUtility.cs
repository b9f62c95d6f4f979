/*
 * Static wrappers that pass error and warning messages on to UnityEngine.Debug.
 */
using UnityEngine;

namespace MapSystem
{
	public static class DebugUtility
	{
		public static void LogError(string message)
		{
			Debug.LogError(message);
		}

		public static void LogWarning(string message)
		{
			Debug.LogWarning(message);
		}
	}
}
