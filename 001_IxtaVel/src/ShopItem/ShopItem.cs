namespace ShopItem
{
	/// <summary>
	/// Explicit byte values. They must match stored or server data.
	/// </summary>
	public enum TAB : byte
	{
		NONE		= 0,
		RECOVERY	= 1,	// Recovery (both).
		PUBLICITY	= 2,	// Advertisement (gem).
		ETC			= 3,	// Other (Rich).
	};

	public enum BUSINESS_TYPE : byte
	{
		RICH	= 0,
		JEWEL   = 1,
		/// <summary>
		/// NUM is the count of real business types, not a type.
		/// </summary>
		NUM		= 2,
	};

	public enum STATUS : byte
	{
		SALE			= 0,	// In sale period.
		NO_SALE_TIME	= 1,	// Out of sale period.
		NO_STOCK		= 2,	// Out of stock.
		LIMIT_COUNT		= 3,	// Buy max count.
		NUM		= 4,
	};
}
