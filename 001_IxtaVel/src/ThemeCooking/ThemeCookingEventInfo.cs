namespace ThemeCooking
{
	/// <summary>
	/// テーマ料理イベント情報
	/// </summary>
	public class ThemeCookingEventInfo
	{
		public byte[]	m_arbChunk;		// 表示するイベント情報
		public bool		m_isBonusTime;	// ボーナスタイム中か
	}
}
