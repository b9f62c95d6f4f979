/*
 * Holds, for one map cell, the floor or wall definition and the furniture cell occupying it.
 */
namespace MapSystem
{
	public class MapCell
	{
		FurnitureData floorWallData;
		public FurnitureData FloorWallData { get { return this.floorWallData; } set { this.floorWallData = value; } }

		FurnitureCell furnitureccell;
		public FurnitureCell FurnitureCell { get { return this.furnitureccell; } set { this.furnitureccell = value; } }
	}
}
