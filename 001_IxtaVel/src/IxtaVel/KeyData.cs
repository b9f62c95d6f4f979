namespace IxtaVel
{
	/// <summary>
	/// Size of the login key the requests send.
	/// </summary>
	public static class KeyData
	{
		public const int LOGIN_KEY_SIZE = (int)NET_TYPE.LOGIN_KEY_SIZE;
	}
}
