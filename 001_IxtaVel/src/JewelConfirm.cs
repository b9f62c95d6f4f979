/*
 * Drives a state machine, advanced once per frame from Update, that finds in-app purchases the
 * server has not yet credited and confirms them. CheckReceipt loads any locally stored purchase
 * pack. StartConfirm then takes one of three routes: with a pack, a notice leads to server
 * confirmation (App Store wallet) or a server restore step (other wallets); with no pack and a
 * Google wallet, it asks the billing plugin for unconsumed purchases. Coroutines send HTTP
 * requests, their callbacks fill fields, and dialog handlers choose the next STEP once the user
 * taps OK. Reaching STEP.END clears the logs, drops IsBusy and sets IsFinished for callers that
 * poll them.
 */
using System;
using UnityEngine;
using IxtaVel;


public class JewelConfirm : MonoBehaviour
{
	/// <summary>
	/// Update acts only in CONFIRM, INIT_BILLING, CONSUME_BILLING, BUSY_CONSUME, RESTART and END.
	/// In every other state it waits for a coroutine, the billing plugin or a dialog handler to set
	/// Step.
	/// </summary>
	private enum STEP
	{
		IDLE,
		DLG,
		START, // IAB付与開始
		BUSY_PRODUCTLIST,
		CONFIRM,
		BUSY_CONFIRM,
		INIT_BILLING,
		RESERVE_RESTORE,
		CONSUME_BILLING,
		BUSY_CONSUME,
		BUSY_IAP,
		APPRESTORE,
		BUSY_APPRESTORE,
		APPRESERVE,
		BUSY_APPRESERVE,
		RESTART,
		IAB_REPORT,
		END,	// IAB付与正常終了
	}
	private const string PRODUCT_ID_PREFIX = "jp.garvetra.tokimekirestaurant.";
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it points at the most recently awakened component.
	/// </summary>
	private static JewelConfirm s_Instance = null; //!< インスタンス

	private STEP m_eStep = STEP.IDLE;
	private UIController m_UIController = null;

	/// <summary>
	/// Filled through the out parameter of the pack parsers and reset to 0 in ConsumeBilling. A
	/// payment is tracked only when it is above zero.
	/// </summary>
	private uint m_price = 0;
	private string m_confirmText = null;
	private bool m_isBusy = false;
	private bool m_isError = false;
	/// <summary>
	/// Serialized purchase pack read from local storage. A non-null value means a purchase is
	/// waiting for server confirmation.
	/// </summary>
	private byte[] m_purchaseInfo = null;
	private bool m_isRestaurant = false;
	/// <summary>
	/// One-shot flag set by the confirm callbacks and consumed by CallPartyTrackFunc on the next
	/// Update.
	/// </summary>
	private bool m_isPartyTrack = false;
	private bool m_jewelShopProduct = false;
	private bool m_isFatal = false;
	private bool m_isConfirmed = false;
	private bool m_isFinish = false;
	private string m_purchaseType = null;
	private bool m_showError = false;
	/// <summary>
	/// Billing error code sent with the error report. BillingError also tests it to decide between
	/// ending quietly, showing a dialog and reporting.
	/// </summary>
	private int m_errorCodeForReport = 0;
	private string m_errorStringForReport = string.Empty;

	private Logger m_Logger = null;

	/// <summary>
	/// Server restore response whose ticket id is the key for re-saving receipts. StartConfirm
	/// resets it to null on the Google route.
	/// </summary>
	private PurchaseGoogleStoreReserve m_reserveGoogleStore = null;
	private string m_signature;
	private string m_receipt;

	public static JewelConfirm Instance
	{
		get { return s_Instance; }
	}

	public bool IsBusy
	{
		get { return m_isBusy; }
		private set { m_isBusy = value; }
	}

	public bool IsError
	{
		get { return m_isError; }
		private set { m_isError = value; }
	}

	public bool IsFatal
	{
		get { return m_isFatal; }
		private set { m_isFatal = value; }
	}

	public bool IsConfirmed
	{
		get { return m_isConfirmed; }
		private set { m_isConfirmed = value; }
	}

	public bool IsFinished
	{
		get { return m_isFinish; }
		private set { m_isFinish = value; }
	}

	bool IsRestaurant
	{
		get { return m_isRestaurant; }
		set { m_isRestaurant = value; }
	}

	bool IsForceRestoreCheck
	{
		get
		{
			return false;
		}
	}

	private STEP Step
	{
		get { return m_eStep; }
		set
		{
			// Each transition is logged, which makes the flow easy to trace.
			DebugUtil.Log(m_eStep + " -> " + value);
			m_eStep = value;
		}
	}

	private UIController UICtrl
	{
		get
		{
			// Looked up lazily and dropped in OnLevelWasLoaded, so the controller is found again
			// in each new scene.
			if (m_UIController == null) {
				m_UIController = GameObject.Find("HUDCamera/Root").GetComponent<UIController>();
			}

			return m_UIController;
		}
	}

	public bool CheckReceipt()
	{
		// Clears the state left by a previous run before loading. For the App Store wallet it
		// returns true only when a pack exists; for any other wallet it returns true whatever
		// LoadBillingInfo yields, and StartConfirm then tests m_purchaseInfo itself.
		m_purchaseInfo = null;
		m_isConfirmed = false;

		m_errorCodeForReport = 0;
		m_errorStringForReport = string.Empty;

		OTHER_WALLET_TYPE type = UserData.GetWalletType();
		if (type == OTHER_WALLET_TYPE.APPSTORE) {
			m_purchaseInfo = JewelWork.LoadPurchaseInfo();
			if (m_purchaseInfo != null) return true;
		} else {
			m_purchaseInfo = JewelWork.LoadBillingInfo();
			return true;
		}

		return false;
	}

	public bool StartConfirm(bool isRestaurant = false, bool forceRestoreCheck = false, bool showError = false, bool restart = false)
	{
		// Call after CheckReceipt, because the route depends on m_purchaseInfo. With restart true
		// the logs are kept, so an error report after a retry still carries the earlier steps.
		if (!restart) {
			ClearAllLog();
		}
		IsError = false;

		IsRestaurant = isRestaurant;
		IsFatal = false;
		IsFinished = false;
		m_showError = showError;
		// Logs True when no local pack was found.
		m_Logger.AddLog("Check LocalData : " + (m_purchaseInfo == null));

		if (m_purchaseInfo != null) {
			if (UserData.GetWalletType() == OTHER_WALLET_TYPE.APPSTORE) {
				IsBusy = true;
				// After the notice's OK, DefaultDialogHandler moves to CONFIRM and Update calls
				// RequestConfirm.
				ShowDialogUnregisterPurchaseInfo(STEP.CONFIRM);
			} else {
				IsBusy = true;
				// After OK, DefaultDialogHandler starts SendRequestGoogleStoreRestore, which
				// re-saves the pack under a fresh ticket id.
				ShowDialogUnregisterPurchaseInfo(STEP.RESERVE_RESTORE);
			}
			return true;
		}
		else if (UserData.GetWalletType() == OTHER_WALLET_TYPE.GOOGLE) {
			IsBusy = true;
			m_reserveGoogleStore = null;
			ShowAccess(true);
			Step = STEP.INIT_BILLING;
			// Initialisation runs in the plugin. InitBilling polls it each frame until it is no
			// longer busy.
			InAppBillingManager.Instance.Initialize();
			return true;
		}

		// Nothing to recover. Returning false tells the caller no flow started, and Update's END
		// case still sets IsFinished.
		Step = STEP.END;
		return false;
	}

	private void Awake()
	{
		s_Instance = this;
	}

	private void OnDestroy()
	{
		s_Instance = null;
	}

	private void Start()
	{
		Step = STEP.IDLE;
		m_Logger = new Logger();
	}

	private void Update()
	{
		// Runs before the state switch, so a flag set by a confirm callback is consumed on the
		// frame after it was set.
		CallPartyTrackFunc();

		switch (Step) {
		case STEP.IDLE:
		case STEP.DLG:
			break;

		case STEP.START:
			break;
		case STEP.BUSY_PRODUCTLIST:
			break;

		case STEP.CONFIRM:
			RequestConfirm();
			break;

		case STEP.BUSY_CONFIRM:
			//* request busy 
			break;

		case STEP.INIT_BILLING:
			InitBilling();
			break;

		case STEP.RESERVE_RESTORE:
			//* request busy 
			break;

		case STEP.CONSUME_BILLING:
			ConsumeBilling();
			break;

		case STEP.BUSY_CONSUME:
			ConsumeUpdate();
			break;

		case STEP.BUSY_IAP:
			break;

		case STEP.APPRESTORE:
			break;

		case STEP.BUSY_APPRESTORE:
			break;

		case STEP.APPRESERVE:
			break;

		case STEP.BUSY_APPRESERVE:
			break;

		case STEP.RESTART:
			// Runs after a successful confirmation, when m_purchaseInfo has already been cleared.
			// An App Store wallet therefore goes straight to END, while a Google wallet queries
			// the plugin again for further purchases.
			StartConfirm(IsRestaurant, IsForceRestoreCheck, m_showError, true);
			break;

		case STEP.IAB_REPORT:
			//* request busy 
			break;

		case STEP.END:
			ClearAllLog();
			ShowAccess(false);
			IsBusy = false;
			IsFinished = true;

			Step = STEP.IDLE;
			break;
		}
	}

	private void OnLevelWasLoaded(int level)
	{
		// レベルが切り替わるタイミングでUIControllerの参照を削除
		m_UIController = null;
	}

	private void RequestConfirm()
	{
		// Parses the pack into receipt data and price. A null parse ends the flow. Step moves to
		// BUSY_CONFIRM before the coroutine starts, so the next Update does not send a second
		// request.
		if (m_purchaseInfo != null) {
			OTHER_WALLET_TYPE type = UserData.GetWalletType();
			if (type == OTHER_WALLET_TYPE.APPSTORE) {
				PurchaseKiwiStoreReceiptData receiptData =
					JewelWork.ParseKiwiPurchaseDataPack(m_purchaseInfo, out m_price);
				if (receiptData == null) {
					DebugUtil.LogError("KiwiStore:storeReceiptData is null");
					Step = STEP.END;
				} else {
					Step = STEP.BUSY_CONFIRM;
					this.StartCoroutine(this.SendRequestKiwiStoreConfirm(receiptData));
				}
			} else {
				PurchaseGoogleStoreReceiptData receiptData =
					JewelWork.ParseGooglePurchaseDataPack(m_purchaseInfo, out m_price);
				if (receiptData == null) {
					DebugUtil.LogError("Google:storeReceiptData is null");
					Step = STEP.END;
				} else {
					Step = STEP.BUSY_CONFIRM;
					this.StartCoroutine(this.SendRequestGoogleStoreConfirm(receiptData));
				}
			}
		} else {
			Step = STEP.END;
		}
	}


	private void CheckRequestError(uint error, bool billing = false)
	{
		// Sets IsError for any code, including 1, which ends the flow without a dialog.
		bool isFatalError = NetworkManager.IsFatalError(error);
		bool isShowDialog = false;

		IsError = true;

		// 再送しない場合は無視
		if (error == 1) {
			Step = STEP.END;
			return;
		}

		this.IsFatal = isFatalError;
		if (isFatalError) {
			// errorCode にフラグが立っている場合(リトライなしのエラー) 
			isShowDialog = true;
		} else {
			isShowDialog = true;
			switch (error) {
			case (uint)NetCore.HTTP_ERROR.ERROR_STORE_PROCESSED_TICKET:		// ストア購入時IDは既に処理された。
			case (uint)NetCore.HTTP_ERROR.ERROR_STORE_PROCESSED_SPECIFICATION:	// レシート内容が不正です。
			case (uint)NetCore.HTTP_ERROR.ERROR_STORE_GOOGLE_INVALID_RECEIPT: // Receiptが間違ってる
			{
				// これらのエラーはリトライしてはいけない
				if (billing) {
					// billing selects which store is cleared: Google billing info or App Store
					// purchase info. Removing it stops the same rejected receipt from being sent
					// again.
					JewelWork.RemoveBillingInfo();
				} else {
					JewelWork.RemovePurchaseInfo();
				}
			} break;

			case (uint)NetCore.HTTP_ERROR.ERROR_CLIENT_PURCHASE:	// 購入処理失敗
			{
				// No dialog, so the code below ends the flow directly.
				isShowDialog = false;
			} break;
			}
		}

		if (isShowDialog) {
			this.ShowNetworkErrorDialog(error);
		} else {
			// ダイアログをださない場合は、復元処理完了とする
			Step = STEP.END;
		}
	}


	private System.Collections.IEnumerator SendRequestKiwiStoreConfirm(PurchaseKiwiStoreReceiptData receiptData)
	{
		// User data is refreshed only when the confirm request succeeded. Errors are read
		// afterwards from HttpRequestManager's shared error state.
		yield return StartCoroutine(RequestKiwiStoreConfirm(receiptData));

		if (HttpRequestManager.IsError()) {
			uint error = HttpRequestManager.GetErrorCode();
			HttpRequestManager.ClearError();
			CheckRequestError(error);
		} else {
			yield return StartCoroutine(RequestSimpleUserData());
		}
	}

	private System.Collections.IEnumerator RequestKiwiStoreConfirm(PurchaseKiwiStoreReceiptData receiptData)
	{
		RequestData request = new RequestData(RequestData.TYPE.PURCHASE_KIWISTORE_CONFIRM);
		request.SetParam(
			receiptData,
			0,
			string.Empty);
		request.SetCallback(new ReqPurchaseKiwiStoreConfirm.CompCbFunc(this.RequestKiwiStoreConfirmCallback));

		HttpRequestManager.AddRequest(request);
		// Waits in two phases: first until the queued request has started, then until the manager
		// is idle.
		while (HttpRequestManager.IsStarted(request.ID) == false)
			yield return 0;
		while (HttpRequestManager.IsBusy())
			yield return 0;
	}

	private void RequestKiwiStoreConfirmCallback(uint error, PurchaseKiwiStoreConfirm res)
	{
		// On success, keeps the product name for the completion message, raises the tracking flag
		// and deletes the local pack so it is not confirmed twice.
		if (error == 0) {
			this.IsConfirmed = true;
			m_confirmText = res.name;
			m_isPartyTrack = true;
			m_purchaseType = "kiwi";
			JewelWork.RemovePurchaseInfo();
		}
	}

	private System.Collections.IEnumerator SendRequestGoogleStoreConfirm(PurchaseGoogleStoreReceiptData receiptData)
	{
		m_Logger.AddLog("Restore:Confirm");

		yield return StartCoroutine(RequestGoogleStoreConfirm(receiptData));

		// On the Google route the logs are cleared once the confirm response arrives, whatever the
		// outcome.
		ClearAllLog();

		if (HttpRequestManager.IsError()) {
			uint error = HttpRequestManager.GetErrorCode();
			HttpRequestManager.ClearError();
			CheckRequestError(error, true);
		} else {
			yield return StartCoroutine(RequestSimpleUserData());
		}
	}

	private System.Collections.IEnumerator RequestGoogleStoreConfirm(PurchaseGoogleStoreReceiptData receiptData)
	{
		RequestData request = new RequestData(RequestData.TYPE.PURCHASE_GOOGLESTORE_CONFIRM);
		// A normal confirm passes a zero error code, an empty message and a one-byte array. The
		// error report fills these same slots with real values.
		request.SetParam(
			receiptData,
			0,
			string.Empty,
			new byte[1]);
		request.SetCallback(new ReqPurchaseGoogleStoreConfirm.CompCbFunc(this.RequestGoogleStoreConfirmCallback));

		HttpRequestManager.AddRequest(request);
		while (HttpRequestManager.IsStarted(request.ID) == false)
			yield return 0;
		while (HttpRequestManager.IsBusy())
			yield return 0;
	}

	private void RequestGoogleStoreConfirmCallback(uint error, PurchaseGoogleStoreConfirm res)
	{
		if (error == 0) {
			this.IsConfirmed = true;
			m_confirmText = res.name;
			m_isPartyTrack = true;
			m_purchaseType = "Google";
			JewelWork.RemoveBillingInfo();
		}
	}

	private System.Collections.IEnumerator RequestGoogleStoreRestore()
	{
		RequestData request = new RequestData(RequestData.TYPE.PURCHASE_GOOGLESTORE_RESTORE);
		request.SetCallback(new ReqPurchaseGoogleStoreReserve.CompCbFunc(this.ReceiveGoogleStoreReserveHandler));

		HttpRequestManager.AddRequest(request);
		while (HttpRequestManager.IsStarted(request.ID) == false)
			yield return 0;
		while (HttpRequestManager.IsBusy())
			yield return 0;
	}

	private void ReceiveGoogleStoreReserveHandler(uint error, PurchaseGoogleStoreReserve res)
	{
		if (error == 0) {
			// Only a successful response is stored. SendRequestGoogleStoreRestore reads its ticket
			// id afterwards.
			m_reserveGoogleStore = res;
			DebugUtil.Log("googlestore_reserve_ticket_id:" + StringUtil.ByteArrayToString(m_reserveGoogleStore.reserve_ticket_id));
		}
	}

	private System.Collections.IEnumerator SendRequestGoogleStoreRestore()
	{
		DebugUtil.Log("SendRequestGoogleStoreRestore");

		m_Logger.AddLog("Start RequestGoogleStoreRestore");
		yield return StartCoroutine(RequestGoogleStoreRestore());
		m_Logger.AddLog("End RequestGoogleStoreRestore");

		if (HttpRequestManager.IsError()) {
			uint error = HttpRequestManager.GetErrorCode();
			HttpRequestManager.ClearError();
			CheckRequestError(error, true);
		} else {
			m_Logger.AddLog(string.Format("Restore\n    ticket_id:{0}",
			                              StringUtil.ByteArrayToString(m_reserveGoogleStore.reserve_ticket_id)));
			// A local pack means StartConfirm led here. Its signature and receipt are re-saved
			// under the new ticket id and then confirmed. Without a pack, InitBilling led here and
			// ConsumeBilling takes the plugin's purchases instead.
			if (m_purchaseInfo != null) {
				byte[] signature;
				byte[] receipt;
				JewelWork.ParseGoogleStoreRestoreDataPack(m_purchaseInfo, out signature, out receipt, out m_price);
				// Cleared before saving, so if the reload below fails, m_purchaseInfo stays null.
				m_purchaseInfo = null;

				string signature_str = System.Text.Encoding.ASCII.GetString(signature);
				string receipt_str = System.Text.Encoding.ASCII.GetString(receipt);
				m_Logger.AddLog(string.Format("LocalPurchase\n    signature:{0}\n    receipt:{1}",
				                              signature_str,
				                              receipt_str));
				bool ret = SaveBillingReceiptInfo(
					m_reserveGoogleStore.reserve_ticket_id, signature_str, receipt_str, m_price);
				if (ret) {
					m_purchaseInfo = JewelWork.LoadBillingInfo();
					if (m_purchaseInfo != null) {
						Step = STEP.CONFIRM;
					} else {
						IsError = true;
						string msg = TextResource.GetText(2228290u);
						// The save succeeded but the reload failed. An error notice is shown, then
						// the flow ends.
						ShowDialogOK(msg, STEP.END);
					}
				} else {
					DebugUtil.LogError("SendRequestGoogleStoreRestore : SaveBillingReceiptInfo is false.");
					Step = STEP.END;
				}
			} else {
				ConsumeBilling();
			}
		}
	}

	private void GoogleStoreErrorReportHandler(uint error, PurchaseGoogleStoreConfirm res)
	{
	}

	private System.Collections.IEnumerator RequestGoogleStoreErrorReport()
	{
		// Reuses the confirm request type with a placeholder receipt. The ticket id is the
		// reserved one if present, otherwise a single zero byte, and it is sent with the error
		// code, its enum name and the compressed logs.
		RequestData request = new RequestData(RequestData.TYPE.PURCHASE_GOOGLESTORE_CONFIRM);
		byte[] emptyData = new byte[1];
		byte[] ticket_id = emptyData;
		if (m_reserveGoogleStore != null && m_reserveGoogleStore.reserve_ticket_id != null) {
			ticket_id = m_reserveGoogleStore.reserve_ticket_id;
		}
		PurchaseGoogleStoreReceiptData dummy = new PurchaseGoogleStoreReceiptData(ticket_id, emptyData, emptyData);

		request.SetParam(
			dummy,
			m_errorCodeForReport,
			((BillingPlugin.ERROR)m_errorCodeForReport).ToString(),
			GetInAppBillingLogData());
		request.SetCallback(new ReqPurchaseGoogleStoreConfirm.CompCbFunc(GoogleStoreErrorReportHandler));

		HttpRequestManager.AddRequest(request);
		while (HttpRequestManager.IsStarted(request.ID) == false)
			yield return 0;
		while (HttpRequestManager.IsBusy())
			yield return 0;
	}

	private System.Collections.IEnumerator SendRequestGoogleStoreErrorReport()
	{
		yield return StartCoroutine(RequestGoogleStoreErrorReport());

		ClearAllLog();

		if (HttpRequestManager.IsError()) {
			uint error = HttpRequestManager.GetErrorCode();
			HttpRequestManager.ClearError();
			CheckRequestError(error, true);
		} else {
			Step = STEP.END;
		}
	}

	private System.Collections.IEnumerator RequestSimpleUserData()
	{
		// Built through CommunicateManager. AddRequest is retried every frame until the manager
		// accepts it.
		int nIndex = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest(nIndex, Communicate.GET_SIMPLE_USER_DATA);
		CommunicateManager.SetCallback(nIndex,
		                               new CommunicateManager.GetSimpleUserDataCallback(RequestSimpleUserdataCallback));
		RequestData request = CommunicateManager.FinishCreateRequest(nIndex);
		while (HttpRequestManager.AddRequest(request) == false)
			yield return 0;
		while (HttpRequestManager.IsStarted(request.ID) == false)
			yield return 0;
		while (HttpRequestManager.IsBusy())
			yield return 0;

		if (HttpRequestManager.IsError()) {
			uint error = HttpRequestManager.GetErrorCode();
			HttpRequestManager.ClearError();
			CheckRequestError(error);
		} else {
			// On success the completion text is formatted with the confirmed product name, and OK
			// leads to RESTART.
			string format = TextResource.GetText(2097209u);
			string msg = string.Format(format, m_confirmText);
			m_purchaseInfo = null;	// 購入完了したので、一旦情報をクリア 
			ShowDialogOK(msg, STEP.RESTART);
		}
	}

	private void RequestSimpleUserdataCallback(uint error, SimpleUserData res)
	{
		if (error == 0) {
			// Restaurant scenes call UpdateUserDataWithoutAccountingForMoney; other scenes call
			// SetSimpleUserData.
			if (IsRestaurant) {
				UserData.UpdateUserDataWithoutAccountingForMoney(res);
			} else {
				UserData.SetSimpleUserData(res);
			}
		}
	}

	private void InitBilling()
	{
		// Polled every frame until the plugin is idle. If error is 0 and purchases exist, a notice
		// leads to RESERVE_RESTORE. If error is 0 with no purchases, the flow ends. Any other
		// error goes to BillingError.
		if (InAppBillingManager.Instance.IsBusy == false) {
			int error = InAppBillingManager.Instance.GetErrorCode();
			m_Logger.AddLog("RestoreCheck InitBilling: " + error);
			if (error == 0) {
				int num = InAppBillingManager.Instance.GetPurchaseListNum();
				m_Logger.AddLog("RestoreCheck: GetPurchaseListNum = " + num);
				if (num > 0) {
					ShowDialogUnregisterPurchaseInfo(STEP.RESERVE_RESTORE);
				} else {
					Step = STEP.END;
				}
			} else {
				m_errorCodeForReport = error;
				BillingError(error);
			}
		}
	}

	private void ConsumeBilling()
	{
		// Takes the first listed purchase that has both a signature and a receipt. It saves that
		// purchase with price 0 and the receipt's ASCII bytes in Base64, starts consuming it and
		// returns. Each pass handles one purchase; RESTART finds any others later.
		int num = InAppBillingManager.Instance.GetPurchaseListNum();
		m_price = 0;

		m_Logger.AddLog("Restore:IAB Consume : purchaseList Num = " + num);

		DebugUtil.Log("PurchaseListNum:" + num);
		for (int i = 0; i < num; ++i) {
			string signature = InAppBillingManager.Instance.GetSignatureFromList(i);
			string receipt = InAppBillingManager.Instance.GetReceiptFromList(i);
			m_Logger.AddLog(string.Format("[{0}]Purchase\n    signature:{1}\n    receipt:{2}",
			                              i,
			                              signature,
			                              receipt));
			DebugUtil.Log("signature:" + signature + ", receipt:" + receipt);
			if (string.IsNullOrEmpty(signature) == false && string.IsNullOrEmpty(receipt) == false) {
				m_signature = signature;
				byte[] receiptBase64 = System.Text.Encoding.ASCII.GetBytes(receipt);
				m_receipt = System.Convert.ToBase64String(receiptBase64);
				bool ret = SaveBillingReceiptInfo(m_reserveGoogleStore.reserve_ticket_id, m_signature, m_receipt, m_price);
				m_Logger.AddLog("Restore:SaveBillingReceiptInfo : ret = " + ret);
				if (ret == true) {
					ShowAccess(true);
					Step = STEP.BUSY_CONSUME;
					// The consume call is given the raw receipt, not the Base64 copy that was
					// saved.
					InAppBillingManager.Instance.StartConsumeWithParam(m_signature, receipt);
					return;
				}
			}
		}

		// Reached when no entry could be saved. The fixed code is reported through BillingError.
		m_errorCodeForReport = 5002;
		BillingError(m_errorCodeForReport);
	}

	// 受け取ったデータを保存する
	// 保存に成功したらtrueを返す
	private bool SaveBillingReceiptInfo(byte[] ticket_id, string signature, string receipt, uint price)
	{
		// Rejects a missing ticket id, signature or receipt before building the receipt record.
		// Otherwise it returns JewelWork's save result.
		if (ticket_id == null || ticket_id.Length == 0 ||
			string.IsNullOrEmpty(signature) || string.IsNullOrEmpty(receipt)) {
			DebugUtil.LogError("IAB ReceiptInfo is null!");
			return false;
		}

		DebugUtil.Log("SaveBillingReceiptInfo");
		DebugUtil.Log("ticket_id:" + StringUtil.ByteArrayToString(ticket_id));
		DebugUtil.Log("signature:" + signature);
		DebugUtil.Log("receipt:" + receipt);
		DebugUtil.Log("price:" + price);

		byte[] signage = System.Text.Encoding.ASCII.GetBytes(signature);
		byte[] receiptData = System.Text.Encoding.ASCII.GetBytes(receipt);

		PurchaseGoogleStoreReceiptData receiptInfo =
			new PurchaseGoogleStoreReceiptData(ticket_id, signage, receiptData);

		// 保存チェックに、priceを追加。
		// 2次購入が発生するので、priceを再度確認しなくてはいけない
		return JewelWork.SaveGooglePurchaseInfo(receiptInfo, price);
	}

	private void ConsumeUpdate()
	{
		// Polls until the consume finishes. On success it reloads the saved pack and moves to
		// CONFIRM. A missing pack (5003) or an unreadable one (5004) shows an error notice, and OK
		// then sends a report from IAB_REPORT.
		if (InAppBillingManager.Instance.IsBusy == false) {
			ShowAccess(false);
			int error = InAppBillingManager.Instance.GetErrorCode();
			m_Logger.AddLog("Restore:IAB Consume:" + error);
			if (error == 0) {
				m_purchaseInfo = null;
				string msg;

				if (JewelWork.ExistsGooglePurchaseInfo() == false) {
					// 保存されていない
					m_Logger.AddLog("Restore:PurchaseInfo not exist");
					m_errorCodeForReport = 5003;
					IsError = true;
					msg = TextResource.GetText(2228290u);
					ShowDialogOK(msg, STEP.IAB_REPORT);
				} else {
					m_purchaseInfo = JewelWork.LoadBillingInfo();
					if (m_purchaseInfo != null) {
						Step = STEP.CONFIRM;
					} else {
						m_Logger.AddLog("Restore:PurchaseInfo load error");
						m_errorCodeForReport = 5004;
						IsError = true;
						msg = TextResource.GetText(2228290u);
						ShowDialogOK(msg, STEP.IAB_REPORT);
					}
				}
			} else {
				m_errorCodeForReport = error;
				BillingError(error);
			}
		}
	}

	private void BillingError(int error)
	{
		// Callers set m_errorCodeForReport to error first, so both describe the same failure.
		// Without m_showError, code 3 ends quietly; any other code sends a report at once and
		// waits in IAB_REPORT until the report sets END.
		IsError = true;
		if (!m_showError) {
			if (m_errorCodeForReport == 3) {
				Step = STEP.END;
			} else {
				this.StartCoroutine(SendRequestGoogleStoreErrorReport());
				Step = STEP.IAB_REPORT;
			}
		}
		else {
			string msg = IABError.Message.Get(error);
			if (m_errorCodeForReport == 0) {
				Step = STEP.END;
			} else if (m_errorCodeForReport == 3) {
				ShowDialogOK(msg, STEP.END);
			} else {
				msg = TextResource.GetText(2228226u);
				// Pads the code to four digits. For example, error 42 appends "(G-0042)" to the
				// generic text, and OK then sends the report.
				msg += "\n" + string.Format("\n(G-{0,4:d4})", error);
				ShowDialogOK(msg, STEP.IAB_REPORT);
			}
		}
	}

	private void ShowDialogOK(string msg, STEP eNextStep)
	{
		// Without a UIController no dialog is shown and Step keeps its current value.
		ShowAccess(false);

		if (UICtrl) {
			Step = STEP.DLG;
			UICtrl.ShowDialogOK(Dialog.TYPE.NORMAL, msg, DefaultDialogHandler, (object)eNextStep);
		}
	}

	private void ShowDialogUnregisterPurchaseInfo(STEP eNextStep)
	{
		string msg = TextResource.GetText(2228263u);
		ShowDialogOK(msg, eNextStep);
	}

	private void DefaultDialogHandler(System.Object sender, UI_EVENT ui_event, System.Object arg)
	{
		// Only TAP_OK advances. The next step travels as the dialog argument; restore and report
		// start their coroutine before Step is set.
		switch (ui_event) {
		case UI_EVENT.TAP_OK:
		{
			STEP nextStep = (STEP)arg;
			if (nextStep == STEP.INIT_BILLING) {
				ShowAccess(true);
				InAppBillingManager.Instance.Initialize();
			} else if (nextStep == STEP.RESERVE_RESTORE) {
				this.StartCoroutine(SendRequestGoogleStoreRestore());
			} else if (nextStep == STEP.IAB_REPORT) {
				this.StartCoroutine(SendRequestGoogleStoreErrorReport());
			}
			Step = nextStep;
		}	break;
		}
	}

	/**
	 * エラーダイアログ表示
	 */
	private void ShowNetworkErrorDialog(uint errorCode)
	{
		// The fatal flag travels as the dialog argument to ErrorDialogHandler.
		ShowAccess(false);
		if (UICtrl) {
			bool isFatal = NetworkManager.IsFatalError(errorCode);
			Step = STEP.DLG;
			UICtrl.ShowErrorDialog((NetCore.HTTP_ERROR)errorCode, isFatal, ErrorDialogHandler, isFatal);
		}
	}

	/**
	 * エラーダイアログの処理終了ハンドラ
	 */
	private void ErrorDialogHandler(System.Object sender, UI_EVENT ui_event, System.Object arg)
	{
		bool isFatal = (bool)arg;

		switch (ui_event) {

		case UI_EVENT.TAP_OK:
			// A fatal error in a restaurant scene reboots the restaurant instead of moving to END.
			if (isFatal && IsRestaurant) {
				RestaurantManager.Instance.Reboot();
			} else {
				Step = STEP.END;
			}
			break;
		}
	}

	/** パーティーロケータのトラック計測用 */
	private void CallPartyTrackFunc()
	{
		// Sends the store tag joined with the price as the id. For example, "Google" with price
		// 120 gives "Google120" and amount 120; a zero price sends nothing.
		if (m_isPartyTrack) {
			m_isPartyTrack = false;
			if (m_price > 0) {
				PartyTrackLaunch.SendPayment(m_purchaseType + m_price.ToString(), (int)m_price);
			}
		}
	}

	private bool m_accessShow = false;
	private void ShowAccess(bool enable)
	{
		// Only restaurant scenes show or hide the system screen. Elsewhere the flag is just
		// recorded.
		m_accessShow = enable;

		if (IsRestaurant) {
			if (m_accessShow) {
				UICtrl.ShowSystemScreen();
			} else {
				UICtrl.HideSystemScreen();
			}
		}
	}

	private void ClearAllLog()
	{
		// Clears this component's log and the billing plugin's log, because the error report
		// combines both.
		if (m_Logger != null) {
			m_Logger.ClearLog();
		}
		InAppBillingManager.Instance.ClearLog();
	}

	private byte[] GetInAppBillingLogData()
	{
		// Joins this log, a separator line and the plugin log, encodes them as UTF-8 and
		// compresses them with Zlib for the report payload.
		string data = m_Logger.GetLog();
		data += "--------------------------------\n";
		data += InAppBillingManager.Instance.GetLog();
		byte[] textData = System.Text.Encoding.UTF8.GetBytes(data);
		byte[] compData = Zlib.Compress(textData);
		DebugUtil.Log(data);
		DebugUtil.Log("org size:" + textData.Length + ", comp size:" + compData.Length);
		return compData;
	}
}
