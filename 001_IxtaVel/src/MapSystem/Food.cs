namespace MapSystem
{
	/// <summary>
	/// A dish standing on a serving table or a dining table.
	/// </summary>
	public class Food
	{
		readonly FoodData data;

		public Food(FoodData data)
		{
			this.data = data;
		}

		public FoodData Data { get { return data; } }
	}
}
