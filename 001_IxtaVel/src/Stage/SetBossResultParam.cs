using Restaurant;

namespace Stage
{
	/// <summary>
	/// ACTION.SET_BOSS_RESULT: a boss leaves with its satisfaction.
	/// </summary>
	public class SetBossResultParam
	{
		public CustomerInfo	info;
		public uint			satisfaction;
	}
}
