using Restaurant;

namespace Stage
{
	/// <summary>
	/// ACTION.SET_EAT_INFO: a customer is eating a dish.
	/// </summary>
	public class SetEatInfoParam
	{
		public CustomerInfo	info;
		public RecipeInfo	recipeInfo;
		public float		progress;		// 0 to 1
	}
}
