/*
 * Fades an opening info window and its child sprites in and out over a fixed time. Init looks up
 * the children by name under the given root and hides them. Appear enables them at alpha 0 and
 * starts a fade-in, and Disappear starts a fade-out. Update must run every frame to advance the
 * fade from Time.time and m_startTime, and IsFinish turns true once the fade returns to Idle.
 */
using UnityEngine;

public class SkinshipOpeningInfoUIs
{
	private enum State
	{
		Idle,
		Appear,
		Disappear,
	}

	private State m_state;
	private float m_startTime;

	/// <summary>
	/// Fade length in seconds; with 0.5, a moment 0.25 s after the start gives t = 0.5.
	/// </summary>
	private float FADE_TIME = 0.5f;

	private GameObject m_window;
	private GameObject m_infoImg;
	/// <summary>
	/// The sizes 3 and 2 here must match the loop bounds in SetVisible, SetAlpha and Term.
	/// </summary>
	private GameObject[] m_infoTxt = new GameObject[3];
	private GameObject m_title;
	private GameObject[] m_cursor = new GameObject[2];

	public void Init(SkinshipCore core, GameObject windowRoot)
	{
		m_startTime = 0.0f;
		m_window = windowRoot.transform.FindChild("OpeningInfoWindow").gameObject;
		m_infoImg = m_window.transform.FindChild("Info_img").gameObject;
		m_infoTxt[0] = m_window.transform.FindChild("Info_txt_00").gameObject;
		m_infoTxt[1] = m_window.transform.FindChild("Info_txt_01").gameObject;
		m_infoTxt[2] = m_window.transform.FindChild("Info_txt_02").gameObject;
		m_title = m_window.transform.FindChild("Title").gameObject;
		m_cursor[0] = m_window.transform.FindChild("Cursors/Cursor00").gameObject;
		m_cursor[1] = m_window.transform.FindChild("Cursors/Cursor01").gameObject;
		// The window starts hidden until Appear is called.
		SetVisible(false);
	}

	public void Term()
	{
		m_startTime = 0.0f;
		m_window = null;
		m_infoImg = null;
		for (int i = 0; i < 3; ++i)
		{
			m_infoTxt[i] = null;
		}
		// After Term the arrays are null, so SetVisible and SetAlpha must not be called again.
		m_infoTxt = null;
		m_title = null;
		for (int i = 0; i < 2; ++i)
		{
			m_cursor[i] = null;
		}
		m_cursor = null;
	}

	public void Update()
	{
		switch (m_state)
		{
		case State.Idle: IdleStep(); break;
		case State.Appear: AppearStep(); break;
		case State.Disappear: DisappearStep(); break;
		default: DebugUtil.LogError("Invalid state: " + m_state); break;
		}
	}

	private void IdleStep()
	{
		/* NOP */
	}

	private void AppearStep()
	{
		// For example, 0.6 s elapsed gives t = 1.2, which is clamped to 1 and ends the fade at
		// full alpha.
		float t = (Time.time - m_startTime) / FADE_TIME;
		if (t >= 1.0f)
		{
			t = 1.0f;
			m_state = State.Idle;
		}
		SetAlpha(t);
	}

	private void DisappearStep()
	{
		float t = (Time.time - m_startTime) / FADE_TIME;
		if (t >= 1.0f)
		{
			t = 1.0f;
			// Renderers are disabled only at the end, so they stay visible while alpha falls to 0.
			SetVisible(false);
			m_state = State.Idle;
		}
		SetAlpha(1.0f - t);
	}

	public void SetVisible(bool visible)
	{
		var window = m_window.GetComponent<UIBaseWindow>();
		window.SetVisible(visible);
		m_infoImg.renderer.enabled = visible;
		for (int i = 0; i < 3; ++i)
		{
			m_infoTxt[i].renderer.enabled = visible;
		}
		m_title.renderer.enabled = visible;
		for (int i = 0; i < 2; ++i)
		{
			m_cursor[i].renderer.enabled = visible;
		}
	}

	public void Appear()
	{
		// A fade still running is only logged; the new fade restarts from now anyway.
		if (IsFinish() == false)
		{
			DebugUtil.LogError("Not finish");
		}
		m_startTime = Time.time;
		m_state = State.Appear;
		// Alpha is zeroed before the renderers are enabled, so the first visible frame is
		// transparent.
		SetAlpha(0.0f);
		SetVisible(true);
	}

	public void Disappear()
	{
		if (IsFinish() == false)
		{
			DebugUtil.LogError("Not finish");
		}
		m_startTime = Time.time;
		m_state = State.Disappear;
	}

	public bool IsFinish()
	{
		return m_state == State.Idle;
	}

	/// <summary>
	/// Only the alpha channel is changed; each component keeps its own RGB.
	/// </summary>
	public void SetAlpha(float alpha)
	{
		PackedSprite ps;
		Color c;
		UIBaseWindow window = m_window.GetComponent<UIBaseWindow>();
		c = window.color;
		c.a = alpha;
		window.SetColor(c);
		ps = m_infoImg.GetComponent<PackedSprite>();
		c = ps.color;
		c.a = alpha;
		ps.SetColor(c);
		for (int i = 0; i < 3; ++i)
		{
			ps = m_infoTxt[i].GetComponent<PackedSprite>();
			c = ps.color;
			c.a = alpha;
			ps.SetColor(c);
		}
		ps = m_title.GetComponent<PackedSprite>();
		c = ps.color;
		c.a = alpha;
		ps.SetColor(c);
		for (int i = 0; i < 2; ++i)
		{
			ps = m_cursor[i].GetComponent<PackedSprite>();
			c = ps.color;
			c.a = alpha;
			ps.SetColor(c);
		}
	}
}
