/*
 * Holds a cooker's grid cell, furniture type, cooking-table type and a bitmask of usable path
 * directions. The grid cell is kept as two integers and converted to a world position each time
 * Pos is read.
 */
using System;
using UnityEngine;

namespace Restaurant
{
    public class CookerInfo
    {
        public CookerInfo(int x, int y, MapSystem.FurnitureType type, int cooking_table_type, int pathdir)
        {
            m_pos_x = x;
            m_pos_y = y;
            Type = type;
            CookingTableType = cooking_table_type;
            PathDir = pathdir;
        }

        public Vector3 Pos
        {
            get { return FloorLayout.ToWorldPos(m_pos_x, m_pos_y); }
        }

        private int m_pos_x;
        private int m_pos_y;

        public MapSystem.FurnitureType Type { get; private set; }

        public int CookingTableType { get; private set; }

        /// <summary>
        /// 有効になっているパスの方向
        /// </summary>
        public int PathDir { get; private set; }

        /// <summary>
        /// x,y座標取得
        /// </summary>
        public void GetPos(out int x, out int y)
        {
            x = m_pos_x;
            y = m_pos_y;
        }

        /// <summary>
        /// パスの方向が有効か
        /// </summary>
        public bool IsAvailableDir(int dir)
        {
            // Bit dir of PathDir marks that direction as usable. For example, PathDir 5 (binary
            // 101) allows dirs 0 and 2 but not 1.
            return ((PathDir & (1 << dir)) != 0);
        }

    }
}
