// Stand-in for the Kiwi SDK's web view (WebViewKiwi). No page is shown on this machine: each URL it
// is asked to show is recorded in ShownUrls and logged ("webview: URL", "browser: URL"), and the page then closes itself as a page does from its
// own close link: the next PollWebViewMessage answers "CLOSE", and the view then reports "Disappear"
// to the caller's object and method, when the game closes it (CloseWebView) or else on the second
// frame after the "CLOSE" was taken. A message that a page sends to the game (ENTER_INVITECODE,
// SE/label/volume...) is given by SendPageMessage (the host's typed "page MESSAGE"): the open page,
// or else the next one opened, sends it before its "CLOSE".
using System.Collections.Generic;
using UnityEngine;

public static class WebViewKiwi
{
	public static readonly List<string> ShownUrls = new List<string>();

	private static bool s_open;
	private static bool s_closeTaken;
	private static int s_frames;
	private static string s_gameObjectName;
	private static string s_eventName;
	private static GameObject s_ticker;
	private static readonly Queue<string> s_pageMessages = new Queue<string>();

	public static void SendPageMessage(string message)
	{
		s_pageMessages.Enqueue(message);
	}

	public static void OpenWebView(string url, string gameObjectName, string eventName)
	{
		ShownUrls.Add(url);
		Debug.Log("webview: " + url);
		s_open = true;
		s_closeTaken = false;
		s_frames = 0;
		s_gameObjectName = gameObjectName;
		s_eventName = eventName;
		if (s_ticker == null)
		{
			s_ticker = new GameObject("WebViewKiwi");
			s_ticker.AddComponent<WebViewKiwiTicker>();
		}
	}

	public static string PollWebViewMessage()
	{
		if (!s_open || s_closeTaken)
		{
			return null;
		}
		if (s_pageMessages.Count > 0)
		{
			return s_pageMessages.Dequeue();
		}
		s_closeTaken = true;
		return "CLOSE";
	}

	public static void CloseWebView()
	{
		if (!s_open)
		{
			return;
		}
		s_open = false;
		GameObject target = GameObject.Find(s_gameObjectName);
		if (target != null)
		{
			target.SendMessage(s_eventName, "Disappear");
		}
	}

	public static void OpenBrowser(string url)
	{
		ShownUrls.Add(url);
		Debug.Log("browser: " + url);
	}

	public static void SetButtonVisibility(bool back, bool forward, bool refresh = false)
	{
	}

	// false: the game shows the URL in the web view
	public static bool CheckWebViewOrBrowser(string url)
	{
		return false;
	}

	// called once a frame, after the frame's Updates
	internal static void LateTick()
	{
		if (s_open && s_closeTaken && ++s_frames > 1)
		{
			CloseWebView();
		}
	}
}
