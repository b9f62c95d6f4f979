namespace Stage
{
	/// <summary>
	/// ステージデータ
	/// </summary>
	public class StageData
	{
		public uint						stage_id;			// ステージID
		public STAGE_GENRE				genre;				// ジャンル
		public uint						level;				// レベル
		public uint[]					genre_rate;			// 掛け合わせ値
		public uint						satisfy_max;		// 満足度上限
		public uint						satisfy_low;		// 満足きざみ(下)
		public uint						satisfy_hight;		// 満足きざみ(上)
		public uint						power_rate;			// パワー率
		public uint						power_start;		// パワー開始値
		public uint						power_num;			// パワー数
		public uint						npc_num;			// NPC数
		public uint						npc_rate;			// NPC出現率
		public uint						boss_info_num;		// ボス出現情報数
		public StageBossAppearInfo[]	boss_info;			// ボス出現情報
		public uint						npc_male_rate;		// NPC男性率
		public uint						npc_data_num;		// NPCデータ数
		public StageNPCData[]			npc_data;			// NPCデータ
		public StageTasteData[]			taste_data;			// 好み
		public uint						icon_id;			// アイコンID
		public uint						wall_id;			// 壁ID
		public uint						flame_id;			// 枠ID

		public StageData()
		{
			taste_data = new StageTasteData[4];
			for(int i=0; i<4; i++)
			{
				taste_data[i] = new StageTasteData();
			}
		}
	}
}
