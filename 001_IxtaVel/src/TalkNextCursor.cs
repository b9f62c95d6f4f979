/*
 * Blinking cursor: Show restarts a timer, and each Update sets the PackedSprite alpha from a sine
 * wave; Hide stops it at alpha 0.
 */
using UnityEngine;

public class TalkNextCursor : MonoBehaviour
{
	private const float BLINK_CYCLE_SCALER = 2.0f;

	private bool m_visible;
	private float m_startSec;

	public void Start()
	{
		m_visible = false;
	}

	public void Update()
	{
		if (!m_visible) {
			return;
		}

		float elapsedSec = Time.time - m_startSec;

		// A scaler of 2 gives a one-second period: alpha is 0.5 on the first frame after Show, 1
		// at 0.25 s and 0 at 0.75 s.
		float rate = Mathf.Sin(elapsedSec * Mathf.PI * BLINK_CYCLE_SCALER);
		rate = (rate + 1.0f) * 0.5f;

		this.SetAlpha(rate);
	}

	public void Show()
	{
		m_visible = true;
		m_startSec = Time.time;
		SetAlpha(0.0f);
	}

	public void Hide()
	{
		m_visible = false;
		SetAlpha(0.0f);
	}

	private void SetAlpha(float alpha)
	{
		PackedSprite spr = this.GetComponent<PackedSprite>();
		Color col = spr.color;
		col.a = alpha;
		spr.SetColor(col);
	}
}
