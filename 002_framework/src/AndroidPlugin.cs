/*
 * Forwards Unity C# calls into Java on Android. Instance calls go to the current activity, read
 * from the UnityPlayer class, and static calls go to a class the caller names. Using blocks
 * dispose each Java handle once the call returns. IsART reads the VM version through the static
 * form, and ClearCache uses the activity form.
 */
using UnityEngine;

public static class AndroidPlugin
{
	// 指定したAndroidVMバージョン以下ならdalvikと判断する
	private static string[] ART_VM_VERSION  = {"2", "0", "0"};
	
	public static void CallFunction(string name, params object[] args)
	{
		using (AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject act = cls.GetStatic<AndroidJavaObject>("currentActivity")) {
				act.Call(name, args);
			}
		}
	}
	
	public static Type CallFunction<Type>(string name, params object[] args)
	{
		Type ret;

		using (AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject act = cls.GetStatic<AndroidJavaObject>("currentActivity")) {
				ret = act.Call<Type>(name, args);
			}
		}

		return ret;
	}
	
	public static void CallStaticFunction(string className, string name, params object[] args)
	{
		using (AndroidJavaClass cls = new AndroidJavaClass(className)) {
			cls.CallStatic(name, args);
		}
	}
	
	public static Type CallStaticFunction<Type>(string className, string name, params object[] args)
	{
		Type ret;

		using (AndroidJavaClass cls = new AndroidJavaClass(className)) {
			ret = cls.CallStatic<Type>(name, args);
		}
		
		return ret;
	}
	
	// ART VMの判定
	// android.os.Build.VERSION.RELEASEがAndroid4.4(Kitkat)でも、dalvikで動作する場合アリ
	public static bool IsART() {
		string val = CallStaticFunction<string>("jp.kiwi.webviewkiwi.MainActivity", "GetSystemProperty", new object[] { "java.vm.version" });

		string[] buff = val.Split('.');
		int len = buff.Length;
		// Each part is compared with 2.0.0, and the first lower part gives false. "1.6.0" fails at
		// 1, while "2.1.0" passes all three parts. A shorter string such as "2" is judged only on
		// the parts it has.
		for (int i = 0; i < ART_VM_VERSION.Length ; ++i) {
			if (i < len) {
				// A part that is not a plain integer makes int.Parse throw.
				int ver = int.Parse(buff[i]);
				if (ver < int.Parse(ART_VM_VERSION[i])) {
					return false;
				}
			} else {
				break;
			}
		}
		return true;
	}
	
	// 画像などのキャッシュを削除する
	public static void ClearCache() {
		CallFunction("ClearCache");
	}
}
