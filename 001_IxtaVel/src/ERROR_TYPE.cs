/// <summary>
/// Codes of the error a reply handler reports: none, a reply it could not parse, an empty reply (the values of NetCore.HTTP_ERROR).
/// </summary>
public enum ERROR_TYPE : uint
{
	NO_ERROR = (uint)NetCore.HTTP_ERROR.ERROR_NONE,
	FAIL_CONVERT_PARAMETER = (uint)NetCore.HTTP_ERROR.ERROR_PARSE_FAILED,
	EMPTY_RESPONSE_PACKET = (uint)NetCore.HTTP_ERROR.ERROR_NULL_RESPONSE,
}
