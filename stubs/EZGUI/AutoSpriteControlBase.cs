// Stand-in for EZ GUI's AutoSpriteControlBase: the base of the sprite controls (buttons, radio
// buttons, tabs...). It keeps the control's data, enabled flag, text and delegates; OnInput is
// where a pointer event comes in, as from EZ GUI's UIManager.
using UnityEngine;

public abstract class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	public SpriteText spriteText;

	protected EZInputDelegate inputDelegate;
	protected bool m_controlIsEnabled = true;
	object m_data;
	string m_text = "";

	public object Data
	{
		get { return m_data; }
		set { m_data = value; }
	}

	public virtual bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	/// <summary>The text of the control's label (its SpriteText child when it has one).</summary>
	public virtual string Text
	{
		get { return spriteText != null ? spriteText.Text : m_text; }
		set
		{
			m_text = value ?? "";
			if (spriteText == null) {
				spriteText = GetComponentInChildren<SpriteText>();
			}
			if (spriteText != null) {
				spriteText.Text = m_text;
			}
		}
	}

	public void SetInputDelegate(EZInputDelegate del)
	{
		inputDelegate = del;
	}

	/// <summary>A pointer event reaching this control. A disabled or hidden control takes none.</summary>
	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (!m_controlIsEnabled || IsHidden()) {
			return;
		}
		if (inputDelegate != null) {
			inputDelegate(ref ptr);
		}
	}
}
