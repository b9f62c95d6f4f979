// Stand-in for the PartyTrack SDK (Partytrack) that PartyTrackLaunch.cs calls: nothing is sent
// anywhere from this machine.
public static class Partytrack
{
	public const string ClientID = "client_id";

	public static void start(int appId, string appKey)
	{
	}

	public static void sendEvent(int eventId)
	{
	}

	public static void sendPayment(string itemName, int itemNum, string currency, double itemPrice)
	{
	}

	public static void setConfigure(string key, string value)
	{
	}
}
