// Stand-in for EZ GUI's UIManager: the component that routes pointers to controls. Here controls
// are pressed directly (their OnInput), so no screen pointer ever lands on a control; it keeps
// the drag threshold.
using UnityEngine;

public class UIManager : MonoBehaviour
{
	public float dragThreshold = 8f;

	/// <summary>Whether the last screen pointer reached a control: never, nothing routes screen pointers to controls.</summary>
	public bool DidAnyPointerHitUI()
	{
		return false;
	}
}
