/*
 * Static wrappers around methods of the current Unity Android activity. Most public calls turn a
 * null string or array argument into an empty one, then invoke the activity method of the given
 * name through AndroidJavaObject and return its result. Requests are named by an id string, and
 * the status, data and remove calls all take that id. Error details come from the separate
 * last-error calls.
 */
using UnityEngine;
using System;

/// <summary>
/// Kiwi の C# から呼び出す static 関数。
/// </summary>
public static class Kiwi {

  // ステータスコード。
  public static readonly int STATUS_SUCCESS  = 0;
  public static readonly int STATUS_TIMEOUT  = 1;
  public static readonly int STATUS_NOSESSION  = 2;
  public static readonly int STATUS_ERROR      = 3;
  public static readonly int STATUS_NOCONNECTION = 6;
  public static readonly int STATUS_UNSUPPORTED_FEATURE = 90;
  public static readonly int STATUS_UNSUPPORTED_METHOD  = 91;
  public static readonly int STATUS_URL_ENCODE          = 92;
  public static readonly int STATUS_ENTITY_ENCODE       = 93;
  public static readonly int STATUS_REQUEST_NOTFOUND    = 94;
  public static readonly int STATUS_SAME_REQUEST_EXISTS = 95;
	//コールバック番号の設定
	public static readonly int BROWSER_RESULT_LOGIN_OK = 1;
	public static readonly int BROWSER_RESULT_LOGIN_NG = 2;
	public static readonly int BROWSER_RESULT_CLOSE = 3;
	public static readonly int BROWSER_RESULT_LOGIN_OK_USERTYPE_CHANGED = 4;	// 差し替え不要だが他のアプリごとのパッチを阻害しないように定義を残す

	public static readonly int BROWSER_STATUS_ON_PAGE_STARTED = 31;
	public static readonly int BROWSER_STATUS_ON_PAGE_FINISHED = 32;
	public static readonly int BROWSER_STATUS_ON_RECEIVED_ERROR = 33;
	public static readonly int BROWSER_STATUS_BILLING_REQUESTED = 34;
	public static readonly int BROWSER_STATUS_LOAD_TIMEOUT = 35;
	public static readonly int BROWSER_STATUS_CLOSING = 36;

  // リクエストステータス。
  public static readonly int REQUEST_STATUS_CREATED    = 0;
  public static readonly int REQUEST_STATUS_REPLY      = 1;
  public static readonly int REQUEST_STATUS_FETCHED    = 2;
  public static readonly int REQUEST_STATUS_CREATABLE  = 9;

  // WebView を開く。
  public static int OpenWebView(string url) {
	// The activity method receives "" instead of null, and the int it returns is passed back
	// unchanged.
	NullToEmpty(ref url);
	return KiwiAndroid<int>("kiwi_OpenWebView", url);
  }
  
  // WebView を開く。結果待ち
  public static string OpenWebViewForResult(string url, int requestCode,
										string gameObjectName = null, string eventName = "OnGetUserTypeResponse", string[] options = null) {
	// Every optional argument is normalized first. A caller that passes only url and requestCode
	// sends an empty object name, the default event name OnGetUserTypeResponse and an empty
	// options array.
	NullToEmpty(ref url);
	NullToEmpty(ref gameObjectName);
	NullToEmpty(ref eventName);
	NullToEmpty(ref options);
	return KiwiAndroid<string>("kiwi_OpenWebViewForResult",
								url, requestCode, gameObjectName, eventName ,options);
  }

  // リクエスト終了を確認する。
  public static int GetResponseStatus(string requestId, bool del = false) {
	NullToEmpty(ref requestId);
	return KiwiAndroid<int>("kiwi_GetResponseStatus", requestId, del);
  }

  // リクエスト結果を取得する。
  public static string GetResponseData(string requestId, bool del = false) {
	NullToEmpty(ref requestId);
	return KiwiAndroid<string>("kiwi_GetResponseData", requestId, del);
  }

  // リクエスト結果を取得する。
  public static int GetResponseInteger(string requestId, bool del = false) {
	NullToEmpty(ref requestId);
	// This reads the same activity method as GetResponseData. int.Parse then throws if the data is
	// null or not a whole number, and nothing here catches it: "42" returns 42, and "" throws.
	String str = KiwiAndroid<String>("kiwi_GetResponseData", requestId, del);
	return int.Parse(str);
  }

  // リクエスト結果を wait して取得する。
  public static string PollResponse() {
	return KiwiAndroid<string>("kiwi_PollResponse");
  }
  
  // リクエスト結果を削除する。
  public static void RemoveResponseData(string requestId) {
	NullToEmpty(ref requestId);
	KiwiAndroid("kiwi_RemoveResponseData", requestId);
  }

  // リクエスト結果を全て削除する。
  public static void RemoveAllResponseData() {
	KiwiAndroid("kiwi_RemoveAllResponseData");
  }

  // リクエスト結果を store に所持しているかどうか。
  public static bool IsRequestExist(string requestId) {
	// The id is passed as given, without the null-to-empty step the other request calls use.
	return KiwiAndroid<bool>("kiwi_IsRequestExist", requestId);
  }

  // リクエストステータスを取得する。
  public static int GetRequestStatus(string requestId) {
	// The id is passed as given here too, so a null reaches the activity as null.
	return KiwiAndroid<int>("kiwi_GetRequestStatus", requestId);
  }
  
  // エラーコードを取得する。
  public static int GetLastErrorCode() {
	return KiwiAndroid<int>("kiwi_GetLastErrorCode");
  }

  // エラーメッセージを取得する。
  public static string GetLastErrorMessage() {
	return KiwiAndroid<string>("kiwi_GetLastErrorMessage");
  }

  /*
   * Android
   */
  private static void KiwiAndroid(String name, params object[] args)
  {
	// A new AndroidJavaClass and activity reference are fetched on every call, so the call goes to
	// whichever activity is current at that moment.
	AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	AndroidJavaObject obj = cls.GetStatic<AndroidJavaObject>("currentActivity");
	obj.Call(name,args);
  }
  private static Type KiwiAndroid<Type>(String name, params object[] args)
  {
	// Same lookup, but Call<Type> converts the Java return value to the requested C# type.
	AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	AndroidJavaObject obj = cls.GetStatic<AndroidJavaObject>("currentActivity");
	return obj.Call<Type>(name,args);
  }
  
  /*
   * Utility
   */
  
  // null を "" に変換する。
  private static void NullToEmpty(ref string val) {
    val = (val == null) ? string.Empty : val;
  }
  
  // null を空の配列に変換する。
  private static readonly string[] EmptyStringArray = new string[0];
  private static void NullToEmpty(ref string[] val) {
    val = (val == null) ? EmptyStringArray : val;
  }
  
  private static void Unsupported(string message)
  {
	  Debug.Log("Unsupported Operation: " + message + "[" + Environment.StackTrace + "]");
  }
  
  private static Type Unsupported<Type>(Type ret, string message)
  {
	  Debug.Log("Unsupported Operation: " + message + "[" + Environment.StackTrace + "]");
	  return ret;
  }
}
