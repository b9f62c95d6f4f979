namespace Stage
{
	/// <summary>
	/// 好みデータ
	/// </summary>
	public class StageTasteData
	{
		public uint		taste_param;	// 好みの値
		public uint		recipe_id;		// レシピID
		public uint[]	element_flgs;	// 要素フラグ

		public StageTasteData()
		{
			element_flgs = new uint[4];
		}
	}
}
