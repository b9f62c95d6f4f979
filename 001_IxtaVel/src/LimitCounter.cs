/*
 * Shows a remaining time as a single number with a day, hour or minute unit. It centres the label,
 * number and unit in a row and records the row's total width.
 */
using UnityEngine;

public class LimitCounter : MonoBehaviour {

	/// <summary>
	/// Width.
	/// </summary>
	public float Width {
		get;
		private set;
	}

	[SerializeField]
	PackedSprite m_remaining;

	[SerializeField]
	PackedSprite m_unit;
	[SerializeField]
	UINumber m_number;

	public void SetCount(uint time_sec) {
		if (m_unit == null || m_number == null) {
			return;
		}

		setCount(time_sec);
		updatePos();
	}

	void setCount(uint time_sec) {
		if (time_sec > 0) {
			// Adding 59 makes partial minutes round up: 61 s becomes 120 s, which shows 2 minutes.
			// Zero stays zero and shows 0 minutes.
			time_sec += 59;
		}

		// The largest unit that reaches at least 1 is used. For example, 90000 s plus 59 divided
		// by 86400 gives 1 day.
		uint day = (time_sec / 60 / 60 / 24);
		if (day > 0) {
			m_unit.PlayAnim("Day");
			m_number.SetUnsignedValue(day);
		}else {

			uint hour = (time_sec / 60 / 60);
			if (hour > 0) {
				m_unit.PlayAnim("Hour");
				m_number.SetUnsignedValue(hour);
			}else {

				uint minute = (time_sec / 60);
				m_unit.PlayAnim("Minute");
				m_number.SetUnsignedValue(minute);
			}
		}
	}

	void updatePos() {
		float width = m_remaining.width * m_remaining.transform.localScale.x
			+ m_number.Width * m_number.transform.localScale.x
			+ m_unit.width * m_unit.transform.localScale.x;

		// Scaled widths are laid end to end, starting at minus half the total, so the row is
		// centred on x 0.
		float x = -width * 0.5f;

		m_remaining.transform.localPosition = new Vector3(x, m_remaining.transform.localPosition.y, m_remaining.transform.localPosition.z);
		x += m_remaining.width * m_remaining.transform.localScale.x;

		m_number.transform.localPosition = new Vector3(x, m_number.transform.localPosition.y, m_number.transform.localPosition.z);
		x += m_number.Width * m_number.transform.localScale.x;

		m_unit.transform.localPosition = new Vector3(x, m_unit.transform.localPosition.y, m_unit.transform.localPosition.z);

		Width = width;
	}
}
