namespace IxtaVel
{
	/// <summary>
	/// Results of the recipe and ranking requests (the values of NetCore.HTTP_ERROR).
	/// </summary>
	public enum COMMON_ERROR_CODE : uint
	{
		SUCCESS = (uint)NetCore.HTTP_ERROR.ERROR_NONE,
		FAIL = (uint)NetCore.HTTP_ERROR.ERROR_PARSE_FAILED,
		INVALID_PARAMETOR = (uint)NetCore.HTTP_ERROR.ERROR_ILLEGAL_PARAM,
	}
}
