using System;

public static class MathUtil
{
	/// <summary>
	/// 一番近い整数. ちょうど半分は大きい方 (2.5 → 3, -2.5 → -2)
	/// </summary>
	public static int FloatToNearestInt(float value)
	{
		return (int)Math.Floor(value + 0.5f);
	}
}
