/*
 * Animates the local scale over m_scaleTime seconds, forward or reversed, using a lerp between the
 * serialized scales or a curve supplied by the caller. Each Play variant resets the state and
 * installs UpdateAnim, which Update runs on every unpaused frame until the time is used up and the
 * end callback fires.
 */
using System;

using UnityEngine;

/// <summary>
/// オブジェクトをスケールのアニメーションで拡大縮小するエフェクト
/// </summary>
public class EffectScale : MonoBehaviour
{
	// 現在タイマー
	private float m_timer;

	// 各ステート
	private Action m_stateHandler;

	// アニメーション中断フラグ
	private bool m_isPause;
	
	// アニメーション戻りフラグ
	private bool m_isBack;
	
	// アニメーション終了時に呼ばれるコールバック
	private Action m_endCallback;
	
	// スケール算出コールバック
	private Func<float, Vector3> m_calcScale;
	
	// スケールが変化する時間
	[SerializeField]
	private float m_scaleTime = 1.0f;
	
	// モジュールの開始Unityスケール
	[SerializeField]
	private Vector3 m_scaleFrom = new Vector3(0f, 0f, 0f);

	// モジュールの目標Unityスケール
	[SerializeField]
	private Vector3 m_scaleTo = new Vector3(1f, 1f, 1f);


	public bool IsPlaying {
		get {
			return m_stateHandler != null;
		}
	}
	
	public void Play(Action callback = null) {
		PlayFunc(false, DefaultCalcScale, callback);
	}
		
	public void PlayBack(Action callback = null) {
		PlayFunc(true, DefaultCalcScale, callback);
	}

	public void PlayBy(Func<float, Vector3> calc_scale, Action callback = null) {
		PlayFunc(false, calc_scale, callback);
	}

	public void PlayBackBy(Func<float, Vector3> calc_scale, Action callback = null) {
		PlayFunc(true, calc_scale, callback);
	}
	
	/// <summary>
	/// Reset clears m_isBack, so the direction has to be set after it.
	/// </summary>
	private void PlayFunc(bool back, Func<float, Vector3> calc_scale, Action callback) {
		Reset();
		
		m_isBack = back;
		Resume();	// アニメーション再生再開
		m_endCallback = callback;
		
m_stateHandler = UpdateAnim;
		
		if(calc_scale != null) {
			m_calcScale = calc_scale;
		}
		else {
			m_calcScale = DefaultCalcScale;
		}
	}

	/// <summary>
	/// アニメーションを中断する
	/// </summary>	
	public void Pause() {
		m_isPause = true;
	}
	
	/// <summary>
	/// アニメーションを再開する
	/// </summary>		
	public void Resume() {
		m_isPause = false;
	}
	
	/// <summary>
	/// すべての値をリセットする
	/// </summary>	
	public void Reset() {
		// アニメーションのタイマーを初期化
		m_timer = 0.0f;
		
		// アニメーション戻りフラグを初期化
		m_isBack = false;
		
		// 各ステートを初期化
		m_stateHandler = null;
		
		// スケールを初期化
		if(m_calcScale != null) {
			// Uses the calculator left from the previous play; before any play, the scale is left
			// alone.
			transform.localScale = m_calcScale(0.0f);
		}
	}
	
	private void Update() {
		if(!m_isPause && m_stateHandler != null) {
			// スケール変更のアニメーション再生
			m_stateHandler();
		}
	}
	
	/// <summary>
	/// スケール変更のアニメーション
	/// </summary>
	private void UpdateAnim() {
		m_timer += Time.deltaTime;
		// The callback fires before this frame's scale is written, and unless it started a new
		// play, the final rate of 1 (or 0 when reversed) is applied after it.
		if(m_timer > m_scaleTime) {
			
			m_timer = m_scaleTime;
			
			// アニメーション終了
			m_stateHandler = null;
			
			// アニメーション終了時コールバック
			if(m_endCallback != null) {
				
				// Copied and cleared first, so a callback that starts another play keeps its new
				// callback.
				Action callback = m_endCallback;
				m_endCallback = null;
				callback();
			}
		}
		
		
		// With m_scaleTime 1 and 0.25 s elapsed, rate is 0.25; reversed it becomes 0.75, and the
		// default lerp from 0 to 1 gives a scale of 0.75.
		float rate = m_timer / m_scaleTime;
		if(m_isBack) {
			rate = 1f - rate;
		}
		
		// スケールの値を計算
		Vector3 nowScale = m_calcScale(rate);

		// 拡大縮小をセット
		transform.localScale = nowScale;
	}
	
	/// <summary>
	/// スケールの値を計算
	/// </summary>	
	private Vector3 DefaultCalcScale(float rate) {
		return ((1 - rate) * m_scaleFrom) + (rate * m_scaleTo);
	}
}
