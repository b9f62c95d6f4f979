// Stand-in for EZ GUI's UITextField: a text entry field; it keeps the text typed in.
using UnityEngine;

public class UITextField : AutoSpriteControlBase
{
	public int maxLength;
	public TouchScreenKeyboardType type = TouchScreenKeyboardType.Default;

	string m_content = "";

	public override string Text
	{
		get { return m_content; }
		set
		{
			string v = value ?? "";
			if (maxLength > 0 && v.Length > maxLength) {
				v = v.Substring(0, maxLength);
			}
			m_content = v;
			if (spriteText != null) {
				spriteText.Text = v;
			}
		}
	}

	/// <summary>The text typed in.</summary>
	public string Content
	{
		get { return m_content; }
	}
}
