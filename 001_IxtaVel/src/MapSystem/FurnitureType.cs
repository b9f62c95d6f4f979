namespace MapSystem
{
	/// <summary>
	/// Kind of a placed item; values are bit flags so callers can test several kinds at once
	/// (Utility.HasAnyFlag).
	/// </summary>
	[System.Flags]
	public enum FurnitureType
	{
		None = 0,
		Door = 1 << 0,
		Floor = 1 << 1,
		Wall = 1 << 2,
		DiningTable = 1 << 3,
		Chair = 1 << 4,
		ServingTable = 1 << 5,
		CookingTable = 1 << 6,
		Etc = 1 << 7,
		WallDecoration = 1 << 8,

		// 床に置く家具
		NormalFurnitures = DiningTable | Chair | ServingTable | CookingTable | Etc,
		// 壁に掛ける家具
		DecorativeFurnitures = WallDecoration,
	}
}
