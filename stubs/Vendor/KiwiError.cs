// Stand-in for the Kiwi SDK's error texts (KiwiError.Message): the SDK's texts are not here, so a
// status is shown as its number.
public static class KiwiError
{
	public static class Message
	{
		public static string Get(int status)
		{
			return string.Format("(K-{0})", status);
		}
	}
}
