/// <summary>
/// Definitions of the theme cooking and user reply handlers.
/// </summary>
public class Defines
{
	/// <summary>
	/// Codes of the error a reply handler reports: none, a reply it could not parse, an empty reply (the values of NetCore.HTTP_ERROR).
	/// </summary>
	public enum ErrorCode : uint
	{
		SUCCESS = (uint)NetCore.HTTP_ERROR.ERROR_NONE,
		JSON_ERROR = (uint)NetCore.HTTP_ERROR.ERROR_PARSE_FAILED,
		RESPONSE_EMPTY = (uint)NetCore.HTTP_ERROR.ERROR_NULL_RESPONSE,
	}
}
