namespace IxtaVel
{
	/// <summary>
	/// Result of a recipe power-up: the recipe's level and experience before and after, the rich
	/// spent, the recipes added (add_num entries of add_info) and the theme cooking points after it.
	/// </summary>
	public class ResActRecipePowerUp
	{
		public RECIPE_POWER_UP_RESULT		result;
		public int						pre_rich;
		public int						now_rich;
		public int						recipe_id;
		public int						pre_level;
		public int						now_level;
		public int						now_exp;
		public int						next_exp;
		public int						add_num;
		public AddRecipeInfo[]			add_info;
		public ThemeCooking.ThemeCookingUserData	now_theme_cooking_user_data;

		public ResActRecipePowerUp()
		{
		}
	}
}
