namespace IxtaVel
{
	/// <summary>
	/// Result of a finite item use: the server's message and the effects (total_num entries of list).
	/// </summary>
	public class UseFiniteItemConfirm
	{
		public string				result_article;
		public uint					total_num;
		public FinitateItemEffect[]	list;

		public UseFiniteItemConfirm()
		{
		}
	}
}
