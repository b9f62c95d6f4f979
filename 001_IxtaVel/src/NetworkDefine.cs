/// <summary>
/// Limits and defaults of the user replies: the longest list a reply may carry (as the binary
/// list requests check), and the values used when a user reply lacks a key.
/// </summary>
public static class NetworkDefine
{
	public const uint FOOTPRINT_MAX_NUM = 100;
	public const uint ACTIVE_USER_MAX_NUM = 100;
	public const uint FRIEND_OF_FRIEND_MAX_NUM = 100;

	public const int DEFAULT_IDOL_COME_AS_BOSS_RATE = 0;		// in 1/10000
	public const bool DEFAULT_IS_ENTRY_THEME_COOKING = false;
	public const bool DEFAULT_IS_BONUS_TIME_ON_THEME_COOKING = false;
	public const float DEFAULT_COOK_SPEED_RATIO = 1.0f;
}
