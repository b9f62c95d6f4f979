// Stand-in for EZ GUI's UIPanel: the plain panel.
public class UIPanel : UIPanelBase
{
}
