namespace Item
{
	/// <summary>
	/// 所持数 0 の時に表示するか. 値はサーバの IxtaVel.FINITE_ITEM_ZERO のまま (0 は表示しない).
	/// </summary>
	public enum DISPLAY : byte
	{
	};
}
