/*
 * A number display with up and down buttons. The buttons only report TAP_UP and TAP_DOWN; the
 * receiver decides the new count and writes it back through Num. Num stores the value and updates
 * the display once Init has found the number component.
 */
using UnityEngine;

/// <summary>
/// モウロク装飾物：個数カウンター（数字と増減ボタン）。
/// ボタンはTAP_UP/TAP_DOWNを通知するだけで、数は受け取った側がNumに設定する。
/// </summary>
public class ModCounterSet : ModuleBase {
	public class Param
	{
	}

	private UINumber m_num;
	private int m_value;

	/// <summary>
	/// 表示している数
	/// </summary>
	public int Num
	{
		get { return m_value; }
		set
		{
			// Setting Num before Init only stores the value, and Init displays it.
			m_value = value;
			if (m_num != null) {
				m_num.SetValue(value);
			}
		}
	}

	public override void Init(object param)
	{
		m_num = transform.FindChild("Num").GetComponent<UINumber>();
		m_num.SetValue(m_value);

		UIButton up = transform.FindChild("BtnUp").GetComponent<UIButton>();
		up.SetInputDelegate((ref POINTER_INFO ptr) => {
			// Only the pointer event the button is set to act on triggers the handler, so one tap
			// sends one notification.
			if (ptr.evt == up.whenToInvoke) {
				Sound.PlaySe("SE_SYS_TOUCH", 0f);
				NotifyUIEvent(UI_EVENT.TAP_UP);
			}
		});
		UIButton down = transform.FindChild("BtnDown").GetComponent<UIButton>();
		down.SetInputDelegate((ref POINTER_INFO ptr) => {
			if (ptr.evt == down.whenToInvoke) {
				Sound.PlaySe("SE_SYS_TOUCH", 0f);
				NotifyUIEvent(UI_EVENT.TAP_DOWN);
			}
		});

		// The width is the two buttons plus the number with no spacing; the height compares only
		// the up button and the number.
		Width = up.width + down.width + m_num.Width;
		Height = Mathf.Max(up.height, m_num.Height);
	}
}
