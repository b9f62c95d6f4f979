namespace ThemeCooking
{
	/// <summary>
	/// テーマ料理のボス
	/// </summary>
	public class BossInfo
	{
		public uint					m_uBossId;		// ボスID
		public Stage.StageBossData	m_bossData;		// ボスデータ
		public int					m_nAppearRate;	// 出現率(1/10000)

		public int AppearRate { get { return m_nAppearRate; } }
	}
}
