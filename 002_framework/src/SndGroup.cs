/*
 * Holds a sound group's polyphony (clamped 0..4), ducking priority and ratio (0..127), and a
 * ducking volume that ramps from its current value to a target on a 16-bit millisecond clock.
 * setDuckVol starts a ramp. getDuckVol advances the ramp and caches the result in m_duckVolCur.
 */
using UnityEngine;


public struct SndGroup {
  int m_grp;
  int m_poly;
  int m_duckPrio;
  int m_duckRatio;
  int m_duckVolCur;
  int m_duckVol;
  int m_duckDiff;
  int m_duckTime;
  int m_duckTimeS;
  bool m_duckExec;

  public void setPoly(int val) {
    m_poly = SdUtil.range(val, 0, 4);
  }

  public void setDuckPrio(int val) {//うんたらスレッショルド
    m_duckPrio = SdUtil.range(val, 0, 127);
  }

  public void setDuckRatio(int val) {
    m_duckRatio = SdUtil.range(val, 0, 127);
  }

  public int getPoly() {
    return m_poly;
  }

  public int getDuckPrio() {
    return m_duckPrio;
  }

  public int getDuckRatio() {
    return m_duckRatio;
  }

  public bool isDuckExec() {
    return m_duckExec;
  }

  public int getDuckVol() {
    if (!m_duckExec) {
      return m_duckVolCur;
    }
    int ms = (int)(Time.realtimeSinceStartup * 1000.0f) & 0xFFFF;
    int d = ms - m_duckTimeS;
    if (d < 0) {
      d += 0x10000;
    }
    // Only setDuckVol sets m_duckExec, and it clamps m_duckTime to at least 1, so this division
    // never divides by zero.
    float rate = 1.0f - ((float)d / (float)m_duckTime);
    m_duckVolCur = m_duckVol;
    if (rate > 0.0f) {
      m_duckVolCur += (int)((float)m_duckDiff * rate);
    }
    else {
      m_duckExec = false;
    }
    m_duckVolCur = SdUtil.range(m_duckVolCur, 0, 127);
    return m_duckVolCur;
  }

  public void setDuckVol(int vol, int ducktime) {
    if (m_duckVol == vol) {
      return;
    }
    m_duckVol = vol;
    // The ramp starts from the current value, so a new duck begun mid-ramp continues from where
    // the previous one had reached.
    m_duckDiff = m_duckVolCur - m_duckVol;
    m_duckTime = SdUtil.range(ducktime, 1, 32767);
    m_duckTimeS = (int)(Time.realtimeSinceStartup * 1000.0f) & 0xFFFF;
    m_duckExec = true;
    getDuckVol();
  }

  public void reset(int grp) {
    m_grp = grp;
    m_poly = 0;
    m_duckPrio = 64;
    m_duckRatio = 127;
    // Setting -1 makes the equality check in setDuckVol pass. With the current value at 127 the
    // difference is 0, and the 0 ms time is clamped to 1 ms.
    m_duckVol = -1;
    m_duckVolCur = 127;
    this.setDuckVol(127, 0);
  }
}
