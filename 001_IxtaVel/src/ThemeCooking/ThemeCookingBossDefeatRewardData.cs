namespace ThemeCooking
{
	/// <summary>
	/// ボス撃破の報酬
	/// </summary>
	public class ThemeCookingBossDefeatRewardData
	{
		public THEME_COOKING_REWARD_TYPE	m_eRewardType;	// 報酬の種類
		public uint							m_uId;			// ID
		public uint							m_uNum;			// 数
	}
}
