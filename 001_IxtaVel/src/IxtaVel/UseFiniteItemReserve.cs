namespace IxtaVel
{
	/// <summary>
	/// Result of a finite item use reservation: the server's message.
	/// </summary>
	public class UseFiniteItemReserve
	{
		public string		result_article;

		public UseFiniteItemReserve()
		{
		}
	}
}
