/// <summary>
/// Passes the given text to the plugin function myplugin_copyToClipboard.
/// </summary>
public static class Clipboard {

  public static void SetText(string text) {
    AndroidPlugin.CallFunction("myplugin_copyToClipboard", text);
  }
}
