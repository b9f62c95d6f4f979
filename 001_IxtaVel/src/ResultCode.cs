/// <summary>
/// Result codes of the item reply handlers: a reply they could not parse, an empty reply, a
/// parameter the server refused (the values of NetCore.HTTP_ERROR).
/// </summary>
public enum ResultCode : uint
{
	DATA_ERROR_LOCAL = (uint)NetCore.HTTP_ERROR.ERROR_PARSE_FAILED,
	INTERNAL_SERVER_ERROR = (uint)NetCore.HTTP_ERROR.ERROR_NULL_RESPONSE,
	INVALID_CLIENT_PARAMETER_ERROR = (uint)NetCore.HTTP_ERROR.ERROR_ILLEGAL_PARAM,
}
