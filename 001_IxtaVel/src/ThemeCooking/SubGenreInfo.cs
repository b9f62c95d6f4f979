/*
 * Pairs a recipe sub-genre with its magnification; IsMatchRecipe compares a recipe's sub_genre
 * with it.
 */
namespace ThemeCooking
{
	/// <summary>
	/// サブジャンルの倍率
	/// </summary>
	public class SubGenreInfo
	{
		public int		m_nMagnification;	// 倍率(10000 = 1倍)

		public int SubGenre { get; set; }

		public bool IsMatchRecipe(Restaurant.RecipeInfo info)
		{
			return info.sub_genre == SubGenre;
		}
	}
}
