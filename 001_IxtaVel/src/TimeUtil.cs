using System;

/// <summary>
/// 時刻は UNIX 時間 (1970-01-01 UTC からの秒数) の uint で扱う.
/// </summary>
public static class TimeUtil
{
	private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static uint GetNowTime()
	{
		return (uint)(DateTime.UtcNow - EPOCH).TotalSeconds;
	}

	public static DateTime ToLocalTime(uint time)
	{
		return EPOCH.AddSeconds(time).ToLocalTime();
	}
}
