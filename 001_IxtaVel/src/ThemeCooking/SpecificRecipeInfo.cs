namespace ThemeCooking
{
	/// <summary>
	/// 指定レシピの倍率
	/// </summary>
	public class SpecificRecipeInfo
	{
		public int		m_nRecipeId;		// レシピID
		public int		m_nMagnification;	// 倍率
	}
}
