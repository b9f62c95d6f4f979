/*
 * Shows or hides a mark by switching its renderer on and off.
 */
using UnityEngine;

public class NotificationMark : MonoBehaviour
{
	public bool IsVisible()
	{
		return renderer.enabled;
	}
	
	public void SetVisible(bool visible)
	{
		renderer.enabled = visible;
	}
}
