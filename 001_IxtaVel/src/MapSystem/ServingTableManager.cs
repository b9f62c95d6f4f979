using System.Collections.Generic;
using System.Linq;

namespace MapSystem
{
	/// <summary>
	/// The serving table cells on the map, in serving order: cooked food goes to the first empty
	/// one. Each cell has an ID from 1 to MaxServingTableCells, kept in the layout.
	/// </summary>
	public class ServingTableManager
	{
		// 食器の机の最大段数
		public const int MaxServingTableCells = 50;

		public class ServingTable: IServingTable
		{
			readonly int servingTableID;
			readonly ServingTableCell servingTableCell;
			int recipeID;
			int numServings;
			Food food;

			public ServingTable(int servingTableID, ServingTableCell servingTableCell)
			{
				this.servingTableID = servingTableID;
				this.servingTableCell = servingTableCell;
			}

			public int ServingTableID { get { return servingTableID; } }
			public ServingTableCell ServingTableCell { get { return servingTableCell; } }
			public FurnitureData FurnitureData { get { return servingTableCell.Parent.Data; } }
			/// <summary>0 when empty.</summary>
			public int RecipeID { get { return recipeID; } }
			public int NumServings { get { return numServings; } set { numServings = value; } }
			public Food Food { get { return food; } }

			internal void SetFood(Food food, int numServings)
			{
				this.food = food;
				this.recipeID = food == null ? 0 : food.Data.RecipeID;
				this.numServings = food == null ? 0 : numServings;
			}

			internal void Clear()
			{
				SetFood(null, 0);
			}
		}

		readonly LinkedList<ServingTable> servingTables = new LinkedList<ServingTable>();

		public IEnumerable<ServingTable> ServingTables { get { return servingTables; } }

		public ServingTable GetByID(int servingTableID)
		{
			return servingTables.FirstOrDefault(table => table.ServingTableID == servingTableID);
		}

		/// <summary>
		/// Registers the cell under the ID given, or the lowest free one when it is 0 or taken.
		/// False when all IDs are taken.
		/// </summary>
		public bool Add(ServingTableCell cell, int servingTableID)
		{
			if(cell.ServingTableNode != null){
				DebugUtility.LogError("already added.");
				return true;
			}
			if(servingTableID <= 0 || servingTableID > MaxServingTableCells || GetByID(servingTableID) != null){
				servingTableID = Enumerable.Range(1, MaxServingTableCells).FirstOrDefault(id => GetByID(id) == null);
				if(servingTableID == 0){
					DebugUtility.LogError("too many serving tables.");
					return false;
				}
			}
			cell.ServingTableNode = servingTables.AddLast(new ServingTable(servingTableID, cell));
			return true;
		}

		public void Remove(ServingTableCell cell)
		{
			if(cell.ServingTableNode == null){
				return;
			}
			servingTables.Remove(cell.ServingTableNode);
			cell.ServingTableNode = null;
		}

		/// <summary>
		/// Makes the cell the first one food goes to.
		/// </summary>
		public void SetNext(ServingTableCell cell)
		{
			var node = cell.ServingTableNode;
			if(node == null){
				DebugUtility.LogError("not on the map.");
				return;
			}
			servingTables.Remove(node);
			servingTables.AddFirst(node);
		}

		public ServingTable PeekUnserved()
		{
			return servingTables.FirstOrDefault(table => table.RecipeID == 0);
		}

		public IEnumerable<ServingTable> Served
		{
			get{ return servingTables.Where(table => table.RecipeID != 0); }
		}

		public ServingTable GetByRecipeID(int recipeID)
		{
			return recipeID == 0 ? null : servingTables.FirstOrDefault(table => table.RecipeID == recipeID);
		}
	}
}
