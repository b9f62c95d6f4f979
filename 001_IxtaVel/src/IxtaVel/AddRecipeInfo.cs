namespace IxtaVel
{
	/// <summary>
	/// A recipe added by a power-up, and how many.
	/// </summary>
	public class AddRecipeInfo
	{
		public int		recipe_id;
		public int		nums;

		public AddRecipeInfo()
		{
		}
	}
}
