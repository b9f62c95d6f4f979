/*
 * Reports memory figures for the Android process. Three methods query java.lang.Runtime through
 * the Java bridge, and each one acquires and disposes its own class and runtime handles. Two
 * methods ask the plugin instead. GC forces a full managed collection.
 */
using System;

public class HeapInfo
    {
    public HeapInfo()
        {
        }

    public static long FreeSize()
        {
        long free;
        using (var clazz = new UnityEngine.AndroidJavaClass("java.lang.Runtime")) {
            using (var rt = clazz.CallStatic<UnityEngine.AndroidJavaObject>("getRuntime")) {
                free = rt.Call<long>("freeMemory");// 空き(bytes)
                }
            }
        return free;
        }

    public static long TotalSize()
        {
        long total;
        using (var clazz = new UnityEngine.AndroidJavaClass("java.lang.Runtime")) {
            using (var rt = clazz.CallStatic<UnityEngine.AndroidJavaObject>("getRuntime")) {
                total = rt.Call<long>("totalMemory");// 合計(bytes)
                }
            }
        return total;
    }

    public static long MaxSize()
        {
        long max;
        using (var clazz = new UnityEngine.AndroidJavaClass("java.lang.Runtime")) {
            using (var rt = clazz.CallStatic<UnityEngine.AndroidJavaObject>("getRuntime")) {
                max = rt.Call<long>("maxMemory");// 最大(bytes)
                }
            }
        return max;
    }

    public static bool IsLowMemory()
        {
        return AndroidPlugin.CallFunction<bool>("myplugin_IsLowMemory");
        }

    public static long AvailMemorySize()
        {
        return AndroidPlugin.CallFunction<long>("myplugin_AvailMemorySize");
        }

    /// <summary>
    /// Collects, waits for finalizers, then collects again, so objects released by those finalizers
    /// are reclaimed within the same call.
    /// </summary>
    public static void GC()
        {
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        }
    }
