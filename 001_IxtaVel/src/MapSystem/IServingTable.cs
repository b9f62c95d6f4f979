namespace MapSystem
{
	public interface IServingTable
	{
		/// <summary>1-based.</summary>
		int ServingTableID { get; }
		/// <summary>0 when no food is on the table.</summary>
		int RecipeID { get; }
		int NumServings { get; }
		FurnitureData FurnitureData { get; }
	}
}
