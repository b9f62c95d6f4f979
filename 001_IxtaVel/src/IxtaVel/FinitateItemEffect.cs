namespace IxtaVel
{
	/// <summary>
	/// One effect of a used finite item and its amount.
	/// </summary>
	public class FinitateItemEffect
	{
		public FINITE_ITEM_EFFECT_ID	id;
		public uint					num;

		public FinitateItemEffect()
		{
		}
	}
}
