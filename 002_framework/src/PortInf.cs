/*
 * Holds one playback port's state: the port, sound item and control channel it uses, its ducking
 * priority, and two volumes clamped to 0..127 by their setters. It also holds a fade timed on a
 * 16-bit millisecond clock. setFade records the fade, and repeated getFade calls step toward the
 * target. Because this is a struct, changes made through a copy don't reach the stored instance.
 */
using UnityEngine;

public struct PortInf {
  int m_noPort;
  int m_idxSndItem;
  int m_ctlCh;
  int m_duckPrio;
  int m_volume;
  int m_adVol;
  int m_timing;
  int m_fadeVol;
  int m_fadeDiff;
  int m_fadeTime;
  int m_fadeTimeS;
  bool m_fade2stop;
  bool m_fadeExec;

  public void setNoPort(int val) {
    m_noPort = val;
  }

  public void setIdxSndItem(int val) {
    m_idxSndItem = val;
  }

  public void setCtlCh(int val) {
    m_ctlCh = val;
  }

  public void setDuckPrio(int val) {
    m_duckPrio = val;
  }

  public void setVolume(int val) {
    m_volume = SdUtil.range(val, 0, 127);
  }

  public void setAdVol(int val) {
    m_adVol = SdUtil.range(val, 0, 127);
  }

  public void setTiming(int val) {
    m_timing = val;
  }

  public int getNoPort() {
    return m_noPort;
  }

  public int getIdxSndItem() {
    return m_idxSndItem;
  }

  public int getCtlCh() {
    return m_ctlCh;
  }

  public int getDuckPrio() {
    return m_duckPrio;
  }

  public int getVolume() {
    return m_volume;
  }

  public int getAdVol() {
    return m_adVol;
  }

  public int getTiming() {
    return m_timing;
  }

  public bool isFadeExec() {
    return m_fadeExec;
  }

  public bool isFade2Stop() {
    return m_fade2stop;
  }

  public void setFade(int vol, int fadetime, bool stop) {
    m_fadeVol = vol;
    // The fade starts from the current adjusted volume, so set AdVol before calling this.
    m_fadeDiff = this.getAdVol() - m_fadeVol;
    m_fadeTime = SdUtil.range(fadetime, 0, 32767);
    m_fade2stop = stop;
    m_fadeTimeS = (int)(Time.realtimeSinceStartup * 1000.0f) & 0xFFFF;
    m_fadeExec = true;
  }

  public int getFade() {
    int ms = (int)(Time.realtimeSinceStartup * 1000.0f) & 0xFFFF;
    int d = ms - m_fadeTimeS;
    // Undoes the 16-bit wrap: start 65500 and now 100 give 100 − 65500 + 65536 = 136 ms elapsed.
    if (d < 0) d += 0x10000;
    float rate;
    if (m_fadeTime > 0) {
      rate = 1.0f - ((float)d / (float)m_fadeTime);
    } else {
      rate = 0.0f;
    }
    int vol;
    // With adVol 100, target 20, fadeTime 1000 and 250 ms elapsed, rate is 0.75 and vol is 20 +
    // (int)(80 × 0.75) = 80. A zero fadeTime or elapsed time ends the fade at 0 or at the target.
    if ((m_fadeTime > 0) && (rate > 0.0f)) {
      vol = m_fadeVol + (int)((float)m_fadeDiff * rate);
    } else {
      if (m_fade2stop) {
        vol = 0;
        m_fadeExec = false;
      } else {
        vol = m_fadeVol;
        m_fadeExec = false;
      }
    }
    vol = SdUtil.range(vol, 0, 127);
    return vol;
  }

  public void reset(int noPort) {
    // A negative noPort keeps the current port number.
    if (noPort >= 0) {
      this.setNoPort(noPort);
    }
    this.setIdxSndItem(-1);
    this.setCtlCh(-1);
    this.setDuckPrio(127);
    this.setVolume(0);
    this.setAdVol(0);
    this.setFade(0, 0, false);
    m_fadeExec = false;
  }
}
