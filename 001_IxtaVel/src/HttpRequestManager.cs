using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using IxtaVel;

/// <summary>
/// Sends the queued RequestData one at a time, each through its own NetCore.HttpRequest, with the
/// login key and the crypt flag. There is no update of its own: the callers poll IsStarted and
/// IsBusy every frame, and each poll moves the queue on (a finished request is dropped and the
/// next one started). The Req classes call their completion callbacks on worker threads; those
/// reach SetError, which records the error that IsError/GetErrorCode report until ClearError.
/// </summary>
public static class HttpRequestManager
{
	// Requests are always sent encrypted (Camellia, zlib above 1 KB), with HttpRequest's default key.
	private const bool CRYPT = true;
	// Version sent by ENTRY and AUTH.
	private const string CLIENT_VERSION = "1.0.0";

	private static readonly object s_lock = new object();
	private static readonly Queue<RequestData> s_queue = new Queue<RequestData>();
	private static RequestData s_current;
	private static int s_lastId;
	private static int s_startedId;
	private static bool s_isError;
	private static uint s_errorCode;
	private static readonly Stopwatch s_clock = Stopwatch.StartNew();
	private static double s_lastTime;

	/// <summary>
	/// Queues a request and gives it its ID. False for a request without a Req object.
	/// </summary>
	public static bool AddRequest(RequestData request)
	{
		if (request == null || request.Request == null) {
			DebugUtil.LogError("HttpRequestManager.AddRequest : no request");
			return false;
		}
		lock (s_lock) {
			request.ID = ++s_lastId;
			s_queue.Enqueue(request);
		}
		Update();
		return true;
	}

	/// <summary>
	/// True once the request with this ID has been sent (or has failed to be sent).
	/// </summary>
	public static bool IsStarted(int id)
	{
		Update();
		lock (s_lock) {
			return id <= s_startedId;
		}
	}

	/// <summary>
	/// True while a request is running or waiting.
	/// </summary>
	public static bool IsBusy()
	{
		Update();
		lock (s_lock) {
			return s_current != null || s_queue.Count > 0;
		}
	}

	public static bool IsError()
	{
		lock (s_lock) {
			return s_isError;
		}
	}

	public static uint GetErrorCode()
	{
		lock (s_lock) {
			return s_errorCode;
		}
	}

	public static void ClearError()
	{
		lock (s_lock) {
			s_isError = false;
			s_errorCode = 0;
		}
	}

	/// <summary>
	/// Called by every RequestData result handler. A non-zero error is recorded and the result
	/// still goes on to the caller's callback (false). The result of a cancelled (timed out)
	/// request is dropped (true): the queue reports it through RequestData.CancelCallback.
	/// </summary>
	public static bool SetError(uint error, RequestData.TYPE type, bool isCanceled)
	{
		if (isCanceled) {
			return true;
		}
		if (error != 0) {
			DebugUtil.LogWarning("HttpRequestManager : " + type + " error " + error);
			lock (s_lock) {
				s_isError = true;
				s_errorCode = error;
			}
		}
		return false;
	}

	// Moves the queue on: counts the running request's time, drops it when its thread is done,
	// and starts the next one.
	private static void Update()
	{
		lock (s_lock) {
			double now = s_clock.Elapsed.TotalSeconds;
			float dt = (float)(now - s_lastTime);
			s_lastTime = now;

			if (s_current != null) {
				s_current.AddTimer(dt);
				if (s_current.Request != null && s_current.Request.IsRun()) {
					return;
				}
				if (s_current.IsCanceled() && !s_current.IsComp()) {
					Fail(s_current, (uint)NetCore.HTTP_ERROR.ERROR_REQUEST_TIMEOOUT);
				} else {
					s_current.Status = RequestData.STATUS.END;
				}
				s_current = null;
			}

			while (s_current == null && s_queue.Count > 0) {
				RequestData request = s_queue.Dequeue();
				s_startedId = request.ID;
				request.Setup();
				if (Send(request)) {
					s_current = request;
				} else {
					DebugUtil.LogError("HttpRequestManager : " + request.Type + " could not be sent");
					Fail(request, (uint)NetCore.HTTP_ERROR.ERROR_REQUEST_FAILED);
				}
			}
		}
	}

	// Reports error to the request's callback without a result.
	private static void Fail(RequestData request, uint error)
	{
		request.Status = RequestData.STATUS.ERROR;
		s_isError = true;
		s_errorCode = error;
		request.CancelCallback(error);
	}

	// The login key as the Req classes send it: its ASCII text in 20 zero-padded bytes.
	private static byte[] LoginKey()
	{
		byte[] key = new byte[KeyData.LOGIN_KEY_SIZE];
		byte[] text = Encoding.ASCII.GetBytes(global::UserData.GetLoginKeyString() ?? string.Empty);
		Array.Copy(text, key, Math.Min(text.Length, KeyData.LOGIN_KEY_SIZE));
		return key;
	}

	// Starts the Req object of the request with the request's parameters (RequestData.SetParam,
	// in the order its senders give them) and the request's own result handler.
	private static bool Send(RequestData request)
	{
		NetCore.HttpRequest req = request.Request;
		switch (request.Type) {
		case RequestData.TYPE.ENTRY:
			return ((ReqEntry)req).StartEntryAsync(CLIENT_VERSION, CRYPT, request.EntryCallback);

		case RequestData.TYPE.AUTH_CREATE:
			return ((ReqAuth)req).StartCreateAuthAsync(CLIENT_VERSION, string.Empty, DeviceInfo.GetSerialID(), CRYPT, request.AuthCallback);
		case RequestData.TYPE.AUTH_CONTINUE:
			return ((ReqAuth)req).StartContinueAuthAsync(CLIENT_VERSION, (string)request.GetParam(0), (string)request.GetParam(1), string.Empty, DeviceInfo.GetSerialID(), CRYPT, request.AuthCallback);
		case RequestData.TYPE.AUTH_USE:
			return ((ReqAuth)req).StartUseAuthAsync(CLIENT_VERSION, (string)request.GetParam(0), (string)request.GetParam(1), string.Empty, DeviceInfo.GetSerialID(), CRYPT, request.AuthCallback);

		case RequestData.TYPE.COMMUNICATE:
			return ((ReqCommunicate)req).StartAsync(LoginKey(), (byte[])request.GetParam(0), Convert.ToInt32(request.GetParam(1)), CRYPT, request.CommunicateCallback);

		case RequestData.TYPE.CERT_REGISTRY_CODE:
			return ((ReqCertRegistryCode)req).StartAsync(LoginKey(), (string)request.GetParam(0), CRYPT, request.CertRegistryCodeCallback);

		case RequestData.TYPE.OTHER_USER_FCODE:
			return ((ReqGetOthersUserData)req).StartGetOthersUserDataAsync(LoginKey(), (string)request.GetParam(0), CRYPT, request.GetOtherUserDataCallback);

		case RequestData.TYPE.EATFOOD:
			return ((ReqNotifyEatFood)req).StartAsync(LoginKey(), Convert.ToInt32(request.GetParam(0)), Convert.ToInt32(request.GetParam(1)), CRYPT, request.NotifyEatFoodCallback);

		case RequestData.TYPE.CHANGE_USERNAME:
			return ((ReqChangeProfileData)req).StartChangeUserNameAsync(LoginKey(), (string)request.GetParam(0), CRYPT, request.ChangeProfileDataCallback);
		case RequestData.TYPE.CHANGE_SHOPNAME:
			return ((ReqChangeProfileData)req).StartChangeShopNameAsync(LoginKey(), (string)request.GetParam(0), CRYPT, request.ChangeProfileDataCallback);
		case RequestData.TYPE.CHANGE_COMMENT_HELLO:
			return ((ReqChangeProfileData)req).StartChangeHelloCommentAsync(LoginKey(), (string)request.GetParam(0), CRYPT, request.ChangeProfileDataCallback);
		case RequestData.TYPE.CHANGE_COMMENT_EAT:
			return ((ReqChangeProfileData)req).StartChangeEatCommentAsync(LoginKey(), (string)request.GetParam(0), CRYPT, request.ChangeProfileDataCallback);
		case RequestData.TYPE.CHANGE_COMMENT_WELCOME:
			return ((ReqChangeProfileData)req).StartChangeWelComeCommentAsync(LoginKey(), (string)request.GetParam(0), CRYPT, request.ChangeProfileDataCallback);
		case RequestData.TYPE.CHANGE_COMMENT_GOODBY:
			return ((ReqChangeProfileData)req).StartChangeGoodbyeCommentAsync(LoginKey(), (string)request.GetParam(0), CRYPT, request.ChangeProfileDataCallback);

		case RequestData.TYPE.CHANGE_SECURITYCODE:
			return ((ReqChangePPSecurityCode)req).StartChangePPSecurityCodeAsync(LoginKey(), (string)request.GetParam(0), CRYPT, request.ChangePPSecurityCodeCallback);

		case RequestData.TYPE.RESTAURANT:
			return ((ReqNotifyRestaurantEvent)req).StartNotifyAsync(LoginKey(), CRYPT, request.RestaurantEventCallback);
		case RequestData.TYPE.RESTAURANT_COOK:
			return ((ReqNotifyRestaurantEvent)req).StartCreateAsync(LoginKey(),
				Convert.ToInt32(request.GetParam(0)), Convert.ToInt32(request.GetParam(1)), Convert.ToInt32(request.GetParam(2)),
				Convert.ToInt32(request.GetParam(3)), Convert.ToInt32(request.GetParam(4)), CRYPT, request.RestaurantEventCallback);
		case RequestData.TYPE.RESTAURANT_BONUS:
			return ((ReqNotifyRestaurantEvent)req).StartBonusAsync(LoginKey(), CRYPT, request.RestaurantEventCallback);
		case RequestData.TYPE.RESTAURANT_LOGIN:
			return ((ReqNotifyRestaurantEvent)req).StartLoginAsync(LoginKey(), CRYPT, request.RestaurantEventCallback);

		case RequestData.TYPE.PURCHASE_KIWISTORE_RESERVE:
			return ((ReqPurchaseKiwiStoreReserve)req).StartPurchaseKiwiStoreReserveAsync(LoginKey(), Convert.ToUInt32(request.GetParam(0)), CRYPT, request.PurchaseKiwiStoreReserveCallback);
		case RequestData.TYPE.PURCHASE_KIWISTORE_CONFIRM:
			return ((ReqPurchaseKiwiStoreConfirm)req).StartPurchaseKiwiStoreConfirmAsync(LoginKey(), (PurchaseKiwiStoreReceiptData)request.GetParam(0),
				Convert.ToInt32(request.GetParam(1)), (string)request.GetParam(2), CRYPT, request.PurchaseKiwiStoreConfirmCallback);
		case RequestData.TYPE.PURCHASE_GOOGLESTORE_RESERVE:
			return ((ReqPurchaseGoogleStoreReserve)req).StartPurchaseGoogleStoreReserveAsync(LoginKey(), Convert.ToUInt32(request.GetParam(0)), CRYPT, request.PurchaseGoogleStoreReserveCallback);
		case RequestData.TYPE.PURCHASE_GOOGLESTORE_RESTORE:
			return ((ReqPurchaseGoogleStoreReserve)req).StartPurchaseGoogleStoreRestoreReserveAsync(LoginKey(), CRYPT, request.PurchaseGoogleStoreReserveCallback);
		case RequestData.TYPE.PURCHASE_GOOGLESTORE_CONFIRM:
			return ((ReqPurchaseGoogleStoreConfirm)req).StartPurchaseGoogleStoreConfirmAsync(LoginKey(), (PurchaseGoogleStoreReceiptData)request.GetParam(0),
				Convert.ToInt32(request.GetParam(1)), (string)request.GetParam(2), (byte[])request.GetParam(3), CRYPT, request.PurchaseGoogleStoreConfirmCallback);
		case RequestData.TYPE.PURCHASE_APPSTORE_RESERVE:
			return ((ReqPurchaseAppStoreReserve)req).StartPurchaseAppStoreReserveAsync(LoginKey(), Convert.ToUInt32(request.GetParam(0)), CRYPT, request.PurchaseAppStoreReserveCallback);
		case RequestData.TYPE.PURCHASE_APPSTORE_RESTORE:
			return ((ReqPurchaseAppStoreReserve)req).StartPurchaseAppStoreRestoreReserveAsync(LoginKey(), CRYPT, request.PurchaseAppStoreReserveCallback);
		case RequestData.TYPE.PURCHASE_APPSTORE_CONFIRM:
			return ((ReqPurchaseAppStoreConfirm)req).StartPurchaseAppStoreConfirmAsync(LoginKey(), (PurchaseAppStoreReceiptData)request.GetParam(0),
				Convert.ToInt32(request.GetParam(1)), (string)request.GetParam(2), (byte[])request.GetParam(3), CRYPT, request.PurchaseAppStoreConfirmCallback);

		// The other kinds are sent through COMMUNICATE; nothing queues them as requests of their own.
		default:
			return false;
		}
	}
}
