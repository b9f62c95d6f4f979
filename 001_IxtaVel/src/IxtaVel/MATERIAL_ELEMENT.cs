namespace IxtaVel
{
	/// <summary>
	/// Number of element flags a recipe has in the recipe reply.
	/// </summary>
	public enum MATERIAL_ELEMENT
	{
		ELEMENT_MAX = Restaurant.RecipeInfo.ELEMENT_NUM,
	}
}
