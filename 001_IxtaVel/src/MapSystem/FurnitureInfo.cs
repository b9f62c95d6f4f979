/*
 * Copies a Restaurant.FurnitureInfo record into a MapSystem-side record and exposes it through
 * IFurnitureData accessors that translate Restaurant enums into map enums. The constructor copies
 * by reflection: for each public field declared here, it reads the field of the same name from the
 * source and assigns it. Every field name here must therefore exist on the source with a
 * compatible type. Each translating property builds a small dictionary on every call and indexes
 * it, so an unmapped enum value throws KeyNotFoundException.
 */
using System.Collections.Generic;
using System.Reflection;

namespace MapSystem
{
	public class FurnitureInfo: IFurnitureData
	{
		public int id;
		public Restaurant.FURNITURE_GENRE genre;
		public Restaurant.FURNITURE_CATEGORY category;
		public byte sub_category;
		public int category_param;
		public byte width;
		public byte depth;
		public byte height;
		public bool rotate;
		public bool overlap;
		public bool lug;
		public Restaurant.FURNITURE_HEIGHT_TYPE height_type;
		public Restaurant.FURNITURE_DISPLAY_TYPE display_type;
		public byte shadow;
		public int tex_id;
		public int model_id;
		public int ui_tex_id;
		public int cart_size;
		
		public FurnitureInfo(Restaurant.FurnitureInfo info)
		{
			// If the source type has no field with this name, GetField returns null and the
			// GetValue call throws, so adding a field here needs a matching field there.
			var t = typeof(MapSystem.FurnitureInfo);
			var fields = t.GetFields();
			var sourceType = typeof(Restaurant.FurnitureInfo);
			
			foreach(var thisField in fields){
				var sourceField = sourceType.GetField(thisField.Name);
				var o = sourceField.GetValue(info);
				thisField.SetValue(this, o);
			}
		}

		public bool IsBasicGenre{ get { return this.genre == Restaurant.FURNITURE_GENRE.GENRE_BASE; } }

		/// <summary>
		/// Restaurant names map to map types as follows: TABLE to DiningTable, CART to
		/// ServingTable, COUNTER to CookingTable, FLOOR_ITEM to Etc and TAPESTRY to WallDecoration.
		/// </summary>
		public FurnitureType Category{ get{ 
				var dic = new Dictionary<Restaurant.FURNITURE_CATEGORY, FurnitureType>{
					{Restaurant.FURNITURE_CATEGORY.CATEGORY_NONE, FurnitureType.None},
					{Restaurant.FURNITURE_CATEGORY.CATEGORY_DOOR, FurnitureType.Door},
					{Restaurant.FURNITURE_CATEGORY.CATEGORY_FLOOR, FurnitureType.Floor},
					{Restaurant.FURNITURE_CATEGORY.CATEGORY_WALL, FurnitureType.Wall},
					{Restaurant.FURNITURE_CATEGORY.CATEGORY_TABLE, FurnitureType.DiningTable},
					{Restaurant.FURNITURE_CATEGORY.CATEGORY_CHAIR, FurnitureType.Chair},
					{Restaurant.FURNITURE_CATEGORY.CATEGORY_CART, FurnitureType.ServingTable},
					{Restaurant.FURNITURE_CATEGORY.CATEGORY_COUNTER, FurnitureType.CookingTable},
					{Restaurant.FURNITURE_CATEGORY.CATEGORY_FLOOR_ITEM, FurnitureType.Etc},
					{Restaurant.FURNITURE_CATEGORY.CATEGORY_TAPESTRY, FurnitureType.WallDecoration},
				};
				return dic[this.category];
			}
		}
		/// <summary>
		/// Bits 0, 1 and 2 of category_param select stove, oven and worktop. For example, a param
		/// of 5 (binary 101) gives KitchenStove|Worktop. Non-cooking-table furniture always yields
		/// None, whatever its param.
		/// </summary>
		public CookingTableType CookingTableType{ 
			get {
				var result = CookingTableType.None;
				if(this.Category==FurnitureType.CookingTable){
					if( (this.category_param & (1<<0)) != 0){
						result |= CookingTableType.KitchenStove;
					}
					if( (this.category_param & (1<<1)) != 0){
						result |= CookingTableType.Oven;
					}
					if( (this.category_param & (1<<2)) != 0){
						result |= CookingTableType.Worktop;
					}
				}
				return result;
			}
		}
		public int CategoryParam{ get { return this.category_param; } }
		public byte Depth{ get{ return this.depth; } }
		/// <summary>
		/// Billboard display maps to Texture rendering.
		/// </summary>
		public FurnitureRenderType DisplayType{ get{ 
				var dic = new Dictionary<Restaurant.FURNITURE_DISPLAY_TYPE, FurnitureRenderType> {
					{Restaurant.FURNITURE_DISPLAY_TYPE.DISPLAY_NONE, FurnitureRenderType.None},
					{Restaurant.FURNITURE_DISPLAY_TYPE.DISPLAY_BILLBOARD, FurnitureRenderType.Texture},
					{Restaurant.FURNITURE_DISPLAY_TYPE.DISPLAY_MODEL, FurnitureRenderType.Model},
				};
				return dic[this.display_type];
			} 
		}
		public byte Height{ get{ return this.height; } }
		public TableHeightType HeightType{ get{
				var dic = new Dictionary<Restaurant.FURNITURE_HEIGHT_TYPE, TableHeightType>{
					{Restaurant.FURNITURE_HEIGHT_TYPE.HEIGHT_NONE, TableHeightType.None},
					{Restaurant.FURNITURE_HEIGHT_TYPE.HEIGHT_LOW, TableHeightType.Low},
					{Restaurant.FURNITURE_HEIGHT_TYPE.HEIGHT_MIDDLE, TableHeightType.Middle},
					{Restaurant.FURNITURE_HEIGHT_TYPE.HEIGHT_HIGH, TableHeightType.High},
				};
				return dic[this.height_type];
			}
		}
		public int ID{ get{ return this.id; } }
		public bool Lug{ get{ return this.lug; } }
		public int ModelID{ get{ return this.model_id; } }
		public int UITexID{ get{ return this.ui_tex_id; } }
		public bool Overlap{ get{ return this.overlap; } }
		public bool Rotate{ get{ return this.rotate; } }
		public byte Shadow{ get{ return this.shadow; } }
		public int TexID{ get{ return this.tex_id; } }
		public byte Width{ get{ return this.width; } }
		public int CartSize{ get{ return this.cart_size; } }
	}
}
