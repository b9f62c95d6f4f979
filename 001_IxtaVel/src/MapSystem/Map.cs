using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MapSystem
{
	/// <summary>
	/// The restaurant floor: a grid of NumGridsX by NumGridsY floor cells with a wall row along
	/// x = -1 and y = -1, the pieces placed on it, the food on serving and dining tables, and
	/// undo/redo of the layout edits.
	/// Grid x is world Z and grid y is world X; cell (x, y) covers world [y, y+1] by [x, x+1].
	/// </summary>
	public class Map
	{
		public const float WallHeight = 2.5f;
		public const float DoorHeight = 2.0f;

		/// <summary>
		/// Food taken off a serving table that is being moved, to put back where it lands.
		/// </summary>
		public class ServingTableData
		{
			readonly int servingTableID;
			readonly int recipeID;
			readonly int numServings;

			public ServingTableData(int servingTableID, int recipeID, int numServings)
			{
				this.servingTableID = servingTableID;
				this.recipeID = recipeID;
				this.numServings = numServings;
			}

			public int ServingTableID { get { return servingTableID; } }
			public int RecipeID { get { return recipeID; } }
			public int NumServings { get { return numServings; } }
		}

		/// <summary>
		/// What a serving table held when its food was thrown away.
		/// </summary>
		class DiscardedFood: IServingTable
		{
			public DiscardedFood(IServingTable table)
				: this(table.ServingTableID, table.RecipeID, table.NumServings, table.FurnitureData)
			{
			}

			public DiscardedFood(int servingTableID, int recipeID, int numServings, FurnitureData furnitureData)
			{
				ServingTableID = servingTableID;
				RecipeID = recipeID;
				NumServings = numServings;
				FurnitureData = furnitureData;
			}

			public int ServingTableID { get; private set; }
			public int RecipeID { get; private set; }
			public int NumServings { get; private set; }
			public FurnitureData FurnitureData { get; private set; }
		}

		class LoadResult: ILoadResult
		{
			readonly Func<bool> isCompleted;

			public LoadResult(Func<bool> isCompleted)
			{
				this.isCompleted = isCompleted;
			}

			public bool IsCompleted { get { return isCompleted(); } }
		}

		/// <summary>
		/// One undo step; steps with the same id are undone and redone together.
		/// </summary>
		class Command
		{
			public int id;
			public Action undo;
			public Action redo;
		}

		readonly TextureDictionary textureDictionary;
		readonly TextureDictionary floorTextureDictionary;
		readonly TextureDictionary wallTextureDictionary;
		readonly ResourceDictionary modelDictionary;
		readonly FurnitureDictionary furnitureDictionary;
		readonly FoodDictionary foodDictionary;
		readonly ServingTableManager servingTableManager = new ServingTableManager();

		int numGridsX;
		int numGridsY;
		/// <summary>
		/// [x + 1, y + 1]; row and column 0 are the walls, as in LayoutData.
		/// </summary>
		MapCell[,] mapCells = new MapCell[1, 1];
		readonly List<Furniture> furnitures = new List<Furniture>();
		readonly Queue<IServingTable> discardedFoods = new Queue<IServingTable>();
		readonly Dictionary<FurnitureCell, GameObject> moneys = new Dictionary<FurnitureCell, GameObject>();

		readonly Stack<Command> undoCommands = new Stack<Command>();
		readonly Stack<Command> redoCommands = new Stack<Command>();
		/// <summary>
		/// Where a piece was when it was taken off the map, until it is put down or stored.
		/// </summary>
		readonly Dictionary<Furniture, LayoutData.Furniture> takenFrom = new Dictionary<Furniture, LayoutData.Furniture>();

		public Map(ResourceDictionary.ILoader loader)
		{
			textureDictionary = new TextureDictionary(loader);
			floorTextureDictionary = new TextureDictionary(loader);
			wallTextureDictionary = new TextureDictionary(loader);
			modelDictionary = new ResourceDictionary(loader, typeof(GameObject));
			furnitureDictionary = new FurnitureDictionary(textureDictionary, floorTextureDictionary, wallTextureDictionary, modelDictionary);
			foodDictionary = new FoodDictionary(textureDictionary);
			mapCells[0, 0] = new MapCell();
		}

		public event Action OnFloorChange;
		public event Action OnWallChange;
		public event Action OnMapChange;

		public TextureDictionary TextureDictionary { get { return textureDictionary; } }
		public TextureDictionary FloorTextureDictionary { get { return floorTextureDictionary; } }
		public TextureDictionary WallTextureDictionary { get { return wallTextureDictionary; } }
		public FurnitureDictionary FurnitureDictionary { get { return furnitureDictionary; } }
		public FoodDictionary FoodDictionary { get { return foodDictionary; } }

		public int NumGridsX { get { return numGridsX; } }
		public int NumGridsY { get { return numGridsY; } }

		public IEnumerable<Furniture> Furnitures { get { return furnitures; } }

		#region Grid

		/// <summary>
		/// Map cell under a screen point (it may lie outside the map: the walls give -1 and less).
		/// </summary>
		public static IntVector2 ScreenPointToMap(Vector2 screenPoint)
		{
			var p = Utility.IntersectionZXPlane(Camera.main.ScreenPointToRay(screenPoint));
			return new IntVector2(Mathf.FloorToInt(p.z), Mathf.FloorToInt(p.x));
		}

		bool IsFloor(int x, int y)
		{
			return 0 <= x && x < numGridsX && 0 <= y && y < numGridsY;
		}

		bool IsWall(int x, int y)
		{
			return (x == -1 && 0 <= y && y < numGridsY) || (y == -1 && 0 <= x && x < numGridsX);
		}

		/// <summary>
		/// null outside the floor and the walls.
		/// </summary>
		public MapCell GetMapCell(int x, int y)
		{
			if(!IsFloor(x, y) && !IsWall(x, y)){
				return null;
			}
			return mapCells[x + 1, y + 1];
		}

		public FurnitureCell GetFurnitureCell(int x, int y)
		{
			var cell = GetMapCell(x, y);
			return cell == null ? null : cell.FurnitureCell;
		}

		public FurnitureCell GetFurnitureCell(Vector2 screenPoint, out int mapX, out int mapY)
		{
			var position = ScreenPointToMap(screenPoint);
			mapX = position.x;
			mapY = position.y;
			return GetFurnitureCell(mapX, mapY);
		}

		public FurnitureCell GetFurnitureCell(Vector2 screenPoint)
		{
			int x, y;
			return GetFurnitureCell(screenPoint, out x, out y);
		}

		void Resize(int newNumGridsX, int newNumGridsY)
		{
			var newCells = new MapCell[newNumGridsX + 1, newNumGridsY + 1];
			for(var i=0; i<=newNumGridsX; ++i){
				for(var j=0; j<=newNumGridsY; ++j){
					newCells[i, j] = (i <= numGridsX && j <= numGridsY) ? mapCells[i, j] : new MapCell();
				}
			}
			mapCells = newCells;
			numGridsX = newNumGridsX;
			numGridsY = newNumGridsY;
		}

		#endregion

		#region Floor and Wall

		public FurnitureData GetFloor(int x, int y)
		{
			return IsFloor(x, y) ? mapCells[x + 1, y + 1].FloorWallData : null;
		}

		public FurnitureData GetWall(int x, int y)
		{
			return IsWall(x, y) ? mapCells[x + 1, y + 1].FloorWallData : null;
		}

		public IEnumerable<FurnitureData> GetAllFloorData()
		{
			for(var x=0; x<numGridsX; ++x){
				for(var y=0; y<numGridsY; ++y){
					var data = GetFloor(x, y);
					if(data != null){
						yield return data;
					}
				}
			}
		}

		public IEnumerable<FurnitureData> GetAllWallData()
		{
			foreach(var position in WallPositions()){
				var data = GetWall(position.x, position.y);
				if(data != null){
					yield return data;
				}
			}
		}

		IEnumerable<IntVector2> FloorPositions()
		{
			for(var x=0; x<numGridsX; ++x){
				for(var y=0; y<numGridsY; ++y){
					yield return new IntVector2(x, y);
				}
			}
		}

		IEnumerable<IntVector2> WallPositions()
		{
			for(var x=0; x<numGridsX; ++x){
				yield return new IntVector2(x, -1);
			}
			for(var y=0; y<numGridsY; ++y){
				yield return new IntVector2(-1, y);
			}
		}

		public void SetFloor(int x, int y, int furnitureID)
		{
			SetFloorWall(new[]{ new IntVector2(x, y) }, furnitureID, FurnitureType.Floor);
		}

		public void SetWall(int x, int y, int furnitureID)
		{
			SetFloorWall(new[]{ new IntVector2(x, y) }, furnitureID, FurnitureType.Wall);
		}

		public void FillFloor(int furnitureID)
		{
			SetFloorWall(FloorPositions().ToArray(), furnitureID, FurnitureType.Floor);
		}

		public void FillWall(int furnitureID)
		{
			SetFloorWall(WallPositions().ToArray(), furnitureID, FurnitureType.Wall);
		}

		/// <summary>
		/// Sets the floor or wall of the cells, as one undo step.
		/// </summary>
		void SetFloorWall(IntVector2[] positions, int furnitureID, FurnitureType type)
		{
			var data = furnitureDictionary[furnitureID];
			if(data == null || data.Type != type){
				DebugUtility.LogError("invalid " + type + " id " + furnitureID);
				return;
			}
			var isFloor = type == FurnitureType.Floor;
			positions = positions.Where(p => isFloor ? IsFloor(p.x, p.y) : IsWall(p.x, p.y)).ToArray();
			if(!positions.Any()){
				DebugUtility.LogError("out of the map.");
				return;
			}
			var oldIDs = positions.Select(p => FloorWallID(p.x, p.y)).ToArray();
			PushCommand(
				() => { for(var i=0; i<positions.Length; ++i){ SetFloorWallData(positions[i], oldIDs[i]); } RaiseFloorWallChange(type); },
				() => { foreach(var p in positions){ SetFloorWallData(p, furnitureID); } RaiseFloorWallChange(type); });
			foreach(var p in positions){
				SetFloorWallData(p, furnitureID);
			}
			RaiseFloorWallChange(type);
		}

		int FloorWallID(int x, int y)
		{
			var data = mapCells[x + 1, y + 1].FloorWallData;
			return data == null ? 0 : data.FurnitureID;
		}

		void SetFloorWallData(IntVector2 position, int furnitureID)
		{
			mapCells[position.x + 1, position.y + 1].FloorWallData = furnitureID == 0 ? null : furnitureDictionary[furnitureID];
		}

		void RaiseFloorWallChange(FurnitureType type)
		{
			var handler = type == FurnitureType.Floor ? OnFloorChange : OnWallChange;
			if(handler != null){
				handler();
			}
		}

		void RaiseMapChange()
		{
			if(OnMapChange != null){
				OnMapChange();
			}
		}

		/// <summary>
		/// Wall cell under a screen point: where the ray first meets the inner face of a wall.
		/// </summary>
		bool ScreenPointToWall(Vector2 screenPoint, out IntVector2 position)
		{
			var ray = Camera.main.ScreenPointToRay(screenPoint);
			var nearest = float.MaxValue;
			position = new IntVector2(0, 0);
			// wall along x = -1: its face is the plane world z = 0
			if(ray.direction.z != 0.0f){
				var t = -ray.origin.z / ray.direction.z;
				var p = ray.origin + t * ray.direction;
				if(t > 0.0f && 0.0f <= p.y && p.y <= WallHeight && 0.0f <= p.x && p.x < numGridsY){
					nearest = t;
					position = new IntVector2(-1, Mathf.FloorToInt(p.x));
				}
			}
			// wall along y = -1: the plane world x = 0
			if(ray.direction.x != 0.0f){
				var t = -ray.origin.x / ray.direction.x;
				var p = ray.origin + t * ray.direction;
				if(t > 0.0f && t < nearest && 0.0f <= p.y && p.y <= WallHeight && 0.0f <= p.z && p.z < numGridsX){
					nearest = t;
					position = new IntVector2(Mathf.FloorToInt(p.z), -1);
				}
			}
			return nearest != float.MaxValue;
		}

		public FurnitureData GetWallFromScreen(Vector2 screenPoint)
		{
			IntVector2 position;
			return ScreenPointToWall(screenPoint, out position) ? GetWall(position.x, position.y) : null;
		}

		/// <summary>
		/// The wall decoration under a screen point, or null.
		/// </summary>
		public FurnitureData GetWallDecorationFromScreen(Vector2 screenPoint)
		{
			IntVector2 position;
			if(!ScreenPointToWall(screenPoint, out position)){
				return null;
			}
			var cell = GetFurnitureCell(position.x, position.y);
			return (cell != null && cell.Parent.Data.Type == FurnitureType.WallDecoration) ? cell.Parent.Data : null;
		}

		#endregion

		#region Furnitures

		/// <summary>
		/// Cells a piece covers with its origin at (x, y), in the order of its Cells.
		/// </summary>
		internal static IEnumerable<IntVector2> GetCellPositions(FurnitureData data, int x, int y, int rotation)
		{
			var sizeX = data.IsOneGrid ? 1 : data.SizeX;
			var sizeY = data.IsOneGrid ? 1 : data.SizeY;
			for(var j=0; j<sizeY; ++j){
				for(var i=0; i<sizeX; ++i){
					yield return new IntVector2(x, y) + FurnitureRectangle.RotateCell(i, j, rotation);
				}
			}
		}

		/// <summary>
		/// Rotation a piece has at (x, y): doors and wall decorations face the wall they hang on.
		/// </summary>
		static int GetRotation(FurnitureData data, int y, int rotation)
		{
			if(Utility.HasAnyFlag(data.Type, FurnitureType.Door | FurnitureType.WallDecoration)){
				return y != -1 ? 0 : 1;
			}
			return data.Rotatable ? rotation : 0;
		}

		/// <summary>
		/// True when the piece can not stand at (x, y): a cell is off its ground (the floor, or one
		/// wall for doors and wall decorations) or taken by another piece.
		/// </summary>
		public bool OverlapTestMapFurniture(FurnitureData data, int x, int y, int rotation)
		{
			var onWall = Utility.HasAnyFlag(data.Type, FurnitureType.Door | FurnitureType.WallDecoration);
			if(onWall && (x == -1) == (y == -1)){
				return true;
			}
			foreach(var p in GetCellPositions(data, x, y, GetRotation(data, y, rotation))){
				if(onWall ? !(IsWall(p.x, p.y) && (p.x == -1) == (x == -1)) : !IsFloor(p.x, p.y)){
					return true;
				}
				if(mapCells[p.x + 1, p.y + 1].FurnitureCell != null){
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Whether one more of the piece may be placed: serving table cells are limited by the IDs.
		/// </summary>
		public bool IsFurnitureAddable(int furnitureID)
		{
			var data = furnitureDictionary[furnitureID];
			if(data == null){
				return false;
			}
			if(data.Type == FurnitureType.ServingTable){
				return servingTableManager.ServingTables.Count() + data.SizeX * data.SizeY <= ServingTableManager.MaxServingTableCells;
			}
			return true;
		}

		public int GetNumFurnitures(int furnitureID)
		{
			var num = furnitures.Count(furniture => furniture.Data.FurnitureID == furnitureID);
			num += GetAllFloorData().Count(data => data.FurnitureID == furnitureID);
			num += GetAllWallData().Count(data => data.FurnitureID == furnitureID);
			return num;
		}

		/// <summary>
		/// IDs of the pieces, floors and walls of the types placed on the map.
		/// </summary>
		public int[] GetFurnitureIDs(FurnitureType furnitureType)
		{
			var datas = furnitures.Select(furniture => furniture.Data)
				.Concat(GetAllFloorData())
				.Concat(GetAllWallData());
			return datas.Where(data => Utility.HasAnyFlag(data.Type, furnitureType))
				.Select(data => data.FurnitureID)
				.Distinct()
				.ToArray();
		}

		void PutOnGrid(Furniture furniture)
		{
			var positions = GetCellPositions(furniture.Data, furniture.X, furniture.Y, furniture.Rotation).ToArray();
			for(var i=0; i<positions.Length && i<furniture.Cells.Length; ++i){
				var cell = furniture.Cells[i];
				cell.Position = positions[i];
				mapCells[positions[i].x + 1, positions[i].y + 1].FurnitureCell = cell;
			}
			furnitures.Add(furniture);
			furniture.Visibility = true;
		}

		void TakeOffGrid(Furniture furniture)
		{
			foreach(var cell in furniture.Cells){
				var mapCell = GetMapCell(cell.Position.x, cell.Position.y);
				if(mapCell != null && mapCell.FurnitureCell == cell){
					mapCell.FurnitureCell = null;
				}
				cell.Position = new IntVector2(-1, -1);
			}
			furnitures.Remove(furniture);
		}

		/// <summary>
		/// Puts the piece at its X, Y and Rotation; its serving table cells get IDs. Refused where
		/// it overlaps.
		/// </summary>
		public void AddFurniture(Furniture furniture)
		{
			AddFurniture(furniture, 0);
		}

		/// <summary>
		/// servingTableID: the ID its (first) serving table cell should keep, 0 for any.
		/// </summary>
		internal bool AddFurniture(Furniture furniture, int servingTableID)
		{
			if(furnitures.Contains(furniture)){
				DebugUtility.LogError("already on the map.");
				return false;
			}
			if(OverlapTestMapFurniture(furniture.Data, furniture.X, furniture.Y, furniture.Rotation)){
				DebugUtility.LogError("can not place " + furniture.Data.FurnitureID + " at (" + furniture.X + ", " + furniture.Y + ")");
				return false;
			}
			PutOnGrid(furniture);
			foreach(var cell in furniture.Cells.OfType<ServingTableCell>()){
				servingTableManager.Add(cell, servingTableID);
				servingTableID = 0;
			}

			var to = new LayoutData.Furniture(furniture);
			LayoutData.Furniture from;
			if(takenFrom.TryGetValue(furniture, out from)){
				takenFrom.Remove(furniture);
			}
			if(from == null || !SamePlace(from, to)){
				PushCommand(() => MovePiece(to, from), () => MovePiece(from, to));
			}
			RaiseMapChange();
			return true;
		}

		/// <summary>
		/// Takes the piece off the map (into the hand); food left on its serving tables is thrown
		/// away.
		/// </summary>
		public void RemoveFurniture(Furniture furniture)
		{
			if(!furnitures.Contains(furniture)){
				DebugUtility.LogError("not on the map.");
				return;
			}
			if(!IsUndoRedo){
				takenFrom[furniture] = new LayoutData.Furniture(furniture);
			}
			UnregisterServingTables(furniture, true);
			TakeOffGrid(furniture);
			RaiseMapChange();
		}

		void UnregisterServingTables(Furniture furniture, bool discardFoods)
		{
			foreach(var cell in furniture.Cells.OfType<ServingTableCell>()){
				var table = cell.ServingTable;
				if(table != null && table.RecipeID != 0){
					if(discardFoods){
						discardedFoods.Enqueue(new DiscardedFood(table));
					}
					table.Clear();
				}
				servingTableManager.Remove(cell);
			}
		}

		/// <summary>
		/// Records that a piece taken off the map went to the storage.
		/// </summary>
		public void PushStoreFurniture(Furniture furniture)
		{
			LayoutData.Furniture from;
			if(!takenFrom.TryGetValue(furniture, out from)){
				return;
			}
			takenFrom.Remove(furniture);
			PushCommand(() => MovePiece(null, from), () => MovePiece(from, null));
		}

		static bool SamePlace(LayoutData.Furniture a, LayoutData.Furniture b)
		{
			return a.FurnitureID == b.FurnitureID && a.X == b.X && a.Y == b.Y && a.Rotation == b.Rotation;
		}

		Furniture FindFurniture(LayoutData.Furniture place)
		{
			return furnitures.FirstOrDefault(f => f.Data.FurnitureID == place.FurnitureID && f.X == place.X && f.Y == place.Y);
		}

		/// <summary>
		/// Undo/redo of a piece: moves it from one place to another; a null place is the storage.
		/// A moved serving table keeps its ID and food.
		/// </summary>
		void MovePiece(LayoutData.Furniture from, LayoutData.Furniture to)
		{
			var furniture = from == null ? null : FindFurniture(from);
			if(furniture != null && to != null){
				TakeOffGrid(furniture);
				furniture.Rotation = to.Rotation;
				furniture.X = to.X;
				furniture.Y = to.Y;
				if(OverlapTestMapFurniture(furniture.Data, to.X, to.Y, furniture.Rotation)){
					DebugUtility.LogError("can not move back.");
					UnregisterServingTables(furniture, true);
					furniture.Destroy();
				}
				else{
					PutOnGrid(furniture);
				}
			}
			else if(furniture != null){
				UnregisterServingTables(furniture, true);
				TakeOffGrid(furniture);
				furniture.Destroy();
			}
			else if(to != null){
				CreateFurniture(to, 0);
			}
			RaiseMapChange();
		}

		Furniture CreateFurniture(LayoutData.Furniture place, int servingTableID)
		{
			var furniture = Furniture.Create(furnitureDictionary[place.FurnitureID]);
			if(furniture == null){
				return null;
			}
			furniture.Rotation = place.Rotation;
			furniture.X = place.X;
			furniture.Y = place.Y;
			if(!AddFurniture(furniture, servingTableID)){
				furniture.Destroy();
				return null;
			}
			return furniture;
		}

		/// <summary>
		/// Takes every piece off the map; food on serving tables is thrown away.
		/// </summary>
		public void StoreAllFurnitures()
		{
			foreach(var furniture in furnitures.ToArray()){
				UnregisterServingTables(furniture, true);
				TakeOffGrid(furniture);
				furniture.Destroy();
			}
			ClearUndo();
			RaiseMapChange();
		}

		public void ResetAnimationForAllFurniture()
		{
			foreach(var furniture in furnitures){
				furniture.ResetAnimation();
			}
		}

		#endregion

		#region Picking

		/// <summary>
		/// The cell of the piece seen first under a screen point.
		/// </summary>
		public FurnitureCell PickFurniture(Vector2 screenPoint)
		{
			return PickFurniture(screenPoint, ~FurnitureType.None);
		}

		public FurnitureCell PickFurniture(Vector2 screenPoint, FurnitureType furnitureType)
		{
			var ray = Camera.main.ScreenPointToRay(screenPoint);
			FurnitureCell picked = null;
			var nearest = float.MaxValue;
			foreach(var furniture in furnitures.Where(f => Utility.HasAnyFlag(f.Data.Type, furnitureType))){
				var onWall = Utility.HasAnyFlag(furniture.Data.Type, FurnitureType.Door | FurnitureType.WallDecoration);
				var height = onWall ? WallHeight : furniture.Data.HeightForPicking;
				foreach(var cell in furniture.Cells){
					var p = cell.Position;
					float distance;
					if(IntersectBox(ray, new Vector3(p.y, 0.0f, p.x), new Vector3(p.y + 1, height, p.x + 1), out distance) && distance < nearest){
						nearest = distance;
						picked = cell;
					}
				}
			}
			return picked;
		}

		/// <summary>
		/// Slab test of a ray against an axis-aligned box.
		/// </summary>
		static bool IntersectBox(Ray ray, Vector3 min, Vector3 max, out float distance)
		{
			var tMin = 0.0f;
			var tMax = float.MaxValue;
			for(var axis=0; axis<3; ++axis){
				var o = ray.origin[axis];
				var d = ray.direction[axis];
				if(Mathf.Abs(d) < 1e-6f){
					if(o < min[axis] || o > max[axis]){
						distance = 0.0f;
						return false;
					}
					continue;
				}
				var t1 = (min[axis] - o) / d;
				var t2 = (max[axis] - o) / d;
				tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
				tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
			}
			distance = tMin;
			return tMin <= tMax;
		}

		#endregion

		#region Expand and Contract

		/// <summary>
		/// component 0 is X, 1 is Y.
		/// </summary>
		public bool Contractable(int component)
		{
			return (component == 0 ? numGridsX : numGridsY) > 1;
		}

		/// <summary>
		/// Adds a row at the far edge; its floor and wall are those of the row before it.
		/// </summary>
		public void ExpandMap(int component)
		{
			if(component == 0){
				Resize(numGridsX + 1, numGridsY);
				for(var y=-1; y<numGridsY; ++y){
					mapCells[numGridsX, y + 1].FloorWallData = numGridsX > 1 ? mapCells[numGridsX - 1, y + 1].FloorWallData : null;
				}
			}
			else{
				Resize(numGridsX, numGridsY + 1);
				for(var x=-1; x<numGridsX; ++x){
					mapCells[x + 1, numGridsY].FloorWallData = numGridsY > 1 ? mapCells[x + 1, numGridsY - 1].FloorWallData : null;
				}
			}
			mapCells[0, 0].FloorWallData = null;
			ClearUndo();
			RaiseFloorWallChange(FurnitureType.Floor);
			RaiseFloorWallChange(FurnitureType.Wall);
			RaiseMapChange();
		}

		/// <summary>
		/// Drops the row at the far edge; pieces standing on it go to the storage and the food on
		/// them is thrown away.
		/// </summary>
		public void ContractMap(int component)
		{
			if(!Contractable(component)){
				DebugUtility.LogError("not contractable.");
				return;
			}
			var edge = component == 0 ? numGridsX - 1 : numGridsY - 1;
			var lost = furnitures.Where(f => f.Cells.Any(cell => (component == 0 ? cell.Position.x : cell.Position.y) == edge)).ToArray();
			foreach(var furniture in lost){
				UnregisterServingTables(furniture, true);
				TakeOffGrid(furniture);
				furniture.Destroy();
			}
			if(component == 0){
				Resize(numGridsX - 1, numGridsY);
			}
			else{
				Resize(numGridsX, numGridsY - 1);
			}
			ClearUndo();
			RaiseFloorWallChange(FurnitureType.Floor);
			RaiseFloorWallChange(FurnitureType.Wall);
			RaiseMapChange();
		}

		#endregion

		#region Foods

		public ILoadResult LoadFoodResource(int recipeID)
		{
			var food = foodDictionary[recipeID];
			if(food == null){
				return null;
			}
			return new LoadResult(() => textureDictionary.LoadFinished);
		}

		/// <summary>
		/// Puts servings of a recipe on the serving table of that ID (0: the table already holding
		/// the recipe, else the first empty one) up to its capacity; returns how many went on.
		/// </summary>
		public int AddFoods(int recipeID, int numServings, int servingTableID)
		{
			var foodData = foodDictionary[recipeID];
			if(foodData == null || numServings <= 0){
				return 0;
			}
			ServingTableManager.ServingTable table;
			if(servingTableID != 0){
				table = servingTableManager.GetByID(servingTableID);
				if(table == null || (table.RecipeID != 0 && table.RecipeID != recipeID)){
					DebugUtility.LogError("serving table " + servingTableID + " can not take recipe " + recipeID);
					return 0;
				}
			}
			else{
				table = servingTableManager.GetByRecipeID(recipeID) ?? servingTableManager.PeekUnserved();
				if(table == null){
					return 0;
				}
			}
			var added = Mathf.Min(numServings, table.FurnitureData.MaxServingsPerServingTableCell - table.NumServings);
			if(added <= 0){
				return 0;
			}
			table.SetFood(table.Food ?? new Food(foodData), table.NumServings + added);
			return added;
		}

		/// <summary>
		/// Throws the food of the cell's serving table away (DequeueDiscardedFood gives it).
		/// </summary>
		public bool ClearFoodsOnServingTable(FurnitureCell furnitureCell)
		{
			var cell = furnitureCell as ServingTableCell;
			var table = cell == null ? null : cell.ServingTable;
			if(table == null || table.RecipeID == 0){
				return false;
			}
			discardedFoods.Enqueue(new DiscardedFood(table));
			table.Clear();
			return true;
		}

		/// <summary>
		/// Takes the food off without throwing it away (it moves with the table).
		/// </summary>
		public void ForceClearFoods(ServingTableManager.ServingTable servingTable)
		{
			servingTable.Clear();
		}

		public IServingTable GetServingTable(FurnitureCell furnitureCell)
		{
			var cell = furnitureCell as ServingTableCell;
			return cell == null ? null : cell.ServingTable;
		}

		public IServingTable GetServingTableByRecipeID(int recipeID)
		{
			return servingTableManager.GetByRecipeID(recipeID);
		}

		public IServingTable PeekUnservedServingTable()
		{
			return servingTableManager.PeekUnserved();
		}

		/// <summary>
		/// Whether an empty serving table can take that many servings.
		/// </summary>
		public bool ServableUnservedServingTableExists(int numServings)
		{
			return servingTableManager.ServingTables.Any(table => table.RecipeID == 0 && table.FurnitureData.MaxServingsPerServingTableCell >= numServings);
		}

		public void SetNextServingTable(Furniture servingTable)
		{
			foreach(var cell in servingTable.Cells.OfType<ServingTableCell>().Reverse()){
				servingTableManager.SetNext(cell);
			}
		}

		public IEnumerable<int> RecipeIDsOnServingTable
		{
			get{ return servingTableManager.Served.Select(table => table.RecipeID).Distinct(); }
		}

		public IEnumerable<IServingTable> ServedServingTables
		{
			get{ return servingTableManager.Served.Cast<IServingTable>(); }
		}

		/// <summary>
		/// Serves one serving of the recipe from its serving table onto a dining table.
		/// </summary>
		public bool SetFoodOnDiningTable(FurnitureCell diningTableCell, int recipeID)
		{
			if(diningTableCell == null || diningTableCell.Parent.Data.Type != FurnitureType.DiningTable){
				DebugUtility.LogError("not dining table.");
				return false;
			}
			var table = servingTableManager.GetByRecipeID(recipeID);
			if(table == null){
				return false;
			}
			diningTableCell.Food = new Food(table.Food.Data);
			table.NumServings--;
			if(table.NumServings <= 0){
				table.Clear();
			}
			return true;
		}

		public void UnsetFoodOnDiningTable(FurnitureCell diningTableCell)
		{
			diningTableCell.Food = null;
			GameObject money;
			if(moneys.TryGetValue(diningTableCell, out money)){
				UnityEngine.Object.Destroy(money);
				moneys.Remove(diningTableCell);
			}
		}

		public void UnsetFoodsForAllDiningTables()
		{
			foreach(var furniture in furnitures.Where(f => f.Data.Type == FurnitureType.DiningTable)){
				foreach(var cell in furniture.Cells){
					UnsetFoodOnDiningTable(cell);
				}
			}
		}

		/// <summary>
		/// Leaves the payment on a dining table until its food is taken away.
		/// </summary>
		public void CreateMoneyOnTable(FurnitureCell diningTableCell)
		{
			if(moneys.ContainsKey(diningTableCell)){
				return;
			}
			var p = diningTableCell.Position;
			var money = new GameObject("Money");
			money.transform.position = new Vector3(p.y + 0.5f, diningTableCell.Parent.Data.TableHeight, p.x + 0.5f);
			moneys.Add(diningTableCell, money);
		}

		public IServingTable DequeueDiscardedFood()
		{
			return discardedFoods.Count > 0 ? discardedFoods.Dequeue() : null;
		}

		public IServingTable PeekDiscardedFood()
		{
			return discardedFoods.Count > 0 ? discardedFoods.Peek() : null;
		}

		public int DiscardedFoodsCount { get { return discardedFoods.Count; } }

		/// <summary>
		/// Throws away food that was carried off its serving table.
		/// </summary>
		internal void DiscardFood(ServingTableData servingTableData, FurnitureData furnitureData)
		{
			discardedFoods.Enqueue(new DiscardedFood(servingTableData.ServingTableID, servingTableData.RecipeID, servingTableData.NumServings, furnitureData));
		}

		public void ClearDiscardedFoods()
		{
			discardedFoods.Clear();
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Starts loading what the layout shows; the result completes when all has loaded.
		/// </summary>
		public ILoadResult LoadResources(LayoutData layoutData)
		{
			foreach(var id in layoutData.GetFurnitureIDs()){
				if(furnitureDictionary[id] == null){
					DebugUtility.LogError("unknown furniture " + id);
				}
			}
			foreach(var recipeID in layoutData.GetRecipeIDs()){
				var food = foodDictionary[recipeID];
			}
			return new LoadResult(() => furnitureDictionary.LoadFinished);
		}

		/// <summary>
		/// Empties the map (size 0).
		/// </summary>
		public void ClearMap(bool isClearDiscardedFoods)
		{
			foreach(var furniture in furnitures.ToArray()){
				UnregisterServingTables(furniture, false);
				TakeOffGrid(furniture);
				furniture.Destroy();
			}
			foreach(var money in moneys.Values){
				UnityEngine.Object.Destroy(money);
			}
			moneys.Clear();
			takenFrom.Clear();
			numGridsX = 0;
			numGridsY = 0;
			mapCells = new MapCell[1, 1];
			mapCells[0, 0] = new MapCell();
			if(isClearDiscardedFoods){
				ClearDiscardedFoods();
			}
			ClearUndo();
			RaiseFloorWallChange(FurnitureType.Floor);
			RaiseFloorWallChange(FurnitureType.Wall);
			RaiseMapChange();
		}

		/// <summary>
		/// Builds the map from a layout; LoadResources must have completed. Pieces that do not fit
		/// are left out with an error.
		/// </summary>
		public void Deserialize(LayoutData layoutData, bool isClearDiscardedFoods)
		{
			ClearMap(isClearDiscardedFoods);
			var wasUndoRedo = IsUndoRedo;
			IsUndoRedo = true;
			Resize(layoutData.NumGridsX, layoutData.NumGridsY);
			for(var i=0; i<=numGridsX; ++i){
				for(var j=0; j<=numGridsY; ++j){
					var id = layoutData.FloorFurnitureID[i, j];
					if(id != 0 && (IsFloor(i - 1, j - 1) || IsWall(i - 1, j - 1))){
						mapCells[i, j].FloorWallData = furnitureDictionary[id];
					}
				}
			}
			foreach(var place in layoutData.Furnitures){
				CreateFurniture(place, 0);
			}
			var servingTables = layoutData.ServingTables;
			for(var i=0; i<servingTables.Length; ++i){
				var place = servingTables[i];
				if(place == null){
					continue;
				}
				var furniture = CreateFurniture(place, i + 1);
				if(furniture != null && place.RecipeID != 0){
					AddFoods(place.RecipeID, place.NumServings, ((ServingTableCell)furniture.Cells[0]).ServingTableID);
				}
			}
			IsUndoRedo = wasUndoRedo;
			ClearUndo();
			RaiseFloorWallChange(FurnitureType.Floor);
			RaiseFloorWallChange(FurnitureType.Wall);
			RaiseMapChange();
		}

		/// <summary>
		/// The layout of the map: serving tables by their ID, the other pieces, floors and walls.
		/// </summary>
		public LayoutData Serialize()
		{
			var layoutData = new LayoutData(numGridsX, numGridsY);
			for(var i=0; i<=numGridsX; ++i){
				for(var j=0; j<=numGridsY; ++j){
					var data = mapCells[i, j].FloorWallData;
					layoutData.FloorFurnitureID[i, j] = data == null ? 0 : data.FurnitureID;
				}
			}
			foreach(var furniture in furnitures){
				if(furniture.Data.Type == FurnitureType.ServingTable){
					layoutData.SetServingTable(furniture);
				}
				else{
					layoutData.Furnitures.Add(new LayoutData.Furniture(furniture));
				}
			}
			return layoutData;
		}

		public void FinalizeMap()
		{
			ClearMap(true);
		}

		#endregion

		#region Undo and Redo

		/// <summary>
		/// Set while undo/redo replays steps, so they are not recorded again.
		/// </summary>
		public bool IsUndoRedo { get; set; }

		/// <summary>
		/// While set, the steps recorded share one CommandId and are undone together.
		/// </summary>
		public bool IsMultiOperation { get; set; }

		/// <summary>
		/// Id of the next step recorded.
		/// </summary>
		public int CommandId { get; set; }

		public bool Undoable { get { return undoCommands.Count > 0; } }
		public bool Redoable { get { return redoCommands.Count > 0; } }

		void PushCommand(Action undo, Action redo)
		{
			if(IsUndoRedo){
				return;
			}
			undoCommands.Push(new Command{ id = CommandId, undo = undo, redo = redo });
			if(!IsMultiOperation){
				++CommandId;
			}
			redoCommands.Clear();
		}

		void Replay(Action step)
		{
			var wasUndoRedo = IsUndoRedo;
			IsUndoRedo = true;
			step();
			IsUndoRedo = wasUndoRedo;
		}

		public void ClearUndo()
		{
			undoCommands.Clear();
			redoCommands.Clear();
		}

		/// <summary>
		/// Undoes one step; true while the next step belongs to the same operation.
		/// </summary>
		public bool Undo()
		{
			if(undoCommands.Count == 0){
				return false;
			}
			var command = undoCommands.Pop();
			Replay(command.undo);
			redoCommands.Push(command);
			return undoCommands.Count > 0 && undoCommands.Peek().id == command.id;
		}

		/// <summary>
		/// Redoes one step; true while the next step belongs to the same operation.
		/// </summary>
		public bool Redo()
		{
			if(redoCommands.Count == 0){
				return false;
			}
			var command = redoCommands.Pop();
			Replay(command.redo);
			undoCommands.Push(command);
			return redoCommands.Count > 0 && redoCommands.Peek().id == command.id;
		}

		#endregion
	}
}
