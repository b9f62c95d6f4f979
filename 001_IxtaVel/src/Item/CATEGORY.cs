namespace Item
{
	/// <summary>
	/// アイテムの種類. 値はサーバの IxtaVel.FINITE_ITEM_CATEGORY のまま.
	/// </summary>
	public enum CATEGORY : byte
	{
	};
}
