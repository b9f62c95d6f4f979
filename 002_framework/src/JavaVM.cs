/*
 * Declares entry points in the native jni library for destroying the Java VM, attaching or
 * detaching the current thread and reading the environment; each returns the native call's int
 * result.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class JavaVM{

  [DllImport ("jni", EntryPoint = "DestroyJavaVM")]
  public static extern int DestroyJavaVM();

  [DllImport ("jni", EntryPoint = "AttachCurrentThread")]
  public static extern int AttachCurrentThread();

  [DllImport ("jni", EntryPoint = "DetachCurrentThread")]
  public static extern int DetachCurrentThread();

  [DllImport ("jni", EntryPoint = "GetEnv")]
  public static extern int GetEnv(int version);

  [DllImport ("jni", EntryPoint = "AttachCurrentThreadAsDaemon")]
  public static extern int AttachCurrentThreadAsDaemon();
}
