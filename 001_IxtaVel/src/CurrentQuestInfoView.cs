/*
 * Shows the running quest's progress as a gauge whose X scale is the clamped rate, plays the child
 * animation one frame after a request, and on tap plays a sound and raises TAP_DETAIL to the
 * view's listeners.
 */
using UnityEngine;

/// <summary>
/// 進行中のクエストの表示（進み具合のゲージと「ゴールまであと◯歩」）。タップでTAP_DETAILを通知する。
/// </summary>
public class CurrentQuestInfoView : ViewBase
{
	private float m_progress;		// 進み具合（0～1）
	private bool m_reqClearStep;	// 残り歩数の演出待ち

	public float Progress
	{
		get { return m_progress; }
	}

	public void Show(float progress_rate)
	{
		gameObject.SetActive(true);
		SetProgress(progress_rate);
	}

	public void SetProgress(float progress_rate)
	{
		// Out-of-range input is clamped, so 1.4 stores and shows 1 and -0.2 shows 0.
		m_progress = Mathf.Clamp01(progress_rate);
		// Takes the first PackedSprite in the children as the gauge. Without one, only the stored
		// value changes.
		PackedSprite gauge = GetComponentInChildren<PackedSprite>();
		if (gauge != null) {
			gauge.transform.localScale = new Vector3(m_progress, 1f, 1f);
		}
	}

	/// <summary>
	/// 残り歩数の更新演出を頼む（次のフレームで行う）
	/// </summary>
	public void ReqClearStepEffect()
	{
		// Several requests made before the next Update collapse into one play.
		m_reqClearStep = true;
	}

	void Update()
	{
		if (m_reqClearStep) {
			m_reqClearStep = false;
			Animation anim = GetComponentInChildren<Animation>();
			if (anim != null) {
				anim.Play();
			}
		}
	}

	void OnTapped()
	{
		Sound.PlaySe("SE_SYS_TOUCH");
		NotifyUIEvent(UI_EVENT.TAP_DETAIL);
	}
}
