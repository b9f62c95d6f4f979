/// <summary>
/// Puts a status-code API over libsd. Init adds a trailing slash to the data path if it is missing,
/// starts libsd and sets the static active flag. Every other method except GetErrorString first
/// checks that flag; if it is unset, the method stores "not initialized" and returns -1, false or
/// 0. Otherwise the method clears the stored error and forwards to libsd. Volumes convert between a
/// 0..1 float and an integer by multiplying by 127 with truncation: 0.5 gives 63, which reads back
/// as 63/127 ≈ 0.496. Play and UpdateSoundList treat any non-empty string from libsd as failure,
/// keep it for GetErrorString, and return -1.
/// </summary>
public static class IAS {
    public const int UNKNOWN = -1;
    public const int STOPPED = 0;
    public const int STOPPING = 1;
    public const int ENTRY = 2;
    public const int PLAYING = 3;
    public const int PAUSE = 4;

    static bool bActive = false;

    static string m_errorString = string.Empty;

    public static int Init(string dataPath, byte[] SoundList) {
        m_errorString = string.Empty;
        if (!dataPath.EndsWith("/")) {
            dataPath += "/";
            }
        libsd.Init(dataPath, SoundList);
        bActive = true;
        return 0;
    }

    public static int UpdateSoundList(byte[] SoundList) {
        if (!bActive) {
            m_errorString = "not initialized";
            return -1;
            }
        m_errorString = string.Empty;
        string ret = libsd.UpdateSoundList(SoundList);
        if (ret.Length != 0) {
            m_errorString = ret;
            return -1;
        }
        return 0;
    }

    public static void ShutDown() {
        if (!bActive) {
            m_errorString = "not initialized";
            return;
            }
        m_errorString = string.Empty;
        libsd.ShutDown();
        }

    public static void Update() {
        if (!bActive) {
            m_errorString = "not initialized";
            return;
            }
        m_errorString = string.Empty;
        libsd.Update();
        }

    public static void Suspend() {
        if (!bActive) {
            m_errorString = "not initialized";
            return;
            }
        m_errorString = string.Empty;
        libsd.Suspend();
        }

    public static void Resume() {
        if (!bActive) {
            m_errorString = "not initialized";
            return;
            }
        m_errorString = string.Empty;
        libsd.Resume();
        }

    public static int StopAll(int fadetime) {
        if (!bActive) {
            m_errorString = "not initialized";
            return -1;
            }
        m_errorString = string.Empty;
        libsd.StopAll(fadetime);
        return 0;
        }

    public static int Stop(int ctlCh, int fadetime) {
        if (!bActive) {
            m_errorString = "not initialized";
            return -1;
            }
        m_errorString = string.Empty;
        libsd.Stop(ctlCh, fadetime);
        return 0;
        }

    public static int Play(int ctlCh, string sndName, float vol, int fadetime, bool disableLoop) {
        if (!bActive) {
            m_errorString = "not initialized";
            return -1;
            }
        m_errorString = string.Empty;
        string ret = libsd.Play(ctlCh, sndName, (int)(vol * 127), fadetime, disableLoop);
        if (ret.Length != 0) {
            m_errorString = ret;
            return -1;
        }
        return 0;
    }

    public static int PauseOn(int ctlCh) {
        if (!bActive) {
            m_errorString = "not initialized";
            return -1;
            }
        m_errorString = string.Empty;
        libsd.PauseOn(ctlCh);
        return 0;
        }

    public static int PauseOff(int ctlCh) {
        if (!bActive) {
            m_errorString = "not initialized";
            return -1;
            }
        m_errorString = string.Empty;
        libsd.PauseOff(ctlCh);
        return 0;
        }

    public static int SetVolume(int ctlCh, float vol, int fadeTime) {
        if (!bActive) {
            m_errorString = "not initialized";
            return -1;
            }
        m_errorString = string.Empty;
        libsd.SetVolume(ctlCh, (int)(vol * 127), fadeTime);
        return 0;
        }

    public static bool IsActive(int ctlCh) {
        if (!bActive) {
            m_errorString = "not initialized";
            return false;
            }
        m_errorString = string.Empty;
        return libsd.IsActive(ctlCh);
        }

    public static bool IsPlaying(int ctlCh) {
        if (!bActive) {
            m_errorString = "not initialized";
            return false;
        }
        m_errorString = string.Empty;
        return libsd.IsPlaying(ctlCh);
    }

    public static bool IsPausing(int ctlCh) {
        if (!bActive) {
            m_errorString = "not initialized";
            return false;
        }
        m_errorString = string.Empty;
        return libsd.IsPausing(ctlCh);
    }

    public static float GetVolume(int ctlCh) {
        if (!bActive) {
            m_errorString = "not initialized";
            return 0;
            }
        m_errorString = string.Empty;
        return (float)libsd.GetVolume(ctlCh) / 127;
        }

    public static int GetStatus(int ch) {
        if (!bActive) {
            m_errorString = "not initialized";
            return -1;
            }
        m_errorString = string.Empty;
        int state = libsd.GetStatus(ch);

        switch (state) {
            case IAS.STOPPED: state = IAS.STOPPED; break;
            case IAS.STOPPING: state = IAS.STOPPING; break;
            case IAS.ENTRY: state = IAS.ENTRY; break;
            case IAS.PLAYING: state = IAS.PLAYING; break;
            case IAS.PAUSE: state = IAS.PAUSE; break;
            }
        return state;
        }

    public static string GetErrorString(int ch) {
        return m_errorString;
    }
}
