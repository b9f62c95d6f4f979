// Stand-in for EZ GUI's EZTransitionList: a control's transitions, one for each show mode.
public class EZTransitionList
{
	public EZTransition[] list;

	public EZTransitionList(EZTransition[] l)
	{
		list = l;
	}
}
