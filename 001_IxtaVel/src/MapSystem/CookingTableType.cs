namespace MapSystem
{
	/// <summary>
	/// Bit flags: one counter may be a stove, an oven and a worktop at once.
	/// </summary>
	[System.Flags]
	public enum CookingTableType
	{
		None = 0,
		KitchenStove = 1 << 0,
		Oven = 1 << 1,
		Worktop = 1 << 2,
	}
}
