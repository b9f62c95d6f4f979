/// <summary>
/// Reports fixed values: CheckType always answers Android, and both properties return constant
/// strings whatever device runs the code.
/// </summary>
public static class DeviceType {
  public enum TYPE {
    Android = 0,
    iPhone,
    iPad,
    Editor,
    Windows,
    MacOS,
    Other,
    Nums
  }

  public static TYPE CheckType() {
    return TYPE.Android;
  }

  public static string Platform { get { return "Android"; } }

  public static string UnityVersion { get { return "4.6.6"; } }
}
