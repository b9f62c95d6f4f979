/*
 * Scrolls one line of SpriteText leftward across a view m_viewWidth wide at m_speed per second,
 * moving the child in Update. The distance travelled grows until it covers the view plus the
 * text's width. Setting Text starts over, and pausing or hiding stops the motion.
 */
using UnityEngine;

/// <summary>
/// 横に流れる文字（テロップ）。表示枠の右端から左へ一定の速さで流れ、全部が左へ抜けると終わる。
/// </summary>
public class UIScrollText : MonoBehaviour
{
	[SerializeField] private float m_viewWidth = 480f;	// 表示枠の幅
	[SerializeField] private float m_speed = 120f;		// 流れる速さ（1秒あたり）

	private SpriteText m_spText;
	private string m_text = string.Empty;
	private Color m_color = Color.white;
	private float m_offset;		// 流れた距離
	private bool m_paused;
	private bool m_visible = true;

	private SpriteText SpText
	{
		get
		{
			if (m_spText == null) {
				m_spText = GetComponentInChildren<SpriteText>();
			}
			return m_spText;
		}
	}

	/// <summary>
	/// 流す文字。設定すると最初から流し直す
	/// </summary>
	public string Text
	{
		get { return m_text; }
		set
		{
			m_text = value ?? string.Empty;
			// Resets the distance, so the new text starts again from the right on the next Update.
			m_offset = 0f;
			if (SpText != null) {
				SpText.Text = m_text;
			}
		}
	}

	public Color Color
	{
		get { return m_color; }
		set
		{
			m_color = value;
			if (SpText != null) {
				SpText.SetColor(value);
			}
		}
	}

	public void SetVisible(bool visible)
	{
		m_visible = visible;
		if (SpText != null) {
			SpText.Hide(!visible);
		}
	}

	public void Pause()
	{
		m_paused = true;
	}

	public void Resume()
	{
		m_paused = false;
	}

	/// <summary>
	/// 文字が全部左へ抜けたか
	/// </summary>
	public bool IsEndScroll()
	{
		float text_width = (SpText != null) ? SpText.TotalWidth : 0f;
		// Example: with a view of 480 and text 200 wide, scrolling ends when the distance reaches
		// 680, about 5.7 s at speed 120.
		return m_offset >= m_viewWidth + text_width;
	}

	void Update()
	{
		// Stops while paused, hidden or finished; the text stays where it was.
		if (m_paused || !m_visible || IsEndScroll()) {
			return;
		}
		m_offset += m_speed * Time.deltaTime;
		if (SpText != null) {
			Vector3 pos = SpText.transform.localPosition;
			// The text's x is half the view width minus the distance: 240 at the start with the
			// default width, and 120 after one second at speed 120. Only x changes; y and z are
			// kept.
			SpText.transform.localPosition = new Vector3(m_viewWidth * 0.5f - m_offset, pos.y, pos.z);
		}
	}
}
