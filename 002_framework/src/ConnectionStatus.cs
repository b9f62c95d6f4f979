public static class ConnectionStatus {

  public const int NONE = 0;
  public const int MOBILE = 1;
  public const int WIFI = 2;

  /// <summary>
  /// The no-connection value under the names the game's files use.
  /// </summary>
  public static class Status {
    public const int Unconnected = NONE;
  }


  /// <summary>
  /// Returns the plugin's raw int, expected to match NONE, MOBILE or WIFI. Players other than
  /// Android have no plugin and count as connected (WIFI).
  /// </summary>
  public static int GetStatus() {
    if (UnityEngine.Application.platform != UnityEngine.RuntimePlatform.Android) {
      return WIFI;
    }
    return AndroidPlugin.CallFunction<int>("myplugin_getConnectionStatus");
  }
}
