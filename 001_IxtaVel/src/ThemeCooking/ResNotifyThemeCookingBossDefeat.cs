/*
 * Holds the result of a boss-defeat notice: the boss, whether bonus time applied, and a reward
 * list that starts empty.
 */
using System.Collections.Generic;

namespace ThemeCooking
{
	/// <summary>
	/// ボス撃破通知の結果
	/// </summary>
	public class ResNotifyThemeCookingBossDefeat
	{
		public uint										m_uBossId;		// ボスID
		public bool										m_isBonusTime;	// ボーナスタイム中か
		public List<ThemeCookingBossDefeatRewardData>	m_listRewardDatas = new List<ThemeCookingBossDefeatRewardData>();	// 報酬
	}
}
