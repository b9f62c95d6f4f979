namespace Stage
{
	/// <summary>
	/// 挑戦クエスト情報
	/// </summary>
	public class StageQuestInfo
	{
		public uint						quest_id;				// クエストID
		public STAGE_GENRE				genre;					// ジャンル
		public uint						level;					// 必要レベル
		public uint						order_cnt;				// 受注回数
		public uint						clear_cnt;				// 達成回数
		public bool						exec_flg;				// 挑戦可能フラグ
		public bool						order_flg;				// 受注フラグ
		public uint						stage_id;				// ステージID
		public bool						clear_flg;				// 達成フラグ
		public uint						retry_wait;				// リトライ待ち時間
		public STAGE_QUEST_TAB_TYPE		tab_type;				// 常設、イベントタブ
		public uint						icon_id;				// アイコンID
		public uint						time_limit;				// 期限
		public uint						first_reward_num;		// 初回報酬数
		public StageQuestRewardData[]	first_reward_data;		// 初回報酬
		public uint						second_reward_num;		// 2回目以降の報酬数
		public StageQuestRewardData[]	second_reward_data;		// 2回目以降の報酬
		public int						m_nTodayClearCount;		// 本日の達成回数
		public int						m_nClearLimitPerDay;	// 1日の達成上限
		public int						m_nTodayClearIdols;		// 本日達成したアイドル
	}
}
