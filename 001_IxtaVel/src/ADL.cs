/// <summary>
/// Keys of the download data type reply (GET_DOWNLOAD_DATA_TYPE).
/// </summary>
public enum ADL
{
	S2C_VER_LIST = 0,
	S2C_DL_INFO = 1,
	S2C_RESULT = 2,
	S2C_DL_URL = 3,
	S2C_VER_NAME_LIST = 4,
}
