// Stand-in for the Google Play billing SDK's error texts (IABError.Message): the SDK's texts are not
// here, so a code is shown as its number.
public static class IABError
{
	public static class Message
	{
		public static string Get(int code)
		{
			return string.Format("(G-{0,4:d4})", code);
		}
	}
}
