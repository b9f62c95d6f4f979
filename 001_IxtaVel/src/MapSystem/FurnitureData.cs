/*
 * Wraps a FurnitureInfo record, adds derived values, and resolves render resources once at
 * construction. The constructor copies the type, cooking-table type, render type and height type.
 * It then fills exactly one resource holder: floors and walls get a FloorWallData from their own
 * texture dictionary, and other furniture gets a TextureFurnitureData or a ModelFurnitureData
 * depending on render type. The other holders stay null. Footprint queries use the model's
 * rectangle for models and a one-cell rectangle otherwise. Several properties log when asked about
 * a type they don't apply to, but they still return a value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MapSystem
{
	public class FurnitureData
	{
		readonly FurnitureInfo data;
		FurnitureType type;
		CookingTableType cookingTableType;
		FurnitureRenderType renderType;
		TableHeightType tableHeightType;
		readonly TextureFurnitureData textureFurniture;
		readonly ModelFurnitureData modelFurniture;
		readonly FloorWallData floorWall;

		public FurnitureData(
			FurnitureInfo data,
			TextureDictionary textureDictionary,
			TextureDictionary floorTextureDictionary,
			TextureDictionary wallTextureDictionary,
			ResourceDictionary modelDictionary)
		{
			this.data = data;
			this.type = data.Category;
			this.cookingTableType = data.CookingTableType;
			this.renderType = data.DisplayType;
			this.tableHeightType = data.HeightType;

			// Floors and walls are resolved before render type is checked, so their display type
			// plays no part here.
			if(this.Type == FurnitureType.Floor){
				var textureCrc = GameWork.GetTextureNameCrc(data.TexID);
				floorWall = new FloorWallData(textureCrc, floorTextureDictionary);
			}
			else if(this.Type == FurnitureType.Wall){
				var textureCrc = GameWork.GetTextureNameCrc(data.TexID);
				floorWall = new FloorWallData(textureCrc, wallTextureDictionary);
			}
			else{
				switch(RenderType){
				case FurnitureRenderType.Texture:
					var textureCrc = GameWork.GetTextureNameCrc(data.TexID);
					textureFurniture = new TextureFurnitureData(textureCrc, textureDictionary);
					break;
				case FurnitureRenderType.Model:
					var modelCrc = GameWork.GetModelNameCrc(data.ModelID);
					// Only wall decorations ask for a centered origin in their rectangle.
					modelFurniture = new ModelFurnitureData(modelCrc, this.SizeX, this.SizeY, this.Type==FurnitureType.WallDecoration, modelDictionary);
					break;
				// A None render type sets no holder, so ModelFurniture and TextureFurniture both
				// stay null.
				default:
					DebugUtility.LogError("invalid render type.");
					break;
				}
			}
		}

		// 椅子にsitしたときの高さ.
		static readonly Dictionary<TableHeightType, float> chairHeightData = new Dictionary<TableHeightType, float>{
			{TableHeightType.Middle, 0.0f},
			{TableHeightType.High, 0.2940764f},
		};
		
		public FurnitureType Type{ get { return type; } }
		public int FurnitureID{ get { return data.ID; } }
		/// <summary>
		/// Grid X is the record's depth and grid Y its width.
		/// </summary>
		public int SizeX{ get { return data.Depth; } }
		public int SizeY{ get { return data.Width; } }
		/// <summary>
		/// The stored byte is in tenths, so a height of 12 gives 1.2.
		/// </summary>
		public float HeightForPicking{ get { return data.Height * 0.1f; } }
		public FurnitureRenderType RenderType{ get { return renderType; } }
		public bool ExcludeWallDecoration{ get { return !data.Overlap; } }//置物設置不可
		public bool Thin{ get{ 
				if(Type != FurnitureType.WallDecoration){
					DebugUtility.LogError("Type != WallDecoration");
				}
				return !data.Lug;
			}
		}//lug=noneなら壁にめりこむ。
		/// <summary>
		/// Doors and wall decorations are never rotatable, whatever the record says.
		/// </summary>
		public bool Rotatable{ get { return Utility.HasAnyFlag(Type, FurnitureType.Door | FurnitureType.WallDecoration) ? false : data.Rotate; } }
		public byte ShadowID{ get { return data.Shadow; } }
		public bool CastShadow { get { return ShadowID!=0x63; } }
		/// <summary>
		/// The type and None checks only log, and only in debug builds. A None height still returns
		/// 0.
		/// </summary>
		public float TableHeight{ get { 
				if(Debug.isDebugBuild && !Utility.HasAnyFlag(Type, FurnitureType.DiningTable | FurnitureType.ServingTable | FurnitureType.CookingTable)){
					DebugUtility.LogError("not table type furniture.");
				}
				if(Debug.isDebugBuild && data.HeightType==TableHeightType.None){
					DebugUtility.LogError("heightType == None");
				}
				// The lookup table is rebuilt on every read.
				var tableHeightData = new Dictionary<TableHeightType, float> {
					{TableHeightType.None, 0.0f},
					{TableHeightType.Low, 0.5882353f},
					{TableHeightType.Middle, 0.59411764f},
					{TableHeightType.High, 2.0f/Mathf.Sqrt(6.0f)},//2/Mathf.Sqrt(6)=0.81649658092772603273242802490196
				};
				return tableHeightData[tableHeightType];
			}
		}
		/// <summary>
		/// The chair table has only Middle and High entries. Any other height type logs an error
		/// and returns 0.
		/// </summary>
		public float ChairHeight{ get { 
			if(Debug.isDebugBuild && Type != FurnitureType.Chair){
				DebugUtility.LogError("not chair type furniture.");
			}
			if(!chairHeightData.ContainsKey(tableHeightType)){
				DebugUtility.LogError("invalid chair heightType");
				return 0f;
			}
			else{
				return chairHeightData[tableHeightType];
			}
		} }

		/// <summary>
		/// Low and Middle both place the decoration at 0.8, and High places it at 1.5.
		/// </summary>
		public float WallDecorationPositionY{get{
				if(Debug.isDebugBuild){
					if(Type != FurnitureType.WallDecoration) {
						DebugUtility.LogError("not WallDecoration.");
					}
					if(data.HeightType==TableHeightType.None){
						DebugUtility.LogError("heightType == None");
					}
				}
				var heightData = new Dictionary<TableHeightType, float> {
					{TableHeightType.None, 0.0f},
					{TableHeightType.Low, 0.8f},
					{TableHeightType.Middle, 0.8f},
					{TableHeightType.High, 1.5f},
				};
				return heightData[tableHeightType];
			}
		}
		public CookingTableType CookingTableType{ get { return cookingTableType; } }
		/// <summary>
		/// Non-serving-table furniture logs an error and reports 0 servings.
		/// </summary>
		public int MaxServingsPerServingTableCell{get{ 
				if(Type!=FurnitureType.ServingTable){
					DebugUtility.LogError("Type != ServingTable.");
					return 0;
				}
				return data.CartSize;
			}
		}

		/// <summary>
		/// Texture furniture always counts as one grid square. A model counts only when it is 1 by
		/// 1.
		/// </summary>
		public bool IsOneGrid{get{
				return RenderType==FurnitureRenderType.Model ? (SizeX==1 && SizeY==1) : true;
			}
		}

		/// <summary>
		/// Non-model furniture ignores rotation and uses the single-cell rectangle.
		/// </summary>
		public FurnitureRectangle.Rectangle GetRectangle(int rotation)
		{
			return RenderType==FurnitureRenderType.Model ? modelFurniture.Rectangle.GetRectangle(rotation) : FurnitureRectangle.Rectangle.One;
		}
		
		public Vector3[] TouchOffsets{get{
				var rectangle = RenderType==FurnitureRenderType.Model ? modelFurniture.Rectangle : FurnitureRectangle.One;
				return rectangle.TouchOffsets;
			}
		}
		public Vector3[] ModelOffsets{get{
				var rectangle = RenderType==FurnitureRenderType.Model ? modelFurniture.Rectangle : FurnitureRectangle.One;
				return rectangle.GetModelOffsets();
			}
		}


		public TextureFurnitureData TextureFurniture{get{return textureFurniture;}}
		public ModelFurnitureData ModelFurniture{get{return modelFurniture;}}
		public FloorWallData FloorWall{get{return floorWall;}}

		/// <summary>
		/// Precomputes the footprint rectangle and one model offset per rotation. GetModelOffset
		/// indexes that array directly, so callers must pass a rotation within its bounds.
		/// </summary>
		public class ModelFurnitureData
		{
			readonly FurnitureRectangle rectangle;
			readonly Vector3[] modelOffsets;
			readonly ResourceDictionary.Resource modelData;

			public ModelFurnitureData(uint crc, int sizeX, int sizeY, bool centerOrigin, ResourceDictionary modelDictionary)
			{
				this.rectangle = new FurnitureRectangle(sizeX, sizeY, centerOrigin);
				this.modelOffsets = rectangle.GetModelOffsets();
				// A lookup that yields null is logged, but the object is still built with a null
				// ModelData.
				this.modelData = modelDictionary[crc];
				if(this.modelData==null){
					DebugUtility.LogError("modelData is null!");
				}
			}

			public FurnitureRectangle Rectangle{get{return rectangle;}}

			public ResourceDictionary.Resource ModelData{ get { return modelData; } }

			public Vector3 GetModelOffset(int rotation)
			{
				return modelOffsets[rotation];
			}
			
		}
		
		/// <summary>
		/// TextureFurnitureData and FloorWallData hold the same kind of texture lookup. They differ
		/// only in which dictionary the constructor caller supplies.
		/// </summary>
		public class TextureFurnitureData
		{
			readonly ResourceDictionary.Resource textureData;

			public TextureFurnitureData(uint crc, TextureDictionary textureDictionary)
			{
				this.textureData = textureDictionary[crc];
			}

			public ResourceDictionary.Resource TextureData{ get { return textureData; } }
		}

		public class FloorWallData
		{
			readonly ResourceDictionary.Resource textureData;
			
			public FloorWallData(uint crc, TextureDictionary textureDictionary)
			{
				this.textureData = textureDictionary[crc];
			}
			
			public ResourceDictionary.Resource TextureData{ get { return textureData; } }
		}
	}
}
