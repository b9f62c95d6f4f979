namespace IxtaVel
{
	/// <summary>
	/// Errors the list requests report about a reply: a list longer than its limit, an empty reply, a
	/// reply they could not parse (the values of NetCore.HTTP_ERROR).
	/// </summary>
	public enum SERVER_ERR : uint
	{
		UNKNOWN_COMMAND = (uint)NetCore.HTTP_ERROR.ERROR_RESPONSE_FAILED,
		DIRECT_STRING_COUNT_SHORT = (uint)NetCore.HTTP_ERROR.ERROR_NULL_RESPONSE,
		INVALID_DATA_RECVED = (uint)NetCore.HTTP_ERROR.ERROR_PARSE_FAILED,
	}
}
