using UnityEngine;

/// <summary>
/// Thin wrappers over billing methods on the current activity; results and errors are read back
/// through the status getters.
/// </summary>
public class BillingPlugin
{
	/// <summary>
	/// Values 0 to 8 mirror Play Billing response codes, 1000 and up the IabHelper helper codes,
	/// and 5000 and up codes of this plugin; GetErrorCode returns an int that can be compared with
	/// these.
	/// </summary>
	public enum ERROR
	{
		// from "Response codes" https://developer.android.com/google/play/billing/billing_reference.html
		OK                       =   0,	// Success
		USER_CANCELLED           =   1,	// User pressed back or canceled a dialog
		BILLING_UNAVAILABLE      =   3,	// Billing APIs are not available on the device/Play Store version not supporting in-app billing
		ITEM_UNAVAILABLE         =   4,	// Requested product/offer is not available for purchase
		DEVELOPER_ERROR          =   5,	// Invalid arguments provided to the API
		ERROR                    =   6,	// Fatal error during the API action
		ITEM_ALREADY_OWNED       =   7,	// Failure to purchase since item is already owned
		ITEM_NOT_OWNED           =   8,	// Failure to consume since item is not owned

		// from "IabHelper start and end error codes" in "Android Plugin Source Without Checker"
		HELPER_ERROR_BASE        =   1000,	// IabHelper start and end error codes base.
		HELPER_REMOTE_EXCEPTION  =   1001,
		HELPER_BAD_RESPONSE      =   1002,
		HELPER_VERIFICATION_FAILED = 1003,
		HELPER_SEND_INTENT_FAILED=   1004,
		HELPER_USER_CANCELLED    =   1005,	// User stopped buy process.
		HELPER_UNKNOWN_PURCHASE_RESPONSE = 1006,	// Unknown purchase reponse.
		HELPER_MISSING_TOKEN     =   1007,
		HELPER_UNKNOWN_ERROR     =   1008,	// Unkown error
		HELPER_SUBSCRIPTIONS_NOT_AVAILABLE = 1009,
		HELPER_INVALID_CONSUMPTION		 = 1010,	// Invalid Consume action.

		// my defines.
		NOT_INITIALIZED          =   5000,	// Billing system is not initialized
		RECEIPT_IS_NULL          =   5001,	// Consume function requires "Purchase->Receipt" when Mode=EXTERNAL
		CONSUME_INVALID_PARAM    =   5002,	// Consume function requires "Purchase->E" & "Purchase->V" when Mode=EXTERNAL
		LOCALDATA_NOT_EXIST      =   5003,	// There are no local Data
		LOCALDATA_LOAD_ERROR     =   5004,	// Failed to load the local data
	}

	///////////////////////////////////////////////////////////////////////////////
	// call Java Function
	private static void Call(string name, params object[] args)
	{
		using (AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject act = cls.GetStatic<AndroidJavaObject>("currentActivity")) {
				act.Call(name, args);
			}
		}
	}

	private static Type Call<Type>(string name, params object[] args)
	{
		Type ret;
		
		using (AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject act = cls.GetStatic<AndroidJavaObject>("currentActivity")) {
				ret = act.Call<Type>(name, args);
			}
		}
		
		return ret;
	}

	///////////////////////////////////////////////////////////////////////////////
	// Initialize & Terminate
	public static bool Initialize(string key="")
	{
		// An empty key is passed through as is; the Java side decides how to treat it.
		return Call<bool>("InitBilling", key);
	}
	
	public static void Terminate()
	{
		Call("TermBilling");
	}
	
	
	///////////////////////////////////////////////////////////////////////////////
	// Purchase & Consume
	public static void StartPurchase(string sku="gas", string payload="")
	{
		// Starts an asynchronous flow and returns at once; poll IsBusy and then GetErrorCode,
		// GetReceipt and GetSignature.
		Call("StartPurchase", sku, payload);
	}
	
	public static void StartConsume()
	{
		Call("StartConsume" );
	}
	
	/// <summary>
	/// The Java method takes receipt first and signature second, the reverse of this method's
	/// parameters; keep the order when changing either side.
	/// </summary>
	public static void StartConsumeWithParam(string signature, string receipt)
	{
		Call("StartConsumeWithParam", receipt, signature );
	}
	
	public static void StartConsumeList()
	{
		// Works on the list read through GetPurchaseListNum and the FromList getters, whose index
		// should stay below that count.
		Call("StartConsumeList" );
	}
	
	///////////////////////////////////////////////////////////////////////////////
	// Status
	public static bool IsBusy()
	{
		return Call<bool>("IsBillingBusy");
	}
	
	public static bool IsSetuped()
	{
		return Call<bool>("IsSetuped");
	}
	
	public static int GetErrorCode()
	{
		return Call<int>("GetBillingErrorCode");
	}
	
	public static string GetSignature()
	{
		return Call<string>("GetSignature");
	}
	
	public static string GetReceipt()
	{
		return Call<string>("GetReceipt");
	}
	
	public static int GetPurchaseListNum()
	{
		return Call<int>("GetPurchaseListNum");
	}
	
	public static void ClearPurchastList()
	{
		Call("ClearPurchaseList");
	}
	
	public static string GetSignatureFromList(int index)
	{
		return Call<string>("GetSignatureFromList", index);
	}
	
	public static string GetReceiptFromList(int index)
	{
		return Call<string>("GetReceiptFromList", index);
	}
	
	///////////////////////////////////////////////////////////////////////////////
	// Debug
	public static string GetLog()
	{
		return Call<string>("GetBillingPluginLog");
	}
	
	public static void ClearLog()
	{
		Call("ClearBillingPluginLog");
	}
}
