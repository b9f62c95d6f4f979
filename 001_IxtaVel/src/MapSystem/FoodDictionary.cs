using System.Collections.Generic;

namespace MapSystem
{
	/// <summary>
	/// Recipe ID to texture ID table; FoodData (and the texture load) is made on first ask.
	/// </summary>
	public class FoodDictionary
	{
		readonly TextureDictionary textureDictionary;
		readonly Dictionary<int, int> textureIDs = new Dictionary<int, int>();
		readonly Dictionary<int, FoodData> foods = new Dictionary<int, FoodData>();

		public FoodDictionary(TextureDictionary textureDictionary)
		{
			this.textureDictionary = textureDictionary;
		}

		public void ClearFoodData()
		{
			textureIDs.Clear();
			foods.Clear();
		}

		public void AddFoodData(int recipeID, int textureID)
		{
			textureIDs[recipeID] = textureID;
			foods.Remove(recipeID);
		}

		public IEnumerable<int> RecipeIDs { get { return textureIDs.Keys; } }

		/// <summary>
		/// null for an unknown recipe.
		/// </summary>
		public FoodData this[int recipeID]
		{
			get{
				FoodData food;
				if(foods.TryGetValue(recipeID, out food)){
					return food;
				}
				int textureID;
				if(!textureIDs.TryGetValue(recipeID, out textureID)){
					DebugUtility.LogError("unknown recipe " + recipeID);
					return null;
				}
				food = new FoodData(recipeID, textureDictionary[GameWork.GetTextureNameCrc(textureID)]);
				foods.Add(recipeID, food);
				return food;
			}
		}
	}
}
