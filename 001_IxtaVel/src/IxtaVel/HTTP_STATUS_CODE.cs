namespace IxtaVel
{
	/// <summary>
	/// HTTP status of a reply.
	/// </summary>
	public enum HTTP_STATUS_CODE
	{
		OK = 200,
	}
}
