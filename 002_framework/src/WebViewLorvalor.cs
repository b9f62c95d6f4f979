/*
 * Calls Java methods on the current Unity Android activity. Each wrapper passes a method name and
 * its arguments to LorvalorAndroid. LorvalorAndroid looks up UnityPlayer.currentActivity fresh on
 * every call and disposes both handles afterwards. The generic overload returns the Java method's
 * result.
 */
using UnityEngine;

public static class WebViewLorvalor {

    public static void OpenWebView(string url, string gameObjectName, string eventName) {
        LorvalorAndroid("myplugin_OpenWebView", url, gameObjectName, eventName);
    }

    public static void SetButtonVisibility(bool back, bool forward, bool refresh) {
        LorvalorAndroid("myplugin_SetButtonVisibility", back, forward, refresh);
    }

    public static void LoadUrl(string url) {
        LorvalorAndroid("myplugin_LoadUrl", url);
    }

    public static void CloseWebView() {
        LorvalorAndroid("myplugin_CloseWebViewFromOutside");
    }

    public static string PollWebViewMessage() {
        return LorvalorAndroid<string>("myplugin_PollWebViewMessage");
    }

    public static void OpenSafari(string url) {
    }

    public static void OpenBrowser(string url) {
        LorvalorAndroid("myplugin_OpenBrowser", url);
    }

    public static bool CheckWebViewOrBrowser(string url) {
        return LorvalorAndroid<bool>("CheckWebViewOrBrowser", url);
    }

    /// <summary>
    /// Arguments go through the params array unchanged, and Unity's bridge converts strings and
    /// bools for the Java call.
    /// </summary>
    static void LorvalorAndroid(string name, params object[] args) {
        using (var up = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
            using (var ca = up.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity")) {
                ca.Call(name, args);
            }
        }
    }

    /// <summary>
    /// Inside this method the generic parameter named Type hides System.Type, so Type means the
    /// caller's result type.
    /// </summary>
    static Type LorvalorAndroid<Type>(string name, params object[] args) {
        Type ret;
        using (var up = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
            using (var ca = up.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity")) {
                ret = ca.Call<Type>(name, args);
            }
        }
        return ret;
    }

    static void Unsupported(string message) {
        Debug.Log("Unsupported Operation: " + message + "[" + System.Environment.StackTrace + "]");
    }

    /// <summary>
    /// Logs the message with the current stack trace and hands back the supplied value.
    /// </summary>
    static Type Unsupported<Type>(Type ret, string message) {
        Debug.Log("Unsupported Operation: " + message + "[" + System.Environment.StackTrace + "]");
        return ret;
    }
}
