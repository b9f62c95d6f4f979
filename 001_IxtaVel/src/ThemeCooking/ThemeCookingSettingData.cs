/*
 * Plain data for one theme cooking pack: the theme genre, the sub-genre and specific-recipe
 * boosts, the bosses, per-idol point thresholds and the event point cap. The cap defaults to
 * DEFAULT_EVENT_POINT.EVENT_POINT_MAX, and every collection starts empty rather than null.
 */
using System.Collections.Generic;

namespace ThemeCooking
{
	/// <summary>
	/// テーマ料理パック 設定データ
	/// </summary>
	public class ThemeCookingSettingData
	{
		public Restaurant.RECIPE_GENRE				m_eGenre;													// テーマのジャンル
		public List<SubGenreInfo>					m_arSubGenreInfos = new List<SubGenreInfo>();				// 倍率の高い順
		public List<SpecificRecipeInfo>				m_arSpecificRecipeInfos = new List<SpecificRecipeInfo>();	// 倍率の高い順
		public List<BossInfo>						m_arBossInfos = new List<BossInfo>();						// ボス
		public Dictionary<uint, List<uint>>			m_dicIdolPointSettings = new Dictionary<uint, List<uint>>();	// アイドルID → ポイントの段階(昇順)
		public uint									m_uMaxEventPoint = (uint)DEFAULT_EVENT_POINT.EVENT_POINT_MAX;	// イベントポイント上限
	}
}
