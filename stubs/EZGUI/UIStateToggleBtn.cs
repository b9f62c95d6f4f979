// Stand-in for EZ GUI's UIStateToggleBtn: a button with named states; each press moves it to
// the next state, after its input delegate has seen the event. The game's toggles hold the two
// states "False" and "True" that their callers set.
using System.Collections.Generic;
using UnityEngine;

public class UIStateToggleBtn : AutoSpriteControlBase
{
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	public List<string> states = new List<string> { "False", "True" };

	int m_curState;

	public int StateNum
	{
		get { return m_curState; }
	}

	public string StateName
	{
		get { return (m_curState >= 0 && m_curState < states.Count) ? states[m_curState] : null; }
	}

	public void SetToggleState(int s)
	{
		m_curState = s;
	}

	public void SetToggleState(string stateName)
	{
		int i = states.IndexOf(stateName);
		if (i < 0) {
			states.Add(stateName);
			i = states.Count - 1;
		}
		m_curState = i;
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
			if (states.Count > 0) {
				m_curState = (m_curState + 1) % states.Count;
			}
			if (changeDelegate != null) {
				changeDelegate(this);
			}
		}
	}
}
