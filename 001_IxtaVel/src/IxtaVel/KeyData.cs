namespace IxtaVel
{
	/// <summary>
	/// Size of the login key the requests send.
	/// </summary>
	public static class KeyData
	{
		public const uint LOGIN_KEY_SIZE = 20;
	}
}
