/*
 * Holds one registered sound's metadata through plain setters and getters, none of which check or
 * clamp their values. CompareTo orders items by their sound-name hash read as unsigned, so sorting
 * a collection of items puts them in ascending unsigned hash order.
 */
using System;

public class SndItem : IComparable {
  int m_idxRegist;
  string m_sndPath;
  string m_sndExt;
  string m_sndName;
  int m_volume;
  int m_group;
  int m_kind;
  int m_priority;
  int m_loopPos;
  int m_loopEnd;
  int m_poly;
  int m_firstPrio;
  string m_title;
  int m_user;
  int m_sndNameHash;
  int m_sndFileHash;


  public SndItem() {
  }

  public void setIdxRegist(int val) {
    m_idxRegist = val;
  }

  public void setSndPath(string sndPath) {
    m_sndPath = sndPath;
  }

  public void setSndExt(string sndExt) {
    m_sndExt = sndExt;
  }

  public void setSndName(string sndName) {
    m_sndName = sndName;
  }

  public void setVolume(int volume) {
    m_volume = volume;
  }

  public void setGroup(int grp) {
    m_group = grp;
  }

  public void setKind(int kind) {
    m_kind = kind;
  }

  public void setPriority(int priority) {
    m_priority = priority;
  }

  public void setLoopPos(int loopPos) {
    m_loopPos = loopPos;
  }

  public void setLoopEnd(int loopEnd) {
    m_loopEnd = loopEnd;
  }

  public void setPoly(int poly) {
    m_poly = poly;
  }

  public void setFirstPrio(int fnp) {
    m_firstPrio = fnp;
  }

  public void setTitle(string str) {
    m_title = str;
  }

  public void setUser(int user) {
    m_user = user;
  }

  public int getIdxRegist() {
    return m_idxRegist;
  }

  public string getSndPath() {
    return m_sndPath;
  }

  public string getSndExt() {
    return m_sndExt;
  }

  public string getSndName() {
    return m_sndName;
  }

  public int getVolume() {
    return m_volume;
  }

  public int getGroup() {
    return m_group;
  }

  public int getKind() {
    return m_kind;
  }

  public int getPriority() {
    return m_priority;
  }

  public int getLoopPos() {
    return m_loopPos;
  }

  public int getLoopEnd() {
    return m_loopEnd;
  }

  public int getPoly() {
    return m_poly;
  }

  public int getFirstPrio() {
    return m_firstPrio;
  }

  public string getTitle() {
    return m_title;
  }

  public int getUser() {
    return m_user;
  }

  /// <summary>
  /// Stores into m_sndNameHash, the only field CompareTo reads; the file hash plays no part in the
  /// ordering.
  /// </summary>
  public void setSndHash(int hash) {
    m_sndNameHash = hash;
  }
  public int getSndHash() {
    return m_sndNameHash;
  }
  public void setSndFileHash(int hash) {
    m_sndFileHash = hash;
  }
  public int getSndFileHash() {
    return m_sndFileHash;
  }


  public int CompareTo(object obj) {// IComparable インターフェース用
    // Comparing as uint puts a hash of -1 (4294967295) after a hash of 1, which is the reverse of
    // signed order.
    uint lid = (uint)this.m_sndNameHash;
    // obj must be a SndItem. Another type throws on the cast, and null throws when getSndHash is
    // called.
    uint rid = (uint)((SndItem)obj).getSndHash();

    if (lid < rid) return -1;
    if (lid > rid) return 1;
    // Items with equal name hashes compare as equal, so sorting gives them no fixed order relative
    // to each other.
    return 0;
  }

}
