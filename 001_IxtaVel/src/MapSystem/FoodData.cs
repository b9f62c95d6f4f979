namespace MapSystem
{
	/// <summary>
	/// A recipe as the map shows it: its texture.
	/// </summary>
	public class FoodData
	{
		readonly int recipeID;
		readonly ResourceDictionary.Resource textureData;

		public FoodData(int recipeID, ResourceDictionary.Resource textureData)
		{
			this.recipeID = recipeID;
			this.textureData = textureData;
		}

		public int RecipeID { get { return recipeID; } }

		public ResourceDictionary.Resource TextureData { get { return textureData; } }
	}
}
