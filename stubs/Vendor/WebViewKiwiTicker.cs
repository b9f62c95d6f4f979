// Part of the stand-in for the Kiwi SDK's web view (WebViewKiwi.cs): ticks it once a frame, as the
// native view's messages reach the game between frames.
using UnityEngine;

public class WebViewKiwiTicker : MonoBehaviour
{
	void LateUpdate()
	{
		WebViewKiwi.LateTick();
	}
}
