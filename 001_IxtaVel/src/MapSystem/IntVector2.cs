/*
 * An integer grid vector with component-wise add and subtract, integer scaling, value equality,
 * and a hash built from both components.
 */
namespace MapSystem
{
	/// <summary>
	/// Grid coordinate: x is the map X (world Z), y the map Y (world X).
	/// </summary>
	public struct IntVector2
	{
		public int x;
		public int y;

		public IntVector2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public static IntVector2 operator +(IntVector2 a, IntVector2 b)
		{
			return new IntVector2(a.x + b.x, a.y + b.y);
		}

		public static IntVector2 operator -(IntVector2 a, IntVector2 b)
		{
			return new IntVector2(a.x - b.x, a.y - b.y);
		}

		/// <summary>
		/// Only the scalar-first form exists, so 2 * v compiles and v * 2 does not.
		/// </summary>
		public static IntVector2 operator *(int s, IntVector2 a)
		{
			return new IntVector2(s * a.x, s * a.y);
		}

		public static bool operator ==(IntVector2 a, IntVector2 b)
		{
			return a.x == b.x && a.y == b.y;
		}

		public static bool operator !=(IntVector2 a, IntVector2 b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			// A boxed IntVector2 compares by value. Any other type, null included, is unequal.
			return obj is IntVector2 && this == (IntVector2)obj;
		}

		public override int GetHashCode()
		{
			// Multiplication binds tighter than XOR. For (1,2) the hash is 397 ^ 2, which is 399.
			return x * 397 ^ y;
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ")";
		}
	}
}
