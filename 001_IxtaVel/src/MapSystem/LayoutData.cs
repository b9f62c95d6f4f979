/*
 * Stores a snapshot of a map layout: the grid size, a floor and wall id grid, a list of placed
 * furniture, and a fixed array of serving tables with their recipes. The snapshot records copy id,
 * position and rotation from live MapSystem.Furniture objects. GetFurnitureIDs and GetRecipeIDs
 * collect the distinct non-zero ids across these stores.
 */
using System.Collections.Generic;

namespace MapSystem
{
	public class LayoutData
	{
		private int numGridsX;
		private int numGridsY;

		/// <summary>
		/// Indexed by ServingTableID - 1; unused slots stay null.
		/// </summary>
		private readonly ServingTable[] servingTables;

		public class Furniture
		{
			private readonly int furnitureID;
			private readonly int x;
			private readonly int y;
			private readonly int rotation;

			public Furniture(int furnitureID, int x, int y, int rotation)
			{
				this.furnitureID = furnitureID;
				this.x = x;
				this.y = y;
				this.rotation = rotation;
			}

			public Furniture(MapSystem.Furniture furniture)
				: this(furniture.Data.FurnitureID, furniture.X, furniture.Y, furniture.Rotation)
			{
			}

			public int FurnitureID { get { return this.furnitureID; } }
			public int Rotation { get { return this.rotation; } }
			public int X { get { return this.x; } }
			public int Y { get { return this.y; } }
		}

		public class ServingTable : Furniture
		{
			private readonly int recipeID;
			private readonly int numServings;

			public ServingTable(int furnitureID,
				int x,
				int y,
				int rotation,
				int recipeID,
				int numServings)
				: base(furnitureID, x, y, rotation)
			{
				this.recipeID = recipeID;
				this.numServings = numServings;
				if (!IsValidServingTable(recipeID, numServings))
				{
					DebugUtility.LogError(string.Format("invalid ServingTableCell (recipe{0}({1}))",
						recipeID, numServings));
				}
			}
			public ServingTable(MapSystem.Furniture furniture)
				: base(furniture)
			{
				// On a type mismatch this is only logged, and the record keeps recipe and servings
				// at 0.
				if (furniture.Data.Type != FurnitureType.ServingTable)
				{
					DebugUtility.LogError("Type != ServingTable");
					return;
				}
				ServingTableCell cell = (ServingTableCell)furniture.Cells[0];
				this.recipeID = cell.RecipeID;
				this.numServings = cell.NumServings;
				if (!IsValidServingTable(cell.RecipeID, cell.NumServings))
				{
					DebugUtility.LogError(string.Format("invalid ServingTableCell (recipe{0}({1}))",
						cell.RecipeID, cell.NumServings));
				}
			}
			public int RecipeID { get { return this.recipeID; } }
			public int NumServings { get { return this.numServings; } }

			/// <summary>
			/// Recipe 0 marks an empty table and needs 0 servings; any other recipe needs at least
			/// one. Recipe 5 with 0 servings is logged but still stored.
			/// </summary>
			static bool IsValidServingTable(int recipeID, int numServings)
			{
				return recipeID == 0
					? numServings == 0
					: numServings > 0;
			}
		}

		/// <summary>
		/// Size (numGridsX+1) x (numGridsY+1): row 0 and column 0 hold wall ids, and cells from
		/// index 1 hold floor ids, so a 3x2 grid gives a 4x3 array.
		/// </summary>
		private readonly int[,] floorFurnitureID;

		public LayoutData(int numGridsX, int numGridsY)
			: this(numGridsX, numGridsY, ServingTableManager.MaxServingTableCells)
		{
		}

		private LayoutData(int numGridsX, int numGridsY, int maxServingTables)
		{
			this.servingTables = new ServingTable[maxServingTables];
			// Bad sizes are only logged; construction continues.
			if (numGridsX <= 0 || numGridsY <= 0)
			{
				DebugUtility.LogError("invalid value");
			}
			this.numGridsX = numGridsX;
			this.numGridsY = numGridsY;

			this.floorFurnitureID = new int[numGridsX + 1, numGridsY + 1];
		}

		public int NumGridsX
		{
			get { return this.numGridsX; }
		}

		public int NumGridsY
		{
			get { return this.numGridsY; }
		}

		public void SetServingTable(MapSystem.Furniture furniture)
		{
			ServingTableCell cell = (ServingTableCell)furniture.Cells[0];
			// ID 1 maps to slot 0. An ID outside 1..length throws IndexOutOfRangeException, and a
			// duplicate is logged and then overwritten.
			int index = cell.ServingTableID - 1;
			if (servingTables[index] != null)
			{
				DebugUtility.LogError("servingTableID " + cell.ServingTableID + " already used.");
			}
			servingTables[index] = new ServingTable(furniture);
		}

		public ServingTable[] ServingTables { get { return this.servingTables; } }

		private List<Furniture> furnitures = new List<Furniture>();
		/// <summary>
		/// LayoutData never adds to this list itself; callers fill it through the returned
		/// reference.
		/// </summary>
		public List<Furniture> Furnitures { get { return this.furnitures; } }

		public int[,] FloorFurnitureID { get { return this.floorFurnitureID; } }

		public void FillFloor(int furnitureID)
		{
			for (int j = 0; j < numGridsY; j++)
			{
				for (int i = 0; i < numGridsX; i++)
				{
					floorFurnitureID[1 + i, 1 + j] = furnitureID;
				}
			}
		}

		public void FillWall(int furnitureID)
		{
			// Fills the wall border [1..numGridsX, 0] and [0, 1..numGridsY]; the corner [0,0]
			// stays 0.
			for (int j = 0; j < numGridsX; j++)
			{
				floorFurnitureID[1 + j, 0] = furnitureID;
			}
			for (int j = 0; j < numGridsY; j++)
			{
				floorFurnitureID[0, 1 + j] = furnitureID;
			}
		}

		public IEnumerable<int> GetFurnitureIDs()
		{
			HashSet<int> ids = new HashSet<int>();
			{
				foreach (int id in floorFurnitureID)
				{
					ids.Add(id);
				}
			}
			// Removing 0 here drops empty floor cells, so any 0 caught by the check below can only
			// come from a furniture or serving table id.
			ids.Remove(0);

			foreach (Furniture furniture in furnitures)
			{
				ids.Add(furniture.FurnitureID);
			}

			foreach (ServingTable servingTable in servingTables)
			{
				if (servingTable == null)
				{
					continue;
				}
				ids.Add(servingTable.FurnitureID);
			}

			if (ids.Contains(0))
			{
				DebugUtility.LogError("contains 0");
			}

			return ids;
		}

		public IEnumerable<int> GetRecipeIDs()
		{
			HashSet<int> ids = new HashSet<int>();
			foreach (ServingTable servingTable in servingTables)
			{
				if (servingTable == null)
				{
					continue;
				}
				int recipeID = servingTable.RecipeID;
				// Empty tables carry recipe 0; skipping them keeps 0 out of the result.
				if (recipeID == 0)
				{
					continue;
				}
				ids.Add(recipeID);
			}

			if (ids.Contains(0))
			{
				DebugUtility.LogError("contains 0");
			}
			return ids;
		}
	}
}
