namespace Stage
{
	/// <summary>
	/// 挑戦クエスト報酬
	/// </summary>
	public class StageQuestRewardData
	{
		public STAGE_QUEST_REWARD	reward;		// 報酬の種類
		public uint					id;			// ID
		public uint					num;		// 数
	}
}
