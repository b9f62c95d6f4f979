using UnityEngine;

/// <summary>
/// 端末のハードキー。
/// </summary>
public static class HardwareButton
{
	/// <summary>
	/// このフレームでバックキー（Escape）が押されたか
	/// </summary>
	public static bool OnPushBack()
	{
		return Input.GetKeyDown(KeyCode.Escape);
	}
}
