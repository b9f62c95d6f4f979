namespace Item
{
	/// <summary>
	/// 使えるか. 値はサーバの IxtaVel.FINITE_ITEM_USE のまま.
	/// </summary>
	public enum USE : byte
	{
	};
}
