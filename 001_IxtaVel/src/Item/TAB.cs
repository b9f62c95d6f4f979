namespace Item
{
	/// <summary>
	/// 所持アイテムのタブ. ShopItem.TAB と同じ値 (サーバの IxtaVel.FINITE_ITEM_TAB).
	/// </summary>
	public enum TAB : byte
	{
		NONE		= ShopItem.TAB.NONE,
		RECOVERY	= ShopItem.TAB.RECOVERY,
		PUBLICITY	= ShopItem.TAB.PUBLICITY,
		ETC			= ShopItem.TAB.ETC,
	};
}
