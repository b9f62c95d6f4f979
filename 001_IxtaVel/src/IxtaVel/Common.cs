namespace IxtaVel
{
	/// <summary>
	/// Settings shared by the requests.
	/// </summary>
	public static class Common
	{
		public const int kNetRequestTimeout = 5 * 60 * 1000;	// ms
	}
}
