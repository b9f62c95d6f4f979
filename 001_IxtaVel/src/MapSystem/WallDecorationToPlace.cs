using UnityEngine;

namespace MapSystem
{
	/// <summary>
	/// A door or a wall decoration in hand; it moves along the walls.
	/// </summary>
	public class WallDecorationToPlace: PieceToPlace
	{
		WallDecorationToPlace(Furniture furniture, Vector2 screenPoint, Map map, bool moving)
			: base(furniture, screenPoint, map, moving, true)
		{
		}

		/// <param name="moving">taken from the map, so it can go back where it was</param>
		public static IItemToPlace Create(Furniture furniture, Vector2 screenPoint, Map map, bool moving)
		{
			return new WallDecorationToPlace(furniture, screenPoint, map, moving);
		}
	}
}
