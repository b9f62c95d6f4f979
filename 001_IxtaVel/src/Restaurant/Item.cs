namespace Restaurant
{
	/// <summary>
	/// お店で扱う物
	/// </summary>
	public class Item
	{
		/// <summary>
		/// RestaurantWork.GetRarity の種類 (サーバの GACHA_PACK_REWARD_TYPE と同じ)
		/// </summary>
		public static class TYPE
		{
			public const int FURNITURE = (int)IxtaVel.GACHA_PACK_REWARD_TYPE.FURNITURE;
		}
	}
}
