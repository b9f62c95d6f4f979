/*
 * Fades a full-screen tint on one of three UI layers between transparent and solid, moving alpha
 * in Update over a given number of seconds. FadeOut and FadeIn both go through StartFade, which
 * begins at the current alpha, so a fade started midway continues from where the last one stopped.
 * The object is active only while something may be drawn.
 */
using UnityEngine;

/// <summary>
/// UIのフェード。指定のレイヤーで、黒（または白）を指定秒数かけて濃く（FadeOut）／薄く（FadeIn）する。
/// フェード中はレイヤーを切り替えられない。
/// </summary>
public class UIFade : MonoBehaviour
{
	public enum LAYER
	{
		MENU,
		MENU_SCREEN,
		LAYOUT,
	}

	private LAYER m_layer = LAYER.MENU;
	private FadeObject.Type m_type = FadeObject.Type.Black;
	private float m_alpha;		// 0:透明 1:塗りつぶし
	/// <summary>
	/// Alpha at the start and end of the running fade; Update interpolates between the two.
	/// </summary>
	private float m_from;
	private float m_to;
	private float m_time;
	private float m_duration;
	private bool m_fading;

	/// <summary>
	/// フェード中か
	/// </summary>
	public bool IsFading
	{
		get { return m_fading; }
	}

	/// <summary>
	/// フェードが見えているか（少しでも塗られている）
	/// </summary>
	public bool IsVisible
	{
		get { return m_alpha > 0f; }
	}

	public LAYER Layer
	{
		get { return m_layer; }
	}

	public void SetLayer(LAYER layer)
	{
		// Layer changes are refused while a fade runs, whoever asks for them.
		if (m_fading) {
			return;
		}
		m_layer = layer;
	}

	public void FadeOut(float sec, LAYER layer)
	{
		FadeOut(sec, layer, FadeObject.Type.Black);
	}

	public void FadeOut(float sec, LAYER layer, FadeObject.Type type)
	{
		StartFade(sec, layer, type, 1f);
	}

	public void FadeIn(float sec, LAYER layer)
	{
		// Reuses the last fade's type, so fading in after a white FadeOut stays white.
		FadeIn(sec, layer, m_type);
	}

	public void FadeIn(float sec, LAYER layer, FadeObject.Type type)
	{
		StartFade(sec, layer, type, 0f);
	}

	private void StartFade(float sec, LAYER layer, FadeObject.Type type, float to)
	{
		// Cleared first so the SetLayer call below is not refused when a new fade interrupts a
		// running one.
		m_fading = false;
		SetLayer(layer);
		m_type = type;
		m_from = m_alpha;
		m_to = to;
		m_time = 0f;
		m_duration = sec;
		// An instant fade to 0 deactivates the object at once. A timed fade, or any fade toward
		// solid, keeps the object active so that Update runs.
		gameObject.SetActive(sec > 0f || to > 0f);	// 塗っている間だけ出す
		// A zero or negative duration jumps straight to the target and starts no fade, so Update
		// never divides by a zero duration.
		if (sec <= 0f) {
			m_alpha = to;
			return;
		}
		m_fading = true;
	}

	void Update()
	{
		if (!m_fading) {
			return;
		}
		m_time += Time.deltaTime;
		// At the end the object stays active only while alpha is above 0. Example: fading from 0
		// to 1 over 0.5 s gives an alpha of 0.5 at 0.25 s.
		if (m_time >= m_duration) {
			m_alpha = m_to;
			m_fading = false;
			gameObject.SetActive(IsVisible);
		} else {
			m_alpha = Mathf.Lerp(m_from, m_to, m_time / m_duration);
		}
	}
}
