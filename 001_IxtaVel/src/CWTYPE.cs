/// <summary>
/// Condition kinds that ConditionWork checks, beside the numbers its other callers pass.
/// </summary>
public static class CWTYPE
{
	public const uint SHOP_REPUTE = 260u;	// shop reputation
}
