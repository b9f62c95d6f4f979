using System.Collections.Generic;
using Restaurant;

namespace Stage
{
	/// <summary>
	/// ACTION.SET_EAT_RESULT: a customer finished the order.
	/// </summary>
	public class SetEatResultParam
	{
		public CustomerInfo			info;
		public List<RecipeInfo>		recipeInfos;
		public uint					satisfaction;
	}
}
