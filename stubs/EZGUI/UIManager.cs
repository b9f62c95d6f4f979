// Stand-in for EZ GUI's UIManager: the component that routes pointers to controls. Here it keeps
// the drag threshold and whether the last pointer event went to a control.
using UnityEngine;

public class UIManager : MonoBehaviour
{
	public float dragThreshold = 8f;

	static bool s_pointerHitUI;

	/// <summary>Whether the last pointer event reached a control (set by whoever feeds pointer events in).</summary>
	public bool DidAnyPointerHitUI()
	{
		return s_pointerHitUI;
	}

	public static void SetPointerHitUI(bool hit)
	{
		s_pointerHitUI = hit;
	}
}
