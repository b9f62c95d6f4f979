/*
 * Collects the plus pass and security code for a takeover: Show finds both text fields, applies
 * each EditorParam, then shows the menu; before Show both properties return empty strings.
 */
using UnityEngine;

/// <summary>
/// ユーザーメニュー：プラスパスとセキュリティコードの入力（引き継ぎ）。
/// </summary>
public class UsrMenuInputPlusPass : UsrMenuBase
{
	private UITextField m_plusPass;
	private UITextField m_securityCode;

	public string PlusPass
	{
		get { return m_plusPass != null ? m_plusPass.Content : string.Empty; }
	}

	public string SecurityCode
	{
		get { return m_securityCode != null ? m_securityCode.Content : string.Empty; }
	}

	public void Show(BUTTON_TYPE btn_type, EditorParam param_pass, EditorParam param_code)
	{
		m_plusPass = transform.FindChild("TextFieldPlusPass").GetComponent<UITextField>();
		m_securityCode = transform.FindChild("TextFieldSecurityCode").GetComponent<UITextField>();
		param_pass.SetTo(m_plusPass);
		param_code.SetTo(m_securityCode);

		Show(btn_type);
	}
}
