using System;

using UnityEngine;

/// <summary>
/// オブジェクトを回転(シェイク)させるエフェクト
/// </summary>
public class EffectShake : MonoBehaviour
{
	// タイマー
	private float m_timer;
	
	// 回転した回数
	private int m_swingCounter;

	// 回転時間
	private float m_swingTime;

	// 各ステート
	private Action m_stateHandler;	

	// アニメーション中断フラグ
	private bool m_isPause;
	
	// アニメーション停止フラグ
	private bool m_toStop;
	
	// アニメーション終了時に呼ばれるコールバック
	private Action m_stopCallback;
	
	
	// 回転する間隔
	[SerializeField]
	private float m_interval = 1.0f;
	
	// 回転アニメーションの時間(往復)
	[SerializeField]
	private float m_shakeTime = 0.5f;

	// 最大回転幅
	[SerializeField]
	private float m_maxSwing = 8f;
	
	// 往復した回数
	[SerializeField]
	private int m_swingTimes = 8;
	

	/// <summary>
	/// Still true while paused.
	/// </summary>
	public bool IsPlaying {
		get {
			return m_stateHandler != null;
		}
	}
	
	public void Play() {
		Reset();
		Resume();	// アニメーション再生再開
m_stateHandler = UpdateAnim;
	}

	/// <summary>
	/// Stop waits for the current swing cycle to end before halting and running the callback.
	/// </summary>
	public void Stop(Action callback = null) {
		m_toStop = true;
		m_stopCallback = callback;
	}


	/// <summary>
	/// 回転アニメーションを中断する
	/// </summary>	
	public void Pause() {
		m_isPause = true;
	}
	
	/// <summary>
	/// 回転アニメーションを再開する
	/// </summary>		
	public void Resume() {
		m_isPause = false;
	}
	/// <summary>
	/// すべての値をリセットする
	/// </summary>	
	private void Reset() {
		// タイマーを初期化
		m_timer = 0f;
		
		// 回転カウンタを初期化
		m_swingCounter = 0;
		
		// アニメーション停止フラグを初期化
		m_toStop = false;
	}
	
	/// <summary>
	/// Time per swing: 0.5 / 8 = 0.0625 seconds with the default values.
	/// </summary>
	void Start() {
		// 回転時間計算
		m_swingTime = m_shakeTime / m_swingTimes;
	}
	
	void Update() {
		if(!m_isPause && m_stateHandler != null) {
			// 回転アニメーション開始
			m_stateHandler();
		}
	}
	
	/// <summary>
	/// 回転アニメーションのアルゴリズム
	/// </summary>	
	private void UpdateAnim() {
		
		// アニメーションが終了したら処理
		m_timer += Time.deltaTime;
		if(m_timer > m_swingTime) {
			m_timer = 0f;
			// Each swing flips direction, so rotation goes back and forth between the two signs.
			m_maxSwing = -m_maxSwing;	// 次の方向にのマックスの回転値に
			++m_swingCounter;
			// A cycle ends after m_swingTimes + 1 swings, because the check is greater-than.
			if(m_swingCounter > m_swingTimes) {
				// 回転回数
				m_swingCounter = 0;
				
				// 回転停止リクエスト
				if (m_toStop) {
					m_toStop = false;
					m_stateHandler = null;
					if (m_stopCallback != null) {
						m_stopCallback();
						m_stopCallback = null;
					}
				}
				else {
					// 次の回転開始まで待機に
					m_stateHandler = Interval;
				}
			}
		}
		
		// アニメーション曲線の計算
		// ※補足 partSwingTime / swingTime = 0～1
		//        0～1の値を relativeTimer に代入
		//        relativeTimer = 0～1 の値とならない場合正規化
		float relativeTimer = 2f * m_timer / m_swingTime;
		// Triangle curve: 0 to 1 over the first half of a swing and back to 0, so each swing
		// starts and ends at zero rotation.
		if(relativeTimer > 1.0f) {
			relativeTimer = 2f - relativeTimer;
		}
		
		float curMaxSwing = relativeTimer * m_maxSwing;
		transform.localRotation = Quaternion.Euler(0, 0, curMaxSwing);
	}
	
	
	/// <summary>
	/// 回転アニメーションのインターバルを計算
	/// </summary>	
	private void Interval() {
		m_timer += Time.deltaTime;
		
		// 待機中に回転アニメーションに切り替え
		if(m_timer > m_interval) {
			m_timer = 0f;
			m_stateHandler = UpdateAnim;
		}
	}
}
