namespace IxtaVel
{
	/// <summary>
	/// HTTP status of a reply.
	/// </summary>
	public static class HttpStatesCode
	{
		public const int STATUS_OK = 200;
	}
}
