/*
 * Declares system error codes; ERROR_NONE, the only member, is 0.
 */
namespace SystemError
{
	public enum ERROR_CODE
	{
		ERROR_NONE,
	}
}
