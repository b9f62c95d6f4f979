namespace IxtaVel
{
	/// <summary>
	/// Second index of NPCParams.data: the value of a kind and its bias.
	/// </summary>
	public enum NPC_PARAM_KIND_SUB
	{
		NPKS_DATA = 0,
		NPKS_BIAS = 1,
	}
}
