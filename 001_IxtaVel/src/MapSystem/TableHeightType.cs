/*
 * Names four table heights: none, then low, middle and high.
 */
namespace MapSystem
{
	public enum TableHeightType
	{
		/// <summary>
		/// Value 0, so an unset TableHeightType reads as None.
		/// </summary>
		None,
		Low,
		Middle,
		High,
	}
}
