/*
 * Narrows boxed numbers of mixed integer types to int or uint, keeping the low 32 bits; a ulong is
 * cast directly because Convert.ToInt64 throws above long.MaxValue.
 */
using System;

/// <summary>
/// MessagePack などから来た数値 (型がまちまち) の変換.
/// </summary>
public static class ObjectUtil
{
	public static int ToInt(object obj)
	{
		if (obj is ulong) {
			return unchecked((int)(ulong)obj);
		}
		return unchecked((int)Convert.ToInt64(obj));
	}

	public static uint ToUInt(object obj)
	{
		if (obj is ulong) {
			return unchecked((uint)(ulong)obj);
		}
		return unchecked((uint)Convert.ToInt64(obj));
	}
}
