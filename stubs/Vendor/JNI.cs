// Stand-in for the raw JNI binding (JNI) that libad.cs calls beside JavaVM.cs on Android's non-ART
// path. Its calls answer as Unity's AndroidJNI does on a desktop player: null handles and zero ids.
// The game reaches it only when soundPlugin.isUsePlugin() is true (Android/iOS).
using System;

public static class JNI
{
	public static IntPtr FindClass(string name)
	{
		return IntPtr.Zero;
	}

	public static int GetMethodID(IntPtr clazz, string name, string sig)
	{
		return 0;
	}

	public static IntPtr NewObject(IntPtr clazz, int methodID, params IntPtr[] args)
	{
		return IntPtr.Zero;
	}

	public static IntPtr NewGlobalRef(IntPtr obj)
	{
		return IntPtr.Zero;
	}

	public static IntPtr CallObjectMethod(IntPtr obj, int methodID, params IntPtr[] args)
	{
		return IntPtr.Zero;
	}

	public static void DeleteLocalRef(IntPtr obj)
	{
	}

	public static IntPtr NewStringUTF(string bytes)
	{
		return IntPtr.Zero;
	}

	public static IntPtr GetStringUTFChars(IntPtr str, int isCopy)
	{
		return IntPtr.Zero;
	}

	public static void ReleaseStringUTFChars(IntPtr str, IntPtr chars)
	{
	}
}
