/*
 * Holds one Restaurant.ActionCtrlData; the constructor leaves action_data unset.
 */
namespace IxtaVel
{
	public class ResPutLayoutData
	{
		public Restaurant.ActionCtrlData	action_data;
		
		public ResPutLayoutData()
		{
		}
	}
}
