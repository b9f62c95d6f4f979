/*
 * Binds native audio functions through P/Invoke and wraps them with simpler return values. The
 * public wrappers keep the data root and voice count in static fields and build sound paths from
 * the data root. They discard the native return codes, returning an empty string or 0 instead. The
 * status queries map the native status onto the five constants.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public static class libadi {
    public const int STOPPED = 0;
    public const int STOPPING = 1;
    public const int ENTRY = 2;
    public const int PLAYING = 3;
    public const int PAUSE = 4;

    /// <summary>
    /// "__Internal" resolves these symbols from code linked into the player itself rather than from
    /// a separate library.
    /// </summary>
    [DllImport("__Internal")] static extern private int adiInit(string pDataRoot, int nVoices);
    [DllImport("__Internal")] static extern private int adiShutDown();
    [DllImport("__Internal")] static extern private int adiSetDataRootFolder(string pDataRoot);
    [DllImport("__Internal")] static extern private int adiUpdate();
    [DllImport("__Internal")] static extern private int adiSuspend();
    [DllImport("__Internal")] static extern private int adiResume();
    [DllImport("__Internal")] static extern private int adiPlay(int ch, string pSndParh);
    [DllImport("__Internal")] static extern private int adiStop(int ch);
    [DllImport("__Internal")] static extern private int adiPauseOn(int ch);
    [DllImport("__Internal")] static extern private int adiPauseOff(int ch);
    [DllImport("__Internal")] static extern private int adiSetVol(int ch, int vol);
    [DllImport("__Internal")] static extern private int adiGetVol(int ch);
    [DllImport("__Internal")] static extern private int adiSetLoop(int ch, int lpS, int lpE);
    [DllImport("__Internal")] static extern private int adiGetStat(int ch); //０：停止中 ２以下（１とか）：停止準備中 ３：再生中 ４：一時停止中

    /// <summary>
    /// Keeps 16 voices until Init is given a positive count.
    /// </summary>
    static int m_nVoices = 16;
    static string m_dataPath = string.Empty;

    public static string Init(string dataPath, int nVoices) {
        // With nVoices of 0 or less, nothing is stored and the native init is skipped, but the
        // method still returns an empty string.
        if (nVoices > 0) {
            m_dataPath = dataPath;
            m_nVoices = nVoices;
            adiInit(dataPath, m_nVoices);
            }
        return string.Empty;
        }

    public static string ShutDown() {
        adiShutDown();
        return string.Empty;
        }

    public static string SetDataRootFolder(string dataPath) {
        m_dataPath = dataPath;
        adiSetDataRootFolder(dataPath);
        return string.Empty;
        }

    public static void Update() {
        adiUpdate();
        }

    public static void Suspend() {
        adiSuspend();
        }

    public static void Resume() {
        adiResume();
        }

    public static string Play(int ch, string sndName, int vol) {
        // No separator is inserted, so the data root must already end with one: "snd/" plus
        // "a.ogg" gives "snd/a.ogg".
        string sndPath = m_dataPath + sndName;
        adiPlay(ch, sndPath);
        // The channel is started first and then given its volume.
        adiSetVol(ch, vol);
        return string.Empty;
        }

    public static string Stop(int ch) {
        adiStop(ch);
        return string.Empty;
    }

    public static int PauseOn(int ch) {
        adiPauseOn(ch);
        return 0;
        }

    public static int PauseOff(int ch) {
        adiPauseOff(ch);
        return 0;
        }

    public static int SetVolume(int ch, int vol) {
        adiSetVol(ch, vol);
        return 0;
        }

    public static int GetPlayStat(int ch) {
        int stat = adiGetStat(ch);
        switch (stat) {
            case libadi.STOPPED: return libadi.STOPPED;
            case libadi.STOPPING: return libadi.STOPPING;
            case libadi.ENTRY: return libadi.ENTRY;
            case libadi.PLAYING: return libadi.PLAYING;
            case libadi.PAUSE: return libadi.PAUSE;
            }
        // Any status value outside 0..4, such as 7, is reported as STOPPED.
        return libadi.STOPPED;
        }

    /// <summary>
    /// Every state except STOPPED counts as active.
    /// </summary>
    public static bool IsActive(int ch) {
        switch (GetPlayStat(ch)) {
            case libadi.STOPPED: return false;
            case libadi.STOPPING: return true;
            case libadi.ENTRY: return true;
            case libadi.PLAYING: return true;
            case libadi.PAUSE: return true;
            }
        return false;
        }

    /// <summary>
    /// ENTRY, PLAYING and PAUSE count as playing, while STOPPING and STOPPED do not.
    /// </summary>
    public static bool IsPlaying(int ch) {
        switch (GetPlayStat(ch)) {
            case libadi.STOPPED: return false;
            case libadi.STOPPING: return false;
            case libadi.ENTRY: return true;
            case libadi.PLAYING: return true;
            case libadi.PAUSE: return true;
            }
        return false;
        }

    public static bool IsPausing(int ch) {
        switch (GetPlayStat(ch)) {
            case libadi.STOPPED: return false;
            case libadi.STOPPING: return false;
            case libadi.ENTRY:   return false;
            case libadi.PLAYING: return false;
            case libadi.PAUSE: return true;
            }
        return false;
        }

    public static int GetVolume(int ch) {
        return adiGetVol(ch);
        }

    public static int SetLoop(int ch, int loopS, int loopE) {
        adiSetLoop(ch, loopS, loopE);
        return 0;
        }

    private struct ChParam {
        public int vol;

        public void reset() {
        vol = -1;
        }
    }
    private static ChParam[] m_chParam;
}
