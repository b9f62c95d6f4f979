/*
 * A floor tile being placed. Cells are used as they come, it fits anywhere inside the map, and it
 * is written through Map.SetFloor.
 */
using UnityEngine;

namespace MapSystem
{
	public class FloorToPlace: TileToPlace
	{
		FloorToPlace(FurnitureData data, Vector2 screenPoint, IntVector2 mapSize, TextureDictionary textureDictionary)
			: base(data, screenPoint, mapSize, MovingFloor.CreateFloor(data, textureDictionary))
		{
		}

		public static IItemToPlace Create(FurnitureData data, Vector2 screenPoint, IntVector2 mapSize, TextureDictionary textureDictionary)
		{
			return new FloorToPlace(data, screenPoint, mapSize, textureDictionary);
		}

		protected override IntVector2 Snap(IntVector2 position)
		{
			// Floors go on the cell under the pointer with no adjustment.
			return position;
		}

		protected override void PlaceView(Transform transform, IntVector2 position)
		{
			// Map x goes to world Z and map y to world X, the same cell origin FloorMeshRenderer
			// uses for its quads.
			transform.position = new Vector3(position.y, 0.0f, position.x);
		}

		public override bool Placeable
		{
			// Example: in a 10x8 map, (9,7) is placeable and (10,0) is not.
			get{ return 0 <= Position.x && Position.x < mapSize.x && 0 <= Position.y && Position.y < mapSize.y; }
		}

		public override void Place(Map map)
		{
			map.SetFloor(Position.x, Position.y, data.FurnitureID);
		}
	}
}
