namespace Restaurant
{
	/// <summary>
	/// 料理Lv情報.
	/// </summary>
	public class RecipeLevelInfo
	{
		public uint level_type;			// タイプ
		public int level;				// 料理Lv
		/// <summary>
		/// Rates are in 1/10000 units: 10000 is x1.0 and 15000 is x1.5.
		/// </summary>
		public int rich_rate;			// 資産レート 10000分率
		public int cost_rate;			// 原価レート 10000分率
		public int delicious_rate;		// 美味しさレート 10000分率

		public RecipeLevelInfo() 
		{
			// Defaults are x1.0, so a level with no data leaves price, cost and taste unchanged.
			rich_rate = 10000;
			cost_rate = 10000;
			delicious_rate = 10000;
		}
	}
}
