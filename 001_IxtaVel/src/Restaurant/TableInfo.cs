/*
 * Describes a table through a weak reference to its furniture cell, a world position fixed at
 * construction and a bitmask of usable path directions. Questions about table type, recipe,
 * serving count and cooking-table type go through the cell only while it is still alive. They fall
 * back to false, null or 0 once the cell has been collected or has no parent furniture.
 */
using UnityEngine;
using MapSystem;

namespace Restaurant
{
	// テーブル情報
	public class TableInfo
	{
		/// <summary>
		/// Weak, so this info does not keep the cell alive. Every read must handle Target being
		/// null.
		/// </summary>
		System.WeakReference	m_fc;

		public TableInfo( FurnitureCell cell, int pathdir ) {
			m_fc   = new System.WeakReference(cell);
			// Pos is computed once here and keeps this value even after the cell is gone.
			Pos    = FloorLayout.ToWorldPos( cell.Position.x, cell.Position.y );
			PathDir = pathdir;
		}

		// 位置
		public Vector3 Pos { get; private set; }

		// 有効になっているパスの方向
		public int PathDir { get; private set; }

		// 参照しているテーブル
		public Furniture GetFurniture() {
			FurnitureCell cell = m_fc.Target as FurnitureCell;
			return (cell==null)?null:cell.Parent;
		}

        // 調理台か
        public bool IsCookingTable() {
            return EqualsTableType( FurnitureType.CookingTable );
        }

        // 提供台か
        public bool IsServingTable() {
            return EqualsTableType( FurnitureType.ServingTable );
        }

        // 作ろうとしている料理のID
        public int RecipeID{
            get{
                // Gives 0 for anything but a serving table, and also when the cell is not a
                // ServingTableCell.
                if(!EqualsTableType(FurnitureType.ServingTable)){
                    return 0;
                }
				ServingTableCell cell = (m_fc.Target as ServingTableCell);
				return (cell==null)?0:cell.RecipeID;
            }
        }

		// 提供台の料理個数
		public int FoodStackNum{
			get{
				if(!EqualsTableType(FurnitureType.ServingTable)){
					return 0;
				}
				ServingTableCell cell = (m_fc.Target as ServingTableCell);
				return (cell==null)?0:cell.NumServings;
			}
		}

		// fc.Parent == type
		private bool EqualsTableType(FurnitureType type )
		{
			FurnitureCell cell = m_fc.Target as FurnitureCell;
			if (cell == null) {
				return false;
			}
			Furniture f = cell.Parent;
			if (f == null) {
				return false;
			}
			return f.Data.Type == type;
		}

        // 位置がほぼ一致しているか判定
        public bool EqualPos(TableInfo other){
            // Only horizontal distance counts because y is zeroed. Positions (0,0,0) and
            // (0.6,5,0.6) are about 0.85 apart and match, while points exactly 1 apart do not.
            Vector3 temp = Pos - other.Pos;
            temp.y = 0;
            // 机のサイズである程度の距離が開いていたらfalse
            if(temp.magnitude < 1.0f){
                return true;
            }
            return false;
        }

        /// <summary>
        /// パスの方向が有効か
        /// </summary>
        public bool IsAvailableDir(int dir)
        {
            return ((PathDir & (1 << dir)) != 0);
        }

        /// <summary>
        /// 調理台区分取得
        /// </summary>
        public int GetCookingTableType()
        {
            var cell = m_fc.Target as FurnitureCell;

            if ( cell == null ) return 0;

            var f = cell.Parent;
            // Gives 0 when the cell is gone, has no furniture, or the furniture is not a cooking
            // table. Otherwise it returns the furniture data's CookingTableType as an int.
            if (f == null || f.Data.Type != FurnitureType.CookingTable)
                return 0;

            return (int)f.Data.CookingTableType;
        }
    }
}
