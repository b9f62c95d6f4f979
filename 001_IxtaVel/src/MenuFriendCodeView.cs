/*
 * Drives a friend screen made of three child panels. The invite window shows the player's own
 * code, the input takes a four-field code, and the confirmation shows another user's name and
 * level. Awake finds each panel once and fills its fixed texts. Init hides all panels without
 * notifying, while Hide also sends CLOSE. The tap handlers only play the touch sound and raise a
 * UI event, so the caller handling those events decides which panel appears next.
 */
using UnityEngine;

/**
 * フレンド登録画面.
 */
public class MenuFriendCodeView : ViewBase
{
	/// <summary>
	/// Found under "InviteWindow" in SetupWindow; the Show and Hide methods assume Awake has
	/// already set these three fields.
	/// </summary>
	private MonoBehaviour m_window = null;
	private MonoBehaviour m_input = null;
	private MonoBehaviour m_confirm = null;

	/// <summary>
	/// Each code property reads one input field, and together the four hold the code the user
	/// typed; each returns null rather than throwing when the panel, field or component is missing.
	/// </summary>
	public string FriendCode0 { get { return TextFieldContent("TextField0"); } }
	public string FriendCode1 { get { return TextFieldContent("TextField1"); } }
	public string FriendCode2 { get { return TextFieldContent("TextField2"); } }
	public string FriendCode3 { get { return TextFieldContent("TextField3"); } }

	// ****************************************
	// private methods

	private string TextFieldContent(string field_name)
	{
		// テキスト取得
		if (m_input == null) {
			return null;	// error: no setup
		}

		Transform field = m_input.transform.FindChild(field_name);
		if (field == null) {
			return null;	// error: no object
		}
		UITextField utf = field.GetComponent<UITextField>();
		if (utf == null) {
			return null;	// error: no component
		}
		return utf.Content;
	}

	// ****************************************
	// life-cycle event

	/**
	 * 起動.
	 */
	private void Awake()
	{
		// Runs Setup when the object wakes, so the panels and texts are ready before Init or any
		// Show call.
		Setup();
	}

	/**
	 * init.
	 */
	private void Setup()
	{
		SetupWindow();
		SetupInput();
		SetupConfirm();
	}

	/**
	 * pool on.
	 */
	public void Init()
	{
		HideWindow();
		HideInput();
		HideConfirm();
	}

	/**
	 * pool out.
	 */
	public void Hide()
	{
		HideWindow();
		HideInput();
		HideConfirm();
		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	// ****************************************
	// friend invite window

	public void ShowWindow()
	{
		m_window.gameObject.SetActive(true);
	}
	public void HideWindow()
	{
		m_window.gameObject.SetActive(false);
	}

	/**
	 * ウインドウの初期化.
	 */
	private void SetupWindow()
	{
		if (m_window == null) {
			m_window = transform.FindChild("InviteWindow").GetComponent<MonoBehaviour>();
		}
		SpriteText t_code = m_window.transform.FindChild("Text").GetComponent<SpriteText>();
		// The window text is the format string with the player's display friend code inserted at
		// its placeholder.
		t_code.Text = string.Format(TextResource.GetText((uint)TextRes.TEXT_ID.TXT_FRIENDCODE_WINDOW_1),
			UserData.GetFriendCodeForDisplay());
		SpriteText t_warn = m_window.transform.FindChild("WarnText").GetComponent<SpriteText>();
		t_warn.Text = TextResource.GetText((uint)TextRes.TEXT_ID.TXT_FRIENDCODE_WINDOW_2);
		UIButton b_copy = m_window.transform.FindChild("TextButton").GetComponent<UIButton>();
		b_copy.Text = TextResource.GetText((uint)TextRes.TEXT_ID.TXT_FRIENDCODE_WINDOW_3);
		UIButton b_review = m_window.transform.FindChild("TextButtonReview").GetComponent<UIButton>();
		b_review.Text = TextResource.GetText((uint)TextRes.TEXT_ID.TXT_FRIENDCODE_WINDOW_4);
	}

	private void OnTappedClose()
	{
		// Each tap handler plays the touch sound and raises one event; the window offers close,
		// copy and review.
		Sound.PlaySe("SE_SYS_TOUCH");
		NotifyUIEvent(UI_EVENT.TAP_FRIENDCODE_WINDOW_CLOSE);
	}
	private void OnTappedCopy()
	{
		Sound.PlaySe("SE_SYS_TOUCH");
		NotifyUIEvent(UI_EVENT.TAP_FRIENDCODE_WINDOW_COPY);
	}

	private void OnTappedReview()
	{
		Sound.PlaySe("SE_SYS_TOUCH");
		NotifyUIEvent(UI_EVENT.TAP_FRIENDCODE_WINDOW_REVIEW);
	}

	// ****************************************
	// friend code input
	public void ShowInput()
	{
		m_input.gameObject.SetActive(true);
		// Every text field in the panel is switched to the numeric keypad each time the panel
		// opens.
		UITextField[] textFields = m_input.transform.GetComponentsInChildren<UITextField>();
		foreach(UITextField field in textFields)
		{
			//テンキー表示
			field.type = TouchScreenKeyboardType.NumberPad;
		}
	}

	public void HideInput()
	{
		m_input.gameObject.SetActive(false);
	}

	/**
	 * テキストフィールドをクリア.
	 */
	public void ClearInput()
	{
		UITextField[] textFields = m_input.GetComponentsInChildren<UITextField>();
		foreach(UITextField field in textFields) {
			// Also run during setup, clearing every field keeps an earlier entry from showing when
			// the panel opens again.
			field.Text = string.Empty;
		}
	}

	/**
	 * ウインドウの初期化.
	 */
	private void SetupInput()
	{
		if (m_input == null) {
			m_input = transform.FindChild("InviteInput").GetComponent<MonoBehaviour>();
		}
		SpriteText t_input = m_input.transform.FindChild("Text").GetComponent<SpriteText>();
		t_input.Text = TextResource.GetText((uint)TextRes.TEXT_ID.TXT_FRIENDCODE_INPUT_1);
		ClearInput();
	}
	private void OnTappedInputNext()
	{
		// The input panel raises next or return, leaving code checking to the event handler.
		Sound.PlaySe("SE_SYS_TOUCH");
		NotifyUIEvent(UI_EVENT.TAP_FRIENDCODE_INPUT_NEXT);
	}
	private void OnTappedInputBack()
	{
		Sound.PlaySe("SE_SYS_TOUCH");
		NotifyUIEvent(UI_EVENT.TAP_FRIENDCODE_INPUT_RETURN);
	}

	// ****************************************
	// friend code confirm

	public void ShowConfirm(string usr_name, ushort usr_level)
	{
		m_confirm.gameObject.SetActive(true);
		SetUserData(usr_name, usr_level);
	}
	public void HideConfirm()
	{
		// Resetting name and level before hiding keeps the last user looked up from showing on the
		// next open.
		ClearUserData();
		m_confirm.gameObject.SetActive(false);
	}

	private void SetUserData(string usr_name, ushort usr_level)
	{
		SpriteText t_level = m_confirm.transform.FindChild("NamePlate/Level").GetComponent<SpriteText>();
		SpriteText t_name = m_confirm.transform.FindChild("NamePlate/Name").GetComponent<SpriteText>();
		// The level is inserted into the user info format string, so level 25 fills its
		// placeholder with "25".
		t_level.Text = string.Format(TextResource.GetText((uint)TextRes.TEXT_ID.TXT_MAIN_USERINFO_1), usr_level);
		t_name.Text = usr_name;
	}

	private void ClearUserData()
	{
		// Clears by writing an empty name and level 0, so the level text still shows the formatted
		// 0.
		SetUserData(string.Empty, 0);
	}

	private void SetupConfirm()
	{
		if (m_confirm == null) {
			m_confirm = transform.FindChild("InviteConfirm").GetComponent<MonoBehaviour>();
		}
		SpriteText t_confirm = m_confirm.transform.FindChild("Text").GetComponent<SpriteText>();
		t_confirm.Text = TextResource.GetText((uint)TextRes.TEXT_ID.TXT_FRIENDCODE_MESSAGE_REGISTERYES);
	}
	private void OnTappedConfirmNext()
	{
		Sound.PlaySe("SE_SYS_TOUCH");
		NotifyUIEvent(UI_EVENT.TAP_FRIENDCODE_CONFIRM_NEXT);
	}
	private void OnTappedConfirmBack()
	{
		Sound.PlaySe("SE_SYS_TOUCH");
		NotifyUIEvent(UI_EVENT.TAP_FRIENDCODE_CONFIRM_RETURN);
	}
}
