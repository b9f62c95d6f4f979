using NetCore;

/// <summary>
/// How a network error is handled: whether the game must start over after it, and what the error
/// dialog says.
/// </summary>
public static class NetworkManager
{
	public enum Error : uint
	{
		Success = (uint)HTTP_ERROR.ERROR_NONE,
	}

	/// <summary>
	/// False for errors after which the same step can be tried again (no connection, the request
	/// or reply lost, a timeout, the server busy) and for the server's refusals that come from the
	/// player's own limits, stock, shop and store purchases (ERROR_USER_HP_ZERO to
	/// ERROR_CLIENT_PURCHASE: the screens that meet them show them and go on, as the purchase
	/// error check does for the store codes), for the gacha's refusals but the failed draw that
	/// HTTP_ERROR marks fatal, a notice already deleted and a security code the server can't use
	/// (the menus that meet them show them and stay); true for every other error, after which the
	/// game goes back to its title.
	/// </summary>
	public static bool IsFatalError(uint error)
	{
		if (error >= (uint)HTTP_ERROR.ERROR_USER_HP_ZERO && error <= (uint)HTTP_ERROR.ERROR_CLIENT_PURCHASE) {
			return false;
		}
		if (error >= (uint)HTTP_ERROR.SSL_ERROR_GACHA_NO_ID && error <= (uint)HTTP_ERROR.SSL_ERROR_GACHA_NOT_ENOUGH_RICH) {
			return error == (uint)HTTP_ERROR.SSL_ERROR_GACHA_DRAW_FAILED;
		}
		switch ((HTTP_ERROR)error) {
		case HTTP_ERROR.ERROR_NONE:
		case HTTP_ERROR.ERROR_INFO_DELETED_DATA:
		case HTTP_ERROR.ERROR_AUTH_UNUSABLE_PSWD:
		case HTTP_ERROR.ERROR_CONECCTION_DISABLE:
		case HTTP_ERROR.ERROR_REQUEST_FAILED:
		case HTTP_ERROR.ERROR_RESPONSE_FAILED:
		case HTTP_ERROR.ERROR_REQUEST_TIMEOOUT:
		case HTTP_ERROR.ERROR_SERVICE_UNAVAILABLE:
		case HTTP_ERROR.ERROR_GATEWAY_TIMEOUT:
			return false;
		default:
			return true;
		}
	}

	/// <summary>
	/// The dialog text for an error. The message texts live in the text packs, which are not
	/// here, so the text is the error code itself (four hex digits).
	/// </summary>
	public static string GetErrorMessage(uint error, bool is_fatal = false, bool with_code = true)
	{
		return error.ToString("X4");
	}
}
