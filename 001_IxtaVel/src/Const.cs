/// <summary>
/// 共通の定数
/// </summary>
public static class Const
{
	/// <summary>
	/// 演出用 SoundEffectPlayer のトラック番号 (1: 結果画面)
	/// </summary>
	public static class SE_TRACK
	{
		public const int MENUSCREEN = 1;
	}
}
