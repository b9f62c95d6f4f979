/*
 * A wall tile being placed. The pointer cell is snapped onto one of the two wall lines, x = -1 or
 * y = -1, and the view is positioned and turned to suit that wall. The tile is placeable while it
 * stays inside the map along its wall, and it is written through Map.SetWall.
 */
using UnityEngine;

namespace MapSystem
{
	public class WallToPlace: TileToPlace
	{
		WallToPlace(FurnitureData data, Vector2 screenPoint, IntVector2 mapSize, TextureDictionary textureDictionary)
			: base(data, screenPoint, mapSize, MovingFloor.CreateWall(data, textureDictionary))
		{
		}

		public static IItemToPlace Create(FurnitureData data, Vector2 screenPoint, IntVector2 mapSize, TextureDictionary textureDictionary)
		{
			return new WallToPlace(data, screenPoint, mapSize, textureDictionary);
		}

		/// <summary>
		/// Onto the wall nearest the cell.
		/// </summary>
		protected override IntVector2 Snap(IntVector2 position)
		{
			// Example: (-3,-2) goes to (-1,0), because both components are negative.
			if(position.x < 0 && position.y < 0){
				return new IntVector2(-1, 0);
			}
			// Examples: (2,5) goes to (-1,5) since x is at most y, (-2,4) goes to (-1,4), and
			// (5,2) or (3,-1) fall through to the y = -1 wall.
			if(position.x < 0 || (position.y >= 0 && position.x <= position.y)){
				return new IntVector2(-1, position.y);
			}
			return new IntVector2(position.x, -1);
		}

		/// <summary>
		/// The tile's quad stands on z = 1; the wall along y = -1 turns it a quarter.
		/// </summary>
		protected override void PlaceView(Transform transform, IntVector2 position)
		{
			if(position.x == -1){
				transform.position = new Vector3(position.y, 0.0f, -1.0f);
				transform.rotation = Quaternion.identity;
			}
			else{
				// Example: (5,-1) goes to world (-1,0,6) with a 90-degree turn about the up axis.
				transform.position = new Vector3(-1.0f, 0.0f, position.x + 1);
				transform.rotation = Quaternion.AngleAxis(90, Vector3.up);
			}
		}

		public override bool Placeable
		{
			// Snap never returns (-1,-1), and that corner cell would fail both tests anyway.
			get{ return (Position.x == -1 && 0 <= Position.y && Position.y < mapSize.y) || (Position.y == -1 && 0 <= Position.x && Position.x < mapSize.x); }
		}

		public override void Place(Map map)
		{
			map.SetWall(Position.x, Position.y, data.FurnitureID);
		}
	}
}
