// Stand-in for EZ GUI's UIButton: a push button. On the event named by whenToInvoke it invokes
// methodToInvoke on scriptWithMethodToInvoke, as the real one does; its input delegate sees every
// event first.
using UnityEngine;

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE
	{
		NORMAL,
		OVER,
		ACTIVE,
		DISABLED
	}

	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	protected CONTROL_STATE m_ctrlState = CONTROL_STATE.NORMAL;

	public CONTROL_STATE controlState
	{
		get { return m_ctrlState; }
	}

	public override bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set
		{
			m_controlIsEnabled = value;
			SetControlState(value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED);
		}
	}

	public void SetState(int s)
	{
		m_ctrlState = (CONTROL_STATE)s;
	}

	/// <summary>
	/// In this stub the state is only recorded and the button's look stays the same; EZ GUI's
	/// UIButton also switches the button to that state's appearance.
	/// </summary>
	protected void SetControlState(CONTROL_STATE s)
	{
		m_ctrlState = s;
	}

	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (!m_controlIsEnabled || IsHidden()) {
			return;
		}
		if (inputDelegate != null) {
			inputDelegate(ref ptr);
		}
		switch (ptr.evt) {
			case POINTER_INFO.INPUT_EVENT.PRESS:
			case POINTER_INFO.INPUT_EVENT.DRAG:
				SetControlState(CONTROL_STATE.ACTIVE);
				break;
			case POINTER_INFO.INPUT_EVENT.MOVE:
				SetControlState(CONTROL_STATE.OVER);
				break;
			case POINTER_INFO.INPUT_EVENT.TAP:
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
			case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
				SetControlState(CONTROL_STATE.NORMAL);
				break;
		}
		if (ptr.evt == whenToInvoke) {
			if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke)) {
				scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
			}
		}
	}
}
