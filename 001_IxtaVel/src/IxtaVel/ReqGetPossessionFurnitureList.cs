/*
 * Plain data holders: a furniture list with a total count and an array of per-item records.
 */
using NetCore;


namespace IxtaVel{
	public class PossessionFurnitureData
	{
		public ushort item_id;
		public ushort stack;
		public byte buy_flag;
		public uint m_uGetTime;
	}

	public class PossessionFurnitureList
	{
		public uint total_num;
		public PossessionFurnitureData[] list;
	}
}
