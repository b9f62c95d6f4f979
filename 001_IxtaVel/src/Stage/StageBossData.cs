namespace Stage
{
	/// <summary>
	/// 挑戦クエストボスデータ
	/// </summary>
	public class StageBossData
	{
		public uint	 			boss_id;							// ボスID(BossTable)
		public uint[] 			genre_rate;							// 掛け合わせ値(20)
		public uint				satisfy_max ;						// 満足度上限
		public uint 			satisfy_low ;						// 満足きざみ(下)
		public uint 			satisfy_hight ;						// 満足きざみ(上)
		public uint				eat_count;							// 設定回数
		public StageTasteData[] taste_data;							// 4つのレシピを食べた時の計算値(火力,鉄力,水力,風力)
		public uint				boredom_rate;						// 基本飽き率
		public uint				idol_id;							// Npc : アイドル固有ID
		public NPC_SEX			sex;								// Npc : 性別
		public uint				hair_id;							// Npc : 髪の固有ID
		public uint				face_id;							// Npc : 顔の固有ID
		public uint 			body_id;							// Npc : 体の固有ID
		public uint				message_id;							// Npc : 会話の固有ID

		/// <summary>
		/// The constructor always fills four non-null taste entries, so a new record can be indexed
		/// 0 to 3 at once. Loading replaces this array only when the stored count is positive.
		/// </summary>
		public StageBossData()
		{
			taste_data = new StageTasteData[4];
			for(int i=0; i<4; i++)
			{
				taste_data[i] = new StageTasteData();
			}
		}
	}
} // Stage
