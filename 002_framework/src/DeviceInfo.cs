/// <summary>
/// Reads device facts through Unity's Java bridge. The SDK level is read from
/// android.os.Build$VERSION on every call. The release, brand and model strings are read once and
/// kept in static fields; a null field means the value has not been read yet, so a null result is
/// fetched again on the next call. Each Java class handle is disposed by its using block after the
/// read. The serial ID comes from a plugin call that is given the SALT constant.
/// </summary>
public static class DeviceInfo {

  private const string SALT = "SALT_PLACEHOLDER";


  public static int GetAndroidSDKInt() {
    using (var version = new UnityEngine.AndroidJavaClass("android.os.Build$VERSION")) {
      return version.GetStatic<int>("SDK_INT");
    }
  }

  private static string s_osversion;
  public static string GetOSVersionString() {
    if (s_osversion == null) {
      using (var version = new UnityEngine.AndroidJavaClass("android.os.Build$VERSION")) {
        s_osversion = version.GetStatic<string>("RELEASE");
      }
    }
    return s_osversion;
  }

  private static string s_brandname;
  public static string GetBrandName() {
    if (s_brandname == null) {
      using (var build = new UnityEngine.AndroidJavaClass("android.os.Build")) {
        s_brandname = build.GetStatic<string>("BRAND");
      }
    }
    return s_brandname;
  }

  private static string s_modelname;
  public static string GetModelName() {
    if (s_modelname == null) {
      using (var build = new UnityEngine.AndroidJavaClass("android.os.Build")) {
        s_modelname = build.GetStatic<string>("MODEL");
      }
    }
    return s_modelname;
  }

  public static string GetSerialID() {
    return AndroidPlugin.CallFunction<string>("myplugin_getSerialID", SALT);
  }

  public static void SetSerialID() {
  }


  public static void IdleTimerDisabled(bool enable) {
  }
}
