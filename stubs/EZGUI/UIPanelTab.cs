// Stand-in for EZ GUI's UIPanelTab: a radio button that brings in its panel through its panel
// manager when it is turned on, and dismisses it when turned off while it is the manager's current
// one; the one marked panelShowingAtStart is on from the start.
using UnityEngine;

public class UIPanelTab : UIRadioBtn
{
	public UIPanelManager panelManager;
	public UIPanelBase panel;
	public bool panelShowingAtStart = true;

	void Start()
	{
		if (panelShowingAtStart) {
			Value = true;
		}
	}

	public override bool Value
	{
		get { return m_value; }
		set
		{
			bool was = m_value;
			base.Value = value;
			if (value && !was && panelManager != null && panel != null) {
				panelManager.BringIn(panel);
			} else if (!value && was && panelManager != null && panel != null && panelManager.CurrentPanel == panel) {
				panelManager.Dismiss();
			}
		}
	}
}
