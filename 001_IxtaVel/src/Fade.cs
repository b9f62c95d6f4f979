/*
 * Keeps one shared Fade object that passes fade requests on to a FadeManager. Initialize must run
 * first: it creates the instance, which registers itself in s_Instance from its constructor, and
 * stores the manager. Until then, and after Terminate, the static calls do nothing and the checks
 * return false. Terminate clears the screen instantly before dropping the instance.
 */
using UnityEngine;

/**
 * フェードコントロールクラス
 */
class Fade {
  /*
   * Publicメソッド
   */
  /// 初期化
  static public void Initialize (FadeManager manager) {
    if (s_Instance == null) {
      // The constructor stores itself in s_Instance, so the discarded result of new is still
      // reachable and init on the next line does not see null.
      new Fade();
      s_Instance.init(manager);
    }
  }

  /// 終了化
  static public void Terminate () {
    if (s_Instance != null) {
      s_Instance.term();
      // Once this is null, later calls do nothing, and Initialize can create a fresh instance.
      s_Instance = null;
    }
  }

  /// フェードするかを判定
  static public bool IsFading () {
    return ((s_Instance != null) && (s_Instance.isFading()));
  }

  /// フェードアウトしているかを判定
  static public bool IsFadedOut () {
    return ((s_Instance != null) && (s_Instance.isFadedOut()));
  }

  /// フェードを初期化
  static public void Reset()
  {
      if (s_Instance != null)
      {
          Color fadeColour = Color.clear;

          // A zero duration with Color.clear removes any fade overlay at once, the same request
          // that term sends.
          s_Instance.start(fadeColour, 0.0f, false);
      }
  }

  /**
   * フェード開始
   *
   * @param fadeColor フェード色
   * @param fadeTime フェード完了にかける時間（秒）
   * @param realTime 実時間フラグ
   *                 true：実時間で計算（再生速度に影響されない）
   *                 false：デ&mdash;レーティングタイムで計算（再生速度に影響される）
   */
  static public void FadeOut () {
    // Uses the defaults of the overload below: black over 0.5 seconds in scaled time.
    FadeOut(Color.black);
  }

  static public void FadeOut (Color fadeColor, float fadeTime = 0.5f, bool realTime = false) {
    if (s_Instance != null) {
      s_Instance.start(fadeColor, fadeTime, realTime);
    }
  }

  /**
   * フェード開始
   *
   * @param fadeTime フェード完了にかける時間（秒）
   * @param realTime 実時間フラグ
   *                 true：実時間で計算（再生速度に影響されない）
   *                 false：デ&mdash;レーティングタイムで計算（再生速度に影響される）
   */
  static public void FadeIn (float fadeTime = 0.5f, bool realTime = false) {
    if (s_Instance != null) {
      s_Instance.start(Color.clear, fadeTime, realTime);
    }
  }

  /*
   * Privateな定義
   */
  private static Fade s_Instance;

  private FadeManager m_Manager;

  /*
   * Privateメソッド
   */
  public Fade() {
    // A second construction logs an error and is not registered, so only the first instance ever
    // gets a manager.
    if (s_Instance != null) {
      DebugUtil.LogError("Fade: Cannot have two instances.");
      return;
    }
    s_Instance = this;
  }

  private void init (FadeManager manager) {
    m_Manager = manager;
  }

  private void term () {
    start(Color.clear, 0.0f, false);
  }

  private bool isFading () {
    return m_Manager.IsFading();
  }

  private bool isFadedOut () {
    // Any screen colour other than Color.clear (all four channels zero) counts as faded out.
    return m_Manager.GetScreenColor() != Color.clear;
  }

  private void start (Color fadeColor, float fadeTime, bool realTime) {
    m_Manager.StartFade(fadeColor, fadeTime, realTime);
  }
}
