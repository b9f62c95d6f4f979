/// <summary>
/// Definitions of the gacha and idol reply handlers.
/// </summary>
public class Definition
{
	/// <summary>
	/// Codes of the error a reply handler reports: none, a reply it could not parse, an empty reply (the values of NetCore.HTTP_ERROR).
	/// </summary>
	public enum Error : uint
	{
		ERROR_CODE_NO_ERROR = (uint)NetCore.HTTP_ERROR.ERROR_NONE,
		ERROR_CODE_FORMAT_NOT_JSON = (uint)NetCore.HTTP_ERROR.ERROR_PARSE_FAILED,
		ERROR_CODE_RESPONSE_BODY_EMPTY = (uint)NetCore.HTTP_ERROR.ERROR_NULL_RESPONSE,
	}
}
