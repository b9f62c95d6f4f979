/// <summary>
/// Error codes the client itself reports. None/System/UnpackError are the results the reply
/// handlers set; ERROR_CODE holds the transport failures that NetCore.HttpRequest reports, in
/// the client and HTTP ranges of NetCore.HTTP_ERROR.
/// </summary>
public class ErrorCode
{
	public const uint None = (uint)NetCore.HTTP_ERROR.ERROR_NONE;
	public const uint System = (uint)NetCore.HTTP_ERROR.ERROR_PARSE_FAILED;			// The reply could not be parsed
	public const uint UnpackError = (uint)NetCore.HTTP_ERROR.ERROR_NULL_RESPONSE;	// The reply was empty

	public enum ERROR_CODE : int
	{
		ERROR_CONNECTION_ENV_NONE = (int)NetCore.HTTP_ERROR.ERROR_CONECCTION_DISABLE,	// Offline
		ERROR_CONNECTION_SEND = (int)NetCore.HTTP_ERROR.ERROR_REQUEST_FAILED,
		ERROR_CONNECTION_RECIEVE = (int)NetCore.HTTP_ERROR.ERROR_RESPONSE_FAILED,
		ERROR_CRYPT_URIERY = (int)NetCore.HTTP_ERROR.ERROR_CRYPT_FAILED,
		ERROR_REQUEST = (int)NetCore.HTTP_ERROR.ERROR_BAD_REQUEST,			// 400
		ERROR_NOT_LOGIN = (int)NetCore.HTTP_ERROR.ERROR_UNAUTHORIZED,		// 401
		ERROR_FORBIDDEN = (int)NetCore.HTTP_ERROR.ERROR_FORBIDDEN,			// 403
		ERROR_NOT_FOUND = (int)NetCore.HTTP_ERROR.ERROR_NOT_FOUND,			// 404
		ERROR_NOT_ALLOW = (int)NetCore.HTTP_ERROR.ERROR_METHOD_NOT_ALLOWED,	// 405
		ERROR_TIMEOUT = (int)NetCore.HTTP_ERROR.ERROR_REQUEST_TIMEOOUT,		// 408
		ERROR_REQUEST_OTHER = (int)NetCore.HTTP_ERROR.ERROR_UNKNOWN_REQUEST_ERROR,	// other 4xx
		ERROR_INTERNAL = (int)NetCore.HTTP_ERROR.ERROR_SERVER_ERROR,			// 500
		ERROR_GATEWAY = (int)NetCore.HTTP_ERROR.ERROR_BAD_GATEWAY,			// 502
		ERROR_TOO_MANY = (int)NetCore.HTTP_ERROR.ERROR_SERVICE_UNAVAILABLE,	// 503
		ERROR_GATEWAY_TIMEOUT = (int)NetCore.HTTP_ERROR.ERROR_GATEWAY_TIMEOUT,	// 504
		ERROR_INTERNAL_OTHER = (int)NetCore.HTTP_ERROR.ERROR_UNKNOWN_SERVER_ERROR,	// other 5xx
		ERROR_BADSTATUS_OTHER = (int)NetCore.HTTP_ERROR.ERROR_UNKNOWN_HTTP_ERROR_BASE,	// + the status code
	}
}
