namespace IxtaVel
{
	/// <summary>
	/// Field sizes of the sign-in reply (ReqAuth): the plus pass and the friend code are sent with
	/// one more byte for their terminator, the login key without.
	/// </summary>
	public static class NCCONSTANTS
	{
		public const uint PLUS_PASS_RECEPT_NSIZE = (uint)NET_TYPE.PLUS_PASS_SIZE;
		public const uint URL_F_CODE_SIZE = (uint)NET_TYPE.FCODE_SIZE;

		public enum LOGIN_KEY_SETUP_ID : uint
		{
			LOGIN_KEY_SIZE = (uint)NET_TYPE.LOGIN_KEY_SIZE,
		}
	}
}
