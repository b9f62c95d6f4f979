/*
 * Collects a player name and a month and day of birth; Show finds the three fields, applies the
 * caller's settings to the name field and one shared two-digit numeric setting to both date
 * fields, then shows the menu.
 */
using UnityEngine;

/// <summary>
/// ユーザーメニュー：プレイヤー名と誕生日（月・日）の入力。
/// </summary>
public class UsrMenuInputProfile : UsrMenuBase
{
	private UITextField m_name;
	private UITextField m_month;
	private UITextField m_day;

	public string PlayerName
	{
		get { return m_name != null ? m_name.Content : string.Empty; }
	}

	/// <summary>
	/// 入力された月（数字でなければ0）
	/// </summary>
	public int Month
	{
		get { return ParseNumber(m_month); }
	}

	public int Day
	{
		get { return ParseNumber(m_day); }
	}

	/// <summary>
	/// 表示する。名前の欄は設定に従い、月日の欄は2桁の数字
	/// </summary>
	public void Show(BUTTON_TYPE btn_type, EditorParam param)
	{
		m_name = transform.FindChild("TextFieldName").GetComponent<UITextField>();
		m_month = transform.FindChild("TextFieldMonth").GetComponent<UITextField>();
		m_day = transform.FindChild("TextFieldDay").GetComponent<UITextField>();

		param.SetTo(m_name);

		EditorParam date_param = new EditorParam();
		date_param.default_text = string.Empty;
		date_param.max_length = 2;
		date_param.keyboard_type = Dialog.KEYBOARD_TYPE.NUMBER;
		date_param.SetTo(m_month);
		date_param.SetTo(m_day);

		Show(btn_type);
	}

	private static int ParseNumber(UITextField field)
	{
		int n;
		// Empty or non-numeric text, or a field not yet found by Show, gives 0; for example "07"
		// gives 7.
		if (field != null && int.TryParse(field.Content, out n)) {
			return n;
		}
		return 0;
	}
}
