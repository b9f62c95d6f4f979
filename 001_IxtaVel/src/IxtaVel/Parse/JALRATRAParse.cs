namespace IxtaVel.Parse
{
	/// <summary>
	/// Sections of a COMMUNICATE reply that the restaurant reads.
	/// </summary>
	public class JALRATRAParse
	{
		/// <summary>
		/// The Communicate codes of the sections.
		/// </summary>
		public enum TYPE_NAME : uint
		{
			ConditionListAdd = (uint)IxtaVel.Communicate.LOCAL_QUEST_LIST_ADD,
			ConditionListDel = (uint)IxtaVel.Communicate.LOCAL_QUEST_LIST_DEL,
			SYSTEM_INFO_RARE = (uint)IxtaVel.Communicate.SYSTEM_INFO_RARE,
			SYSTEM_INFO_TENSION = (uint)IxtaVel.Communicate.SYSTEM_INFO_TENSION,
			SYSTEM_INFO_ENTER_TEXT = (uint)IxtaVel.Communicate.SYSTEM_INFO_ENTER_TEXT,
			SYSTEM_INFO_RATE = (uint)IxtaVel.Communicate.SYSTEM_INFO_RATE,
		}
	}
}
