/*
 * Drives a two-panel pass-code screen: a window that displays the stored plus pass, and an editor
 * holding a numeric security-code field. Setup runs from Awake. It finds both panels and the field
 * by child name, limits input to UserData.SECURITY_CODE_LEN characters on a number pad, and fills
 * the window's labels. ShowWindow and ShowEditor switch which panel is active, and Hide
 * deactivates both and raises CLOSE. Each tap handler plays a touch sound and forwards its own UI
 * event, and a listener can then read the entered digits through InputSecurityCode.
 */
using UnityEngine;


public class MenuPlusPassView : ViewBase
{
	/// ウィンドウ.Window
	MonoBehaviour m_window;
	/// エディタ.Editor
	MonoBehaviour	m_editor;
	/// テキストフィールド.TextField
	UITextField	m_textField;

	bool m_lock = false;

	/// <summary>
	/// Returns null until Setup has found the field, otherwise the field's current content.
	/// </summary>
	public string InputSecurityCode
	{
		get
		{
			if (m_textField == null)
			{
				return null;
			}
			return m_textField.Content;
		}
	}


	void Awake()
	{
		Setup();
	}

	void Setup()
	{
		if (m_window == null)
		{
			m_window = this.transform.FindChild("PlusPassWindow").GetComponent<MonoBehaviour>();
		}
		if (m_editor == null)
		{
			m_editor = this.transform.FindChild("PlusPassEditor").GetComponent<MonoBehaviour>();
		}

		if (m_textField == null)
		{
			m_textField = m_editor.transform.FindChild("TextFieldSecurityCode").GetComponent<UITextField>();
		}

		m_textField.maxLength = UserData.SECURITY_CODE_LEN;
		m_textField.type = TouchScreenKeyboardType.NumberPad;

		SpriteText plusPass = m_window.transform.FindChild("PlusPass").GetComponent<SpriteText>();
		string passCode = UserData.GetPlusPass();
		// A null pass is shown as an empty label.
		if (string.IsNullOrEmpty(passCode))
		{
			passCode = string.Empty;
		}
		plusPass.Text = passCode;

		UIButton textButton = m_window.transform.FindChild("TextButton").GetComponent<UIButton>();
		textButton.Text = TextResource.GetText(524308u);

		SpriteText titleText = m_window.transform.FindChild("Title").GetComponent<SpriteText>();
		titleText.Text = TextResource.GetText(65547u);

		SpriteText warnText = m_window.transform.FindChild("WarnText").GetComponent<SpriteText>();
		warnText.Text = TextResource.GetText(524307u);
	}

	public void ShowWindow()
	{
		m_window.gameObject.SetActive(true);
		m_editor.gameObject.SetActive(false);
	}

	public void ShowEditor( string message )
	{
		// Clearing the field on each entry keeps digits typed during an earlier visit from
		// carrying over.
		m_textField.Text = string.Empty;

		m_window.gameObject.SetActive(false);
		m_editor.gameObject.SetActive(true);

		SpriteText txt = m_editor.transform.FindChild("Text").GetComponent<SpriteText>(); 
		txt.Text = message;
	}

	public void Hide()
	{
		m_window.gameObject.SetActive(false);
		m_editor.gameObject.SetActive(false);
		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	void OnTappedWindowEdit()
	{
		Sound.PlaySe("SE_SYS_TOUCH", 0.0f);

		NotifyUIEvent(UI_EVENT.TAP_PLUSPASS_WINDOW_EDIT);
	}
	void OnTappedWindowReturn()
	{
		Sound.PlaySe("SE_SYS_TOUCH", 0.0f);

		NotifyUIEvent(UI_EVENT.TAP_PLUSPASS_WINDOW_RETURN);
	}
	void OnTappedEditorReturn()
	{
		Sound.PlaySe("SE_SYS_TOUCH", 0.0f);

		NotifyUIEvent(UI_EVENT.TAP_PLUSPASS_EDITOR_RETURN);
	}
	void OnTappedEditorNext()
	{
		Sound.PlaySe("SE_SYS_TOUCH", 0.0f);

		NotifyUIEvent(UI_EVENT.TAP_PLUSPASS_EDITOR_NEXT);
	}
}
