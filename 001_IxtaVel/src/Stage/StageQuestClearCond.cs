/*
 * Holds one challenge quest clear condition: a validity flag, its condition kind and three numeric
 * parameters.
 */
namespace Stage
{
	/// <summary>
	/// 挑戦クエスト達成条件
	/// </summary>
	public class StageQuestClearCond
	{
		public uint						validate_flg;	// 有効フラグ
		public SRAGE_QUEST_CONDITION	condition;		// 条件
		public uint						param00;
		public uint						param01;
		public uint						param02;
	}
}
