using UnityEngine;

namespace MapSystem
{
	/// <summary>
	/// Footprint of a piece on the grid. Rotation turns the piece by quarter turns about its
	/// origin cell: rotation 1 takes +x to +y (the chair facing table of FloorLayout), so the
	/// cell (i, j) of rotation 0 becomes (-j, i).
	/// </summary>
	public class FurnitureRectangle
	{
		/// <summary>
		/// Cells [x, x + w) by [y, y + h) relative to the origin cell.
		/// </summary>
		public struct Rectangle
		{
			public int x;
			public int y;
			public int w;
			public int h;

			public Rectangle(int x, int y, int w, int h)
			{
				this.x = x;
				this.y = y;
				this.w = w;
				this.h = h;
			}

			public static readonly Rectangle One = new Rectangle(0, 0, 1, 1);

			public int MinX { get { return x; } }
			public int MinY { get { return y; } }
			/// <summary>Exclusive.</summary>
			public int MaxX { get { return x + w; } }
			/// <summary>Exclusive.</summary>
			public int MaxY { get { return y + h; } }
		}

		public static readonly FurnitureRectangle One = new FurnitureRectangle(1, 1, false);

		readonly int sizeX;
		readonly int sizeY;
		readonly bool centerOrigin;

		public FurnitureRectangle(int sizeX, int sizeY, bool centerOrigin)
		{
			this.sizeX = sizeX;
			this.sizeY = sizeY;
			this.centerOrigin = centerOrigin;
		}

		/// <summary>
		/// Rotation 0 to 3.
		/// </summary>
		public Rectangle GetRectangle(int rotation)
		{
			switch(rotation & 3){
			case 1:
				return new Rectangle(1 - sizeY, 0, sizeY, sizeX);
			case 2:
				return new Rectangle(1 - sizeX, 1 - sizeY, sizeX, sizeY);
			case 3:
				return new Rectangle(0, 1 - sizeX, sizeY, sizeX);
			default:
				return new Rectangle(0, 0, sizeX, sizeY);
			}
		}

		/// <summary>
		/// Grid cell of the piece's cell (i, j) (0 &lt;= i &lt; sizeX, 0 &lt;= j &lt; sizeY) at a rotation.
		/// </summary>
		public static IntVector2 RotateCell(int i, int j, int rotation)
		{
			switch(rotation & 3){
			case 1: return new IntVector2(-j, i);
			case 2: return new IntVector2(-i, -j);
			case 3: return new IntVector2(j, -i);
			default: return new IntVector2(i, j);
			}
		}

		/// <summary>
		/// Centres of the cells at rotation 0, in world axes (grid Y is world X, grid X world Z).
		/// </summary>
		public Vector3[] TouchOffsets{get{
				var offsets = new Vector3[sizeX * sizeY];
				for(var i=0; i<sizeX; ++i){
					for(var j=0; j<sizeY; ++j){
						offsets[i + j * sizeX] = new Vector3(j + 0.5f, 0.0f, i + 0.5f);
					}
				}
				return offsets;
			}
		}

		/// <summary>
		/// Offset of the model for each rotation, so the model turned about its pivot covers the
		/// rectangle of GetRectangle. A model's pivot is the outer corner of its origin cell, or the
		/// centre of its footprint when centerOrigin.
		/// </summary>
		public Vector3[] GetModelOffsets()
		{
			var cellCenter = new Vector3(0.5f, 0.0f, 0.5f);
			var pivot = centerOrigin ? new Vector3(sizeY * 0.5f, 0.0f, sizeX * 0.5f) : Vector3.zero;
			var offsets = new Vector3[4];
			for(var r=0; r<4; ++r){
				offsets[r] = cellCenter + Quaternion.AngleAxis(90 * r, Vector3.up) * (pivot - cellCenter);
			}
			return offsets;
		}
	}
}
