namespace Restaurant
{
	/// <summary>稀少度情報.</summary>
	public class RecipeRarelityInfo
	{
		// 稀少度
		public RECIPE_RARELITY rarelity;	//稀少度	:
		/// <summary>
		/// rare_value and rare_param are kept as loaded; the shown code does not use them.
		/// </summary>
		public int rare_value;				//稀少値	:
		public int rare_param;				//レア判定値	:
		
		public int texture_id;				// 額縁タイトルテクスチャ識別ID
		
		/// <summary>
		/// 生成_
		/// </summary>
		public RecipeRarelityInfo()
		{
		}
	}
}
