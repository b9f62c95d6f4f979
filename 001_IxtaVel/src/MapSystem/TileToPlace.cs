using UnityEngine;

namespace MapSystem
{
	/// <summary>
	/// A floor or wall tile in hand: a translucent tile follows the finger; dropped on the map it
	/// is done and paints that cell.
	/// </summary>
	public abstract class TileToPlace: IItemToPlace, IItemToPlaceInternal
	{
		protected readonly FurnitureData data;
		/// <summary>
		/// NumGridsX, NumGridsY of the map.
		/// </summary>
		protected readonly IntVector2 mapSize;
		IntVector2 position;
		ItemToPlaceState state = ItemToPlaceState.Dragging;
		GameObject view;

		protected TileToPlace(FurnitureData data, Vector2 screenPoint, IntVector2 mapSize, GameObject view)
		{
			this.data = data;
			this.mapSize = mapSize;
			this.view = view;
			Drag(screenPoint);
		}

		public ItemToPlaceState State { get { return state; } }

		public Furniture Furniture { get { return null; } }

		public int Rotation
		{
			get{ return 0; }
			set{}
		}

		protected IntVector2 Position { get { return position; } }

		/// <summary>
		/// The cell the tile goes to for a map cell.
		/// </summary>
		protected abstract IntVector2 Snap(IntVector2 position);

		/// <summary>
		/// Where the tile's mesh goes for its cell.
		/// </summary>
		protected abstract void PlaceView(Transform transform, IntVector2 position);

		void MoveTo(IntVector2 position)
		{
			this.position = Snap(position);
			if(view != null){
				PlaceView(view.transform, this.position);
			}
		}

		public void Drag(Vector2 screenPoint)
		{
			if(state != ItemToPlaceState.Dragging){
				return;
			}
			MoveTo(Map.ScreenPointToMap(screenPoint));
		}

		public void Drop()
		{
			if(state != ItemToPlaceState.Dragging){
				return;
			}
			state = ItemToPlaceState.Finished;
		}

		public void DropWithPosition(IntVector2 position)
		{
			MoveTo(position);
			Drop();
		}

		public bool Touched(Vector2 screenPoint)
		{
			return Snap(Map.ScreenPointToMap(screenPoint)) == position;
		}

		public bool Grab(Vector2 screenPoint)
		{
			if(!Touched(screenPoint)){
				return false;
			}
			state = ItemToPlaceState.Dragging;
			return true;
		}

		public abstract bool Placeable { get; }

		public bool Restorable { get { return false; } }

		public void Restore()
		{
			DebugUtility.LogError("not restorable.");
		}

		public abstract void Place(Map map);

		public void Store(Map map)
		{
			state = ItemToPlaceState.Finished;
		}

		public void Destroy()
		{
			if(view != null){
				Object.Destroy(view);
				view = null;
			}
		}
	}
}
