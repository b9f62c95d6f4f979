using UnityEngine;

namespace MapSystem
{
	/// <summary>
	/// A piece that stands on the floor, in hand. A serving table carries its food along.
	/// </summary>
	public class FurnitureToPlace: PieceToPlace
	{
		Map.ServingTableData servingTableData;
		FoodData servingFoodData;

		FurnitureToPlace(Furniture furniture, Vector2 screenPoint, Map map, bool moving, bool isNotCorrect)
			: base(furniture, screenPoint, map, moving, !isNotCorrect)
		{
		}

		/// <param name="moving">taken from the map, so it can go back where it was</param>
		/// <param name="isNotCorrect">keep the origin cell under the finger instead of the cell grabbed</param>
		public static IItemToPlace Create(Furniture furniture, Vector2 screenPoint, Map map, bool moving, bool isNotCorrect)
		{
			return new FurnitureToPlace(furniture, screenPoint, map, moving, isNotCorrect);
		}

		/// <summary>
		/// Food taken off the serving table in hand; null when it had none.
		/// </summary>
		public Map.ServingTableData ServingTableData
		{
			get{ return servingTableData; }
			set{ servingTableData = value; }
		}

		public FoodData ServingFoodData
		{
			get{ return servingFoodData; }
			set{ servingFoodData = value; }
		}

		/// <summary>
		/// A square footprint is the same after a turn.
		/// </summary>
		public bool IsSquare()
		{
			return furniture.Data.IsOneGrid || furniture.Data.SizeX == furniture.Data.SizeY;
		}

		bool HasFood
		{
			get{ return servingTableData != null && servingTableData.RecipeID != 0 && servingTableData.NumServings > 0; }
		}

		/// <summary>
		/// A serving table keeps its ID and its food.
		/// </summary>
		public override void Place(Map map)
		{
			var placed = PutOn(map, servingTableData == null ? 0 : servingTableData.ServingTableID);
			if(HasFood){
				if(placed){
					var cell = (ServingTableCell)furniture.Cells[0];
					map.AddFoods(servingTableData.RecipeID, servingTableData.NumServings, cell.ServingTableID);
				}
				else{
					map.DiscardFood(servingTableData, furniture.Data);
				}
				servingTableData = null;
			}
		}

		/// <summary>
		/// The food goes to an empty serving table that can take it, or is thrown away.
		/// </summary>
		public override void Store(Map map)
		{
			if(HasFood){
				var added = 0;
				if(map.ServableUnservedServingTableExists(servingTableData.NumServings)){
					added = map.AddFoods(servingTableData.RecipeID, servingTableData.NumServings, map.PeekUnservedServingTable().ServingTableID);
				}
				if(added < servingTableData.NumServings){
					map.DiscardFood(new Map.ServingTableData(servingTableData.ServingTableID, servingTableData.RecipeID, servingTableData.NumServings - added), furniture.Data);
				}
				servingTableData = null;
			}
			base.Store(map);
		}
	}
}
