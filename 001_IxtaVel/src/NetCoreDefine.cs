/// <summary>
/// Network definitions: the error code of a request that succeeded.
/// </summary>
public static class NetCoreDefine
{
	public const uint ERROR_NONE = (uint)NetCore.HTTP_ERROR.ERROR_NONE;
}
