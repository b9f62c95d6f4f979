/*
 * A value type holding text-field settings. SetTo copies them onto a UITextField, and a default
 * instance gives a null text and a maximum length of 0.
 */
using UnityEngine;

/// <summary>
/// 文字入力欄の設定：初期文字列、最大文字数、キーボードの種類。
/// </summary>
public struct EditorParam
{
	public string default_text;
	public int max_length;
	public Dialog.KEYBOARD_TYPE keyboard_type;

	/// <summary>
	/// 入力欄に設定を反映する（最大文字数とキーボードを先に、初期文字列を最後に）
	/// </summary>
	public void SetTo(UITextField field)
	{
		field.maxLength = max_length;
		// Every value other than NUMBER, DEFAULT included, gives the default keyboard.
		field.type = (keyboard_type == Dialog.KEYBOARD_TYPE.NUMBER) ? TouchScreenKeyboardType.NumberPad : TouchScreenKeyboardType.Default;
		field.Text = default_text;
	}
}
