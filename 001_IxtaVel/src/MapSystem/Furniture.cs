using System;
using UnityEngine;

namespace MapSystem
{
	/// <summary>
	/// A piece placed (or to be placed) on the map: its catalogue data, its cells, its origin cell
	/// and rotation. Not the layout record LayoutData.Furniture.
	/// </summary>
	public abstract class Furniture
	{
		static Action<string> sePlayer;

		protected readonly FurnitureData data;
		protected FurnitureCell[] cells;
		protected IntVector2 position;
		int rotation;

		protected Furniture(FurnitureData data)
		{
			this.data = data;
			this.position = new IntVector2(0, 0);
		}

		/// <summary>
		/// Plays a sound by name; set by IsometricMap.SePlayer.
		/// </summary>
		public static Action<string> SePlayer
		{
			get{ return sePlayer; }
			set{ sePlayer = value; }
		}

		/// <summary>
		/// Model pieces get ModelFurniture (DoorFurniture for doors), billboards TextureFurniture;
		/// floors and walls are no pieces and give null.
		/// </summary>
		public static Furniture Create(FurnitureData data)
		{
			if(data == null){
				DebugUtility.LogError("data is null.");
				return null;
			}
			if(data.Type == FurnitureType.None || Utility.HasAnyFlag(data.Type, FurnitureType.Floor | FurnitureType.Wall)){
				DebugUtility.LogError("floor or wall is not a furniture.");
				return null;
			}
			switch(data.RenderType){
			case FurnitureRenderType.Model:
				return ModelFurniture.Create(data);
			case FurnitureRenderType.Texture:
				return new TextureFurniture(data);
			default:
				DebugUtility.LogError("invalid render type.");
				return null;
			}
		}

		public FurnitureData Data { get { return data; } }

		public FurnitureCell[] Cells { get { return cells; } }

		public virtual int X
		{
			get{ return position.x; }
			set{ position.x = value; }
		}

		public virtual int Y
		{
			get{ return position.y; }
			set{ position.y = value; }
		}

		/// <summary>
		/// 0 to 3, quarter turns.
		/// </summary>
		public virtual int Rotation
		{
			get{ return rotation; }
			set{
				if(data.Rotatable){
					rotation = value % 4;
				}
			}
		}

		public abstract bool Visibility { get; set; }

		/// <summary>
		/// Sound names of a piece start with this.
		/// </summary>
		protected string BaseSeName
		{
			get{ return "SE_KAGU_" + data.FurnitureID; }
		}

		protected static void PlaySe(string name)
		{
			if(sePlayer != null){
				sePlayer(name);
			}
		}

		public virtual void Destroy()
		{
		}

		/// <summary>
		/// Copy shown under the finger while the piece is moved; null when the piece has none.
		/// </summary>
		public virtual GameObject CreateGameObjectForGrabbingFurniture()
		{
			return null;
		}

		public virtual void ResetAnimation()
		{
		}

		public virtual void OnSit()
		{
		}

		public virtual void OnTapped()
		{
			PlaySe(BaseSeName);
		}
	}
}
