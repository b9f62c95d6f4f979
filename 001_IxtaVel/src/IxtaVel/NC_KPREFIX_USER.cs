namespace IxtaVel
{
	/// <summary>
	/// Field sizes of user records in the replies.
	/// </summary>
	public static class NC_KPREFIX_USER
	{
		public enum NCKDATAKEY_USR_NAME : uint
		{
			NCKDATAKEY_USR_NAME_VLEN = (uint)NET_TYPE.USER_NAME_SIZE,	// user name bytes, without the terminator
		}
	}
}
