namespace ThemeCooking
{
	/// <summary>
	/// ボス入店通知の結果
	/// </summary>
	public class ResNotifyThemeCookingBossEnter
	{
		public bool		m_isBonusTime;	// ボーナスタイム中か
	}
}
