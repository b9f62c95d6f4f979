// Stand-in for the Kiwi SDK's payment error codes (Payments.ERROR). The SDK's values are not here:
// NOCONNECTION is 0x1001, the code the game itself shows with Kiwi.STATUS_NOCONNECTION
// (JewelPurchase.cs); NOLOGIN is this stand-in's own. The gutted PaymentManager.StartPayments code
// 0x1100 is neither, so it takes the game's general Kiwi error branch.
public static class Payments
{
	public enum ERROR
	{
		NOCONNECTION = 0x1001,
		NOLOGIN = 0x1002,
	}
}
