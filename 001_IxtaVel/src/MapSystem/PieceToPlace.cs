using System.Linq;
using UnityEngine;

namespace MapSystem
{
	/// <summary>
	/// A piece in hand: the piece itself stays hidden and off the map while a copy and a grid
	/// marker (green where it fits, red where not) follow the finger.
	/// </summary>
	public abstract class PieceToPlace: IItemToPlace, IItemToPlaceInternal
	{
		protected readonly Furniture furniture;
		protected readonly Map map;
		/// <summary>
		/// Where it was taken from the map; null for a piece out of the storage.
		/// </summary>
		readonly LayoutData.Furniture origin;
		ItemToPlaceState state = ItemToPlaceState.Dragging;
		/// <summary>
		/// Origin cell minus the cell under the finger, kept while dragging.
		/// </summary>
		IntVector2 grabOffset;
		GameObject grabbing;
		GameObject marker;

		protected PieceToPlace(Furniture furniture, Vector2 screenPoint, Map map, bool moving, bool correct)
		{
			this.furniture = furniture;
			this.map = map;
			this.origin = moving ? new LayoutData.Furniture(furniture) : null;

			grabbing = furniture.Data.RenderType == FurnitureRenderType.Texture
				? MovingTextureFurniture.Create(furniture.Data, map.TextureDictionary)
				: furniture.CreateGameObjectForGrabbingFurniture();
			marker = OnWall ? GridMarker.CreateWallMarker(furniture.Data) : GridMarker.CreateFloorMarker(furniture.Data);

			if(moving && correct){
				grabOffset = new IntVector2(furniture.X, furniture.Y) - Map.ScreenPointToMap(screenPoint);
			}
			Drag(screenPoint);
		}

		bool OnWall
		{
			get{ return Utility.HasAnyFlag(furniture.Data.Type, FurnitureType.Door | FurnitureType.WallDecoration); }
		}

		public int FurnitureID { get { return furniture.Data.FurnitureID; } }

		public ItemToPlaceState State { get { return state; } }

		public Furniture Furniture { get { return furniture; } }

		public int Rotation
		{
			get{ return furniture.Rotation; }
			set{
				furniture.Rotation = value;
				UpdateView();
			}
		}

		/// <summary>
		/// Pieces hung on a wall go onto the wall nearest the cell.
		/// </summary>
		IntVector2 Snap(IntVector2 position)
		{
			if(!OnWall){
				return position;
			}
			if(position.x < 0 && position.y < 0){
				return new IntVector2(-1, 0);
			}
			if(position.x < 0 || (position.y >= 0 && position.x <= position.y)){
				return new IntVector2(-1, position.y);
			}
			return new IntVector2(position.x, -1);
		}

		void MoveTo(IntVector2 position)
		{
			position = Snap(position);
			furniture.X = position.x;
			furniture.Y = position.y;
			UpdateView();
		}

		public void Drag(Vector2 screenPoint)
		{
			if(state != ItemToPlaceState.Dragging){
				return;
			}
			MoveTo(Map.ScreenPointToMap(screenPoint) + grabOffset);
		}

		public void Drop()
		{
			if(state != ItemToPlaceState.Dragging){
				return;
			}
			state = ItemToPlaceState.Dropped;
		}

		public void DropWithPosition(IntVector2 position)
		{
			MoveTo(position);
			Drop();
		}

		public bool Touched(Vector2 screenPoint)
		{
			var position = Snap(Map.ScreenPointToMap(screenPoint));
			return Map.GetCellPositions(furniture.Data, furniture.X, furniture.Y, furniture.Rotation).Contains(position);
		}

		public bool Grab(Vector2 screenPoint)
		{
			if(!Touched(screenPoint)){
				return false;
			}
			grabOffset = new IntVector2(furniture.X, furniture.Y) - Map.ScreenPointToMap(screenPoint);
			state = ItemToPlaceState.Dragging;
			return true;
		}

		public bool Placeable
		{
			get{ return !map.OverlapTestMapFurniture(furniture.Data, furniture.X, furniture.Y, furniture.Rotation); }
		}

		public bool Restorable
		{
			get{ return origin != null && !map.OverlapTestMapFurniture(furniture.Data, origin.X, origin.Y, origin.Rotation); }
		}

		public void Restore()
		{
			if(origin == null){
				DebugUtility.LogError("not restorable.");
				return;
			}
			furniture.Rotation = origin.Rotation;
			MoveTo(new IntVector2(origin.X, origin.Y));
		}

		public virtual void Place(Map map)
		{
			PutOn(map, 0);
		}

		/// <summary>
		/// Puts the piece on the map; one that does not fit there after all is dropped.
		/// </summary>
		protected bool PutOn(Map map, int servingTableID)
		{
			state = ItemToPlaceState.Finished;
			if(!map.AddFurniture(furniture, servingTableID)){
				furniture.Destroy();
				return false;
			}
			return true;
		}

		public virtual void Store(Map map)
		{
			furniture.Destroy();
			state = ItemToPlaceState.Finished;
		}

		public void Destroy()
		{
			if(grabbing != null){
				Object.Destroy(grabbing);
				grabbing = null;
			}
			if(marker != null){
				Object.Destroy(marker);
				marker = null;
			}
		}

		/// <summary>
		/// Puts the copy and the marker over the cells, turned about the origin cell.
		/// </summary>
		void UpdateView()
		{
			var data = furniture.Data;
			var rotation = Quaternion.AngleAxis(90 * furniture.Rotation, Vector3.up);
			var cellCenter = new Vector3(0.5f, 0.0f, 0.5f);
			var origin = new Vector3(Mathf.Max(furniture.Y, 0), 0.0f, Mathf.Max(furniture.X, 0));
			if(grabbing != null){
				var height = data.Type == FurnitureType.WallDecoration && data.RenderType == FurnitureRenderType.Model ? data.WallDecorationPositionY : 0.0f;
				var offset = data.RenderType == FurnitureRenderType.Model ? data.ModelFurniture.GetModelOffset(furniture.Rotation) : Vector3.zero;
				grabbing.transform.position = origin + height * Vector3.up + offset;
				grabbing.transform.rotation = rotation;
			}
			if(marker != null){
				var gridMarker = marker.GetComponent<GridMarker>();
				if(OnWall){
					marker.transform.localPosition = origin;
					gridMarker.UpdateWallRotation();
				}
				else{
					marker.transform.localPosition = origin + cellCenter - rotation * cellCenter;
					marker.transform.localRotation = rotation;
				}
				gridMarker.Placeable = Placeable;
			}
		}
	}
}
