namespace Stage
{
	/// <summary>
	/// ボス出現情報
	/// </summary>
	public class StageBossAppearInfo
	{
		public uint		boss_id;		// ボスID
		public uint		appear_cnt;		// 出現回数
	}
}
