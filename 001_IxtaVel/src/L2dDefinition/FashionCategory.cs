namespace L2dDefinition
{
	/// <summary>
	/// 衣装IDのカテゴリ。値はfashionIdの中で使うバイトの位置(0 = 0xff, 1 = 0xff00, 2 = 0xff0000)。
	/// </summary>
	public enum FashionCategory
	{
		Category0 = 0,
		Category1,
		Category2,
	}
}
