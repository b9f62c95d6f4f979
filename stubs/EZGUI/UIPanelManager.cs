// Stand-in for EZ GUI's UIPanelManager: shows one of its child panels at a time, keeping the
// order they were brought in so that MoveBack returns to the one before.
using System.Collections.Generic;
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
	public enum SHOW_MODE
	{
		BringInForward,
		BringInBack,
		DismissForward,
		DismissBack
	}

	public enum MENU_DIRECTION
	{
		Forwards,
		Backwards,
		Auto
	}

	public UIPanelBase initialPanel;

	UIPanelBase m_curPanel;
	List<UIPanelBase> m_history = new List<UIPanelBase>();

	public UIPanelBase CurrentPanel
	{
		get { return m_curPanel; }
	}

	public int TransitioningPanelCount
	{
		get
		{
			int n = 0;
			foreach (UIPanelBase p in GetComponentsInChildren<UIPanelBase>(true)) {
				if (p.IsTransitioning) {
					++n;
				}
			}
			return n;
		}
	}

	void Start()
	{
		if (initialPanel != null && m_curPanel == null) {
			BringIn(initialPanel);
		}
	}

	UIPanelBase FindPanel(string panelName)
	{
		Transform t = transform.FindChild(panelName);
		if (t == null) {
			foreach (UIPanelBase p in GetComponentsInChildren<UIPanelBase>(true)) {
				if (p.name == panelName) {
					return p;
				}
			}
			return null;
		}
		UIPanelBase panel = t.GetComponent<UIPanelBase>();
		return panel != null ? panel : t.GetComponent<UIPanel>();
	}

	public void BringIn(string panelName)
	{
		BringIn(panelName, MENU_DIRECTION.Auto);
	}

	public void BringIn(string panelName, MENU_DIRECTION dir)
	{
		UIPanelBase panel = FindPanel(panelName);
		if (panel != null) {
			BringIn(panel, dir);
		}
	}

	public void BringIn(UIPanelBase panel)
	{
		BringIn(panel, MENU_DIRECTION.Auto);
	}

	public void BringIn(UIPanelBase panel, MENU_DIRECTION dir)
	{
		if (panel == null || panel == m_curPanel) {
			return;
		}
		bool back = dir == MENU_DIRECTION.Backwards || (dir == MENU_DIRECTION.Auto && m_history.Contains(panel));
		if (m_curPanel != null) {
			m_curPanel.StartTransition(back ? SHOW_MODE.DismissBack : SHOW_MODE.DismissForward);
		}
		if (back) {
			int i = m_history.IndexOf(panel);
			if (i >= 0) {
				m_history.RemoveRange(i, m_history.Count - i);
			}
		} else if (m_curPanel != null) {
			m_history.Add(m_curPanel);
		}
		m_curPanel = panel;
		panel.StartTransition(back ? SHOW_MODE.BringInBack : SHOW_MODE.BringInForward);
	}

	public void Dismiss()
	{
		Dismiss(MENU_DIRECTION.Forwards);
	}

	public void Dismiss(MENU_DIRECTION dir)
	{
		if (m_curPanel == null) {
			return;
		}
		m_curPanel.StartTransition(dir == MENU_DIRECTION.Backwards ? SHOW_MODE.DismissBack : SHOW_MODE.DismissForward);
		m_curPanel = null;
	}

	public bool MoveBack()
	{
		if (m_history.Count == 0) {
			Dismiss(MENU_DIRECTION.Backwards);
			return false;
		}
		BringIn(m_history[m_history.Count - 1], MENU_DIRECTION.Backwards);
		return true;
	}
}
