namespace IxtaVel
{
	/// <summary>
	/// Kinds of a recommended item.
	/// </summary>
	public enum RECOMMEND_RECOMMEND_ITEM_TYPE
	{
		FORNITURE = 0,
		RECIPE = 1,
	}
}
