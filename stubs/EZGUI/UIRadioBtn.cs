// Stand-in for EZ GUI's UIRadioBtn: a button that is on or off; turning one on turns off the
// others of its group under the same parent. On the event named by whenToInvoke it invokes
// methodToInvoke on scriptWithMethodToInvoke, as a UIButton does.
using UnityEngine;

public class UIRadioBtn : AutoSpriteControlBase
{
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	public int radioGroup;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	protected bool m_value;

	public virtual bool Value
	{
		get { return m_value; }
		set
		{
			m_value = value;
			if (value) {
				PopOthers();
			}
		}
	}

	void PopOthers()
	{
		if (transform.parent == null) {
			return;
		}
		foreach (UIRadioBtn other in transform.parent.GetComponentsInChildren<UIRadioBtn>(true)) {
			if (other != this && other.radioGroup == radioGroup && other.m_value) {
				other.m_value = false;
			}
		}
	}

	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (!m_controlIsEnabled || IsHidden()) {
			return;
		}
		if (inputDelegate != null) {
			inputDelegate(ref ptr);
		}
		if (ptr.evt == whenToInvoke) {
			Value = true;
			if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke)) {
				scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
			}
		}
	}
}
