/*
 * Thin static wrapper that passes build checks and log calls straight to UnityEngine.Debug.
 */
using UnityEngine;

/// <summary>
/// ログ出力. Unity の Debug へ渡す.
/// </summary>
public static class DebugUtil
{
	public static bool isDebugBuild
	{
		get { return Debug.isDebugBuild; }
	}

	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void LogWarning(object message)
	{
		Debug.LogWarning(message);
	}

	public static void LogError(object message)
	{
		Debug.LogError(message);
	}
}
