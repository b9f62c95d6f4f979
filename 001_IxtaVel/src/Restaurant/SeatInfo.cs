/*
 * Describes a seat as a chair cell, its table cell, the paths that reach it and a bitmask of
 * usable path directions. Its world position is derived from the chair cell's grid coordinates on
 * each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MapSystem;
using UnityEngine;

namespace Restaurant
{
    public class SeatInfo
    {
        public SeatInfo(FurnitureCell chairCell, FurnitureCell tableCell, IEnumerable<PathInfo> pathInfos, int pathdir)
        {
            this.ChairCell = chairCell;
            this.TableCell = tableCell;
            this.PathInfos = pathInfos;
            this.PathDir = pathdir;
        }

        public FurnitureCell ChairCell { get; private set; }

        public FurnitureCell TableCell { get; private set; }

        public Vector3 Position
        {
            get
            {
                var pos = ChairCell.Position;
                return FloorLayout.ToWorldPos(pos.x, ChairCell.Position.y);
            }
        }
        [Obsolete]
        public Vector3[] Path
        {
            // Returns only the first path, and First throws if PathInfos is empty.
            get { return PathInfos.First().Path; }
        }

        public IEnumerable<PathInfo> PathInfos { get; private set; }

        /// <summary>
        /// 有効になっているパスの方向
        /// </summary>
        public int PathDir { get; private set; }

        /// <summary>
        /// パスの方向が有効か
        /// </summary>
        public bool IsAvailableDir(int dir)
        {
            // Same bit test as CookerInfo: dir 3 checks bit value 8.
            return ((PathDir & (1 << dir)) != 0);
        }
    }
}
