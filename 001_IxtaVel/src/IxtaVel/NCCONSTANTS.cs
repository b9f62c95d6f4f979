namespace IxtaVel
{
	/// <summary>
	/// Field sizes of the sign-in reply (ReqAuth): the plus pass and the friend code are sent with
	/// one more byte for their terminator, the login key without.
	/// </summary>
	public static class NCCONSTANTS
	{
		public const uint PLUS_PASS_RECEPT_NSIZE = 16;
		public const uint URL_F_CODE_SIZE = 16;

		public enum LOGIN_KEY_SETUP_ID : uint
		{
			LOGIN_KEY_SIZE = KeyData.LOGIN_KEY_SIZE,
		}
	}
}
