/// <summary>
/// Error codes the user reply handlers report: a reply they could not parse, an empty reply, a
/// list longer than its limit (the values of NetCore.HTTP_ERROR).
/// </summary>
public static class NetworkUtil
{
	public const uint EC_COMMUNICATE_ERROR = (uint)NetCore.HTTP_ERROR.ERROR_PARSE_FAILED;
	public const uint EC_USER_DATA_NOT_FOUND = (uint)NetCore.HTTP_ERROR.ERROR_NULL_RESPONSE;
	public const uint EC_COMMUNICATE_OVERFLOW_MAX = (uint)NetCore.HTTP_ERROR.ERROR_RESPONSE_FAILED;
}
