namespace IxtaVel
{
	/// <summary>
	/// Result of a stage quest start reservation: the item used and the item and jewel counts before
	/// and after.
	/// </summary>
	public class ResReserveStageQuestStart
	{
		public uint		item_id;
		public uint		item_init;
		public uint		item_result;
		public uint		jewel_init;
		public uint		jewel_result;

		public ResReserveStageQuestStart()
		{
		}
	}
}
