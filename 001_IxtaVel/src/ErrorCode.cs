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

	public enum ERROR_CODE : uint
	{
		ERROR_CONNECTION_ENV_NONE = (uint)NetCore.HTTP_ERROR.ERROR_CONECCTION_DISABLE,	// Offline
		ERROR_CONNECTION_SEND = (uint)NetCore.HTTP_ERROR.ERROR_REQUEST_FAILED,
		ERROR_CONNECTION_RECIEVE = (uint)NetCore.HTTP_ERROR.ERROR_RESPONSE_FAILED,
		ERROR_CRYPT_URIERY = (uint)NetCore.HTTP_ERROR.ERROR_CRYPT_FAILED,
		ERROR_REQUEST = (uint)NetCore.HTTP_ERROR.ERROR_BAD_REQUEST,			// 400
		ERROR_NOT_LOGIN = (uint)NetCore.HTTP_ERROR.ERROR_UNAUTHORIZED,		// 401
		ERROR_FORBIDDEN = (uint)NetCore.HTTP_ERROR.ERROR_FORBIDDEN,			// 403
		ERROR_NOT_FOUND = (uint)NetCore.HTTP_ERROR.ERROR_NOT_FOUND,			// 404
		ERROR_NOT_ALLOW = (uint)NetCore.HTTP_ERROR.ERROR_METHOD_NOT_ALLOWED,	// 405
		ERROR_TIMEOUT = (uint)NetCore.HTTP_ERROR.ERROR_REQUEST_TIMEOOUT,		// 408
		ERROR_REQUEST_OTHER = (uint)NetCore.HTTP_ERROR.ERROR_UNKNOWN_REQUEST_ERROR,	// other 4xx
		ERROR_INTERNAL = (uint)NetCore.HTTP_ERROR.ERROR_SERVER_ERROR,			// 500
		ERROR_GATEWAY = (uint)NetCore.HTTP_ERROR.ERROR_BAD_GATEWAY,			// 502
		ERROR_TOO_MANY = (uint)NetCore.HTTP_ERROR.ERROR_SERVICE_UNAVAILABLE,	// 503
		ERROR_GATEWAY_TIMEOUT = (uint)NetCore.HTTP_ERROR.ERROR_GATEWAY_TIMEOUT,	// 504
		ERROR_INTERNAL_OTHER = (uint)NetCore.HTTP_ERROR.ERROR_UNKNOWN_SERVER_ERROR,	// other 5xx
		ERROR_BADSTATUS_OTHER = (uint)NetCore.HTTP_ERROR.ERROR_UNKNOWN_HTTP_ERROR_BASE,	// + the status code
	}
}
