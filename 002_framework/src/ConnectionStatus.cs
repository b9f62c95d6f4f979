public static class ConnectionStatus {

  public const int NONE = 0;
  public const int MOBILE = 1;
  public const int WIFI = 2;


  /// <summary>
  /// Returns the plugin's raw int, expected to match NONE, MOBILE or WIFI.
  /// </summary>
  public static int GetStatus() {
    return AndroidPlugin.CallFunction<int>("myplugin_getConnectionStatus");
  }
}
