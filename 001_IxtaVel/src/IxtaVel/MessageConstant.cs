namespace IxtaVel
{
	/// <summary>
	/// Codes of the error a reply handler reports: none, a reply it could not parse, an empty reply (the values of NetCore.HTTP_ERROR).
	/// </summary>
	public static class MessageConstant
	{
		public const uint NETWORK_ERROR_NONE = (uint)NetCore.HTTP_ERROR.ERROR_NONE;
		public const uint NETWORK_ERROR_FAILED_JSON_DECODE = (uint)NetCore.HTTP_ERROR.ERROR_PARSE_FAILED;
		public const uint NETWORK_ERROR_UNKNOWN_ERROR = (uint)NetCore.HTTP_ERROR.ERROR_NULL_RESPONSE;
	}
}
