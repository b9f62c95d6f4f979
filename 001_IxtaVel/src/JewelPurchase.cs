/*
 * Runs one jewel purchase at a time as a frame-driven state machine. StartPurchase arms it, Update
 * advances the steps that poll JewelConfirm, PaymentManager or InAppBillingManager, and coroutines
 * and dialog callbacks move it through the rest. A purchase first settles any stored receipt, then
 * reserves a ticket with the server by wallet type and runs the store purchase: PaymentManager for
 * the Kiwi wallet, InAppBillingManager for Google. The Google path then saves and consumes the
 * receipt, confirms it with the server and refreshes the balance. Dialogs park the machine in
 * WAIT_DLG with the next step held in m_eSelectStep, and finishing paths call EndPurchase, which
 * notifies the calling menu and resets to IDLE.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using IxtaVel;

using Object = UnityEngine.Object;

/// <summary>
/// Update, the coroutines started here and the dialog handlers all read and write m_eStep, so code
/// that sets a step must also start whatever work that step waits on, or the machine stalls in a
/// parking state.
/// </summary>
public class JewelPurchase : MonoBehaviour
{
    /// <summary>
    /// Prepended to the store product id from a server reservation to form the full id passed to
    /// PaymentManager and InAppBillingManager.
    /// </summary>
    private const string PRODUCT_ID_PREFIX = "jp.garvetra.tokimekirestaurant.";
    private const int REQUEST_CODE = 0x2525;

    // Variables

    private string m_purchaseType;

    /// <summary>
    /// Update acts only on CHECK, WAIT, END, ERROR, JEWELCONFIRM, IAB_INIT, IAB_START and
    /// IAB_CONSUME; the other steps are parking states that a coroutine or dialog handler leaves.
    /// </summary>
    private enum STEP
    {
        IDLE,
        CHECK,
        RESERVE,
        WAIT,
        WAIT_DLG,
        WAIT_WEB,
        WAIT_KIWI,
        END,
        CONFIRM,
        REPORT,
        IAB_CONFIRM,
        IAB_INIT,
        IAB_START,
        IAB_CONSUME,
        IAB_RESTORE,
        IAB_ERROR_REPORT,
        JEWELCONFIRM,
        ERROR,
    };
    
    UIController    m_uiCtlr  = null;
    /// <summary>
    /// True from StartPurchase or InitBilling until EndPurchase, and reported by IsBusy.
    /// </summary>
    bool            m_isBusy = false;
    STEP            m_eStep   = STEP.IDLE;
    /// <summary>
    /// Two slots allocated in Start: index 0 is the step taken after OK or YES, index 1 the step
    /// after NO.
    /// </summary>
    STEP[]          m_eSelectStep;

    /// <summary>
    /// Amount for the payment tag, filled by the receipt parsers or from the product price; zero
    /// suppresses the tag.
    /// </summary>
    uint            m_price = 0;
    /// <summary>
    /// Set after a successful balance refresh and consumed by the next Update, so the tag is sent
    /// once per purchase.
    /// </summary>
    bool            m_bPartyTrack = false;

    /// <summary>
    /// Error number set from PaymentManager or on a zero price; the ERROR step formats it into its
    /// dialog.
    /// </summary>
    int             m_errorCode = 0;

    /// <summary>
    /// Compared with the response string in OnStartPageResponse.
    /// </summary>
    private string  m_requestId;
    private bool    m_startBilling = false;

    private string  m_productId;

    /// <summary>
    /// Server reservation for the Google path; its ticket id goes into the purchase call, the saved
    /// receipt and the error report.
    /// </summary>
    private IxtaVel.PurchaseGoogleStoreReserve   m_reserveGoogleStore;

    private string  m_signature;
    private string  m_receipt;

    /// <summary>
    /// Packed receipt bytes from JewelWork, parsed by StartConfirm or StartConfirmBilling; cleared
    /// at CHECK so an old pack is not confirmed again.
    /// </summary>
    private byte[]  m_purchaseInfo;
    /// <summary>
    /// Name from the confirm response, handed to the menu's complete dialog by EndPurchase.
    /// </summary>
    private string  m_confirmName;
    private IxtaVel.PurchaseAppStoreReserve  m_reserveAppStore;
    private IxtaVel.PurchaseKiwiStoreReserve m_reserveKiwiStore;

    private uint    m_jewelId;

    /// <summary>
    /// Object passed to StartPurchase; EndPurchase casts it to MenuJewel to report the outcome.
    /// </summary>
    private object  m_sender;

    /// <summary>
    /// Filled wherever an error dialog leads to REPORT or IAB_ERROR_REPORT and sent by the error
    /// report requests; StartReserve resets the code to 0 but keeps the string.
    /// </summary>
    private int     m_errorCodeForReport;
    private string  m_errorStringForReport;

    /// <summary>
    /// Trail of Google billing steps, sent compressed with Google error reports.
    /// </summary>
    private Logger  m_Logger;

    /// <summary>
    /// Clears both logs. It runs at the start of each purchase, after the Google confirm and error
    /// report requests, and in EndPurchase, so a report carries only the current attempt's trail.
    /// </summary>
    void ClearAllLog()
    {
        if (m_Logger != null)
        {
            m_Logger.ClearLog();
        }
        InAppBillingManager.Instance.ClearLog();
    }

    // Methods
    public bool IsBusy()
    {
        return m_isBusy;
    }

    /// <summary>
    /// Acts only from IDLE; otherwise it logs a warning and the request is dropped. The logs are
    /// cleared before that check, so a call while busy also wipes the running attempt's logs.
    /// </summary>
    public void StartPurchase(int id, object sender)
    {
        ClearAllLog();
        if (m_eStep == STEP.IDLE)
        {
            m_sender = sender;
            m_jewelId = (uint)id;
            m_isBusy = true;
            // CHECK is picked up by the next Update, so the work begins a frame later.
            m_eStep = STEP.CHECK;
        }
        else
        {
            DebugUtil.LogWarning("Purchase is busy!");
        }
    }

    /// <summary>
    /// Starts the Kiwi payment from m_reserveKiwiStore. Success moves to WAIT; a failure opens a
    /// dialog chosen by the error, most leading to a server error report.
    /// </summary>
    void PurchaseAndroid()
    {
        // A zero price is rejected before the store is called; the dialog leads to IDLE, whose OK
        // handler calls EndPurchase.
        if (m_reserveKiwiStore.price == 0)
        {
            m_errorCode = 0x2001;
            ShowErrorDialog("Invalid Price.", STEP.IDLE);
            return;
        }
        // A one-element char array holds '\0', so TrimEnd strips NUL padding from the fixed-size
        // byte field; for example, the bytes of "gem1" followed by two zero bytes give "gem1".
        char[] trimChar = new char[1];
        string id = System.Text.Encoding.UTF8.GetString(m_reserveKiwiStore.store_product_id).TrimEnd(trimChar);
        JewelShopProductData prodData = JewelWork.GetProduct(m_jewelId);
        m_purchaseType = "kiwi";
        PaymentManager.Instance.Message = null;
        PaymentManager.Instance.ItemName = m_reserveKiwiStore.name;
        // ItemExp stays null when JewelWork has no product for this jewel id.
        PaymentManager.Instance.ItemExp = (prodData == null) ? null : prodData.exp;
        PaymentManager.Instance.CallbackURL = IxtaVel.ReqUrlTable.Ref(IxtaVel.ReqUrlTable.URL_ID.KIWI_CALLBACK);
        int err = PaymentManager.Instance.StartPayments(PRODUCT_ID_PREFIX + id, (int)m_reserveKiwiStore.price, m_reserveKiwiStore.reserve_ticket_id);
        if (err == 0)
        {
            m_eStep = STEP.WAIT;
        }
        else
        {
            
            String str;
            switch ((Payments.ERROR)err)
            {
                case Payments.ERROR.NOCONNECTION: //端末が通信可能不可能な状態にある
                    str = NetworkManager.GetErrorMessage(16, false);
                    // レポート
                    m_errorCodeForReport = err;
                    // {0,4:x4} prints four lowercase hex digits, so an error value of 26 gives
                    // "ConnectionDisable:0x001a".
                    m_errorStringForReport = String.Format("ConnectionDisable:0x{0,4:x4}", err);
                    ShowErrorDialog(str, STEP.REPORT);
                    break;
                case Payments.ERROR.NOLOGIN: //KiwiIDにログインしていない。ログインを促すダイアログを表示する。
                    DebugUtil.Log("NOLOGIN");
                    
                    str = TextResource.GetText(2097206);
                    // レポート
                    m_errorCodeForReport = err;
                    m_errorStringForReport = String.Format("KiwiNoLogin:0x{0,4:x4}", err);
                    // YES leads to WAIT_WEB and NO to REPORT; SelectDialogHandler carries out
                    // either.
                    ShowSelectDialog(str, STEP.WAIT_WEB, STEP.REPORT);
                    break;
                default:
                    str = KiwiError.Message.Get(PaymentManager.Instance.GetErrorStatus());
                    // The suffix joins the hex code and the status; for example, code 255 with
                    // status 7 gives "(K-00ff-7)".
                    str += String.Format("\n(K-{0,4:x4}-{1})", PaymentManager.Instance.GetErrorCode(), PaymentManager.Instance.GetErrorStatus());
                    // レポート
                    m_errorCodeForReport = err;
                    m_errorStringForReport = String.Format("KiwiError:{0,4:x4}:{1}", PaymentManager.Instance.GetErrorCode(), PaymentManager.Instance.GetErrorStatus());
                    ShowErrorDialog(str, STEP.REPORT);
                    break;
            }
        }
        
    }    

    /// <summary>
    /// Shows the system screen before the Kiwi purchase; each dialog helper hides it again.
    /// </summary>
    void StartPlatformPurchase()
    {
        m_uiCtlr.ShowSystemScreen();
        PurchaseAndroid();
    }

    // UnityEngine Events
    void Start()
    {
        // The UIController is found by its scene path, and the select-step array is allocated
        // here; every dialog helper needs both.
        m_uiCtlr  = GameObject.Find("HUDCamera/Root").GetComponent<UIController>();
        m_price = 0;
        m_errorCode = 0;
        m_sender = null;
        m_confirmName = string.Empty;

        m_eStep   = STEP.IDLE;
        m_eSelectStep = new STEP[(int)2];

        m_Logger = new Logger();
    }

    void Update()
    {
        // The tag is the purchase type followed by the price; for example, "Google" with 120 sends
        // "Google120" and 120. A restore sets the price to 0, so no tag is sent.
        if (m_bPartyTrack)
        {
            m_bPartyTrack = false;
            if (m_price > 0)
            {
                PartyTrackLaunch.SendPayment(m_purchaseType + m_price, (int)m_price);
            }
        }

        switch (m_eStep)
        {
        case STEP.IDLE:
            break;
        // ジュエルの確認
        case STEP.CHECK:
            m_purchaseInfo = null;
            // A receipt known to JewelConfirm takes precedence over a new purchase. If
            // StartConfirm refuses, EndPurchase runs while the step is still CHECK, so the menu
            // only gets Purchasing cleared.
            if (JewelConfirm.Instance.CheckReceipt())
            {
                if (JewelConfirm.Instance.StartConfirm(true, false, true, false))
                {
                    // キーチェーンに購入レシートがある
                    DebugUtil.Log("JewelConfirm");
                    m_eStep = STEP.JEWELCONFIRM;
                }
                else
                {
                    DebugUtil.LogError("Invalid Param");
                    EndPurchase();
                }
            }
            else if (UserData.GetWalletType() == OTHER_WALLET_TYPE.GOOGLE)
            {
                InitBilling();
            }
            else
            {
                // RESERVE is set before StartReserve so Update idles while the coroutine runs;
                // StartReserve itself picks the Kiwi or Google request by wallet type.
                m_eStep = STEP.RESERVE;
                StartReserve();
            }
            break;
            
        // 購入開始
        case STEP.RESERVE:
            break;
        // Kiwi処理終了待ち
        case STEP.WAIT:
            // Polls PaymentManager. Once it is no longer busy in this step, the result is handled
            // as an error, shown with its code and status, and reported via REPORT after OK.
            if (!PaymentManager.Instance.IsBusy())
            {
                string str;
                m_uiCtlr.HideSystemScreen();
                m_errorCode = PaymentManager.Instance.GetErrorCode();
                str = KiwiError.Message.Get(PaymentManager.Instance.GetErrorStatus());
                str += String.Format("\n(K-{0,4:x4}-{1})", PaymentManager.Instance.GetErrorCode(), PaymentManager.Instance.GetErrorStatus());
                // レポート
                m_errorCodeForReport = m_errorCode;
                m_errorStringForReport = String.Format("KiwiError:{0,4:x4}:{1}", PaymentManager.Instance.GetErrorCode(), PaymentManager.Instance.GetErrorStatus());
                ShowErrorDialog(str, STEP.REPORT);
            }
            break;
        // 終了
        case STEP.END:
            // EndPurchase reads END to show the complete dialog, so it must run before the step is
            // reset.
            EndPurchase();
            break;
        // OKボタンタップ待ち
        case STEP.WAIT_DLG:
            break;
        // OKボタンタップ、Kiwi起動待ち
        case STEP.WAIT_WEB:
            break;
        // OKボタンタップ待ち
        case STEP.ERROR:
            // ShowErrorDialog switches the step to WAIT_DLG, so this dialog opens once; OK leads
            // to IDLE and EndPurchase.
            ShowErrorDialog(string.Format("Error {0, 4:x4}", m_errorCode), STEP.IDLE);
            break;
        case STEP.CONFIRM:
            break;
        case STEP.JEWELCONFIRM:
            if (JewelConfirm.Instance.IsFinished)
            {
                // An error or a confirmed receipt ends the purchase while the step is still
                // JEWELCONFIRM, which makes EndPurchase call UpdatePurchaseLimit; otherwise the
                // flow continues as CHECK would.
                if (JewelConfirm.Instance.IsError || JewelConfirm.Instance.IsConfirmed)
                {
                    EndPurchase();
                }
                else if (UserData.GetWalletType() == OTHER_WALLET_TYPE.GOOGLE)
                {
                    InitBilling();
                }
                else
                {
                    m_eStep = STEP.RESERVE;
                    StartReserve();
                }
            }
            break;
        case STEP.IAB_CONFIRM:
            break;
        case STEP.IAB_INIT:
            // When initialization ends, no pending purchases means a fresh reservation; pending
            // ones bring an OK dialog whose IAB_CONSUME step DefaultDialogHandler turns into a
            // server restore.
            if (!InAppBillingManager.Instance.IsBusy)
            {
                int err = InAppBillingManager.Instance.GetErrorCode();
                m_Logger.AddLog("End IAB Init : " + err);
                if (err == 0)
                {
                    // 購買情報取得
                    int num = InAppBillingManager.Instance.GetPurchaseListNum();
                    m_Logger.AddLog("Purchase Num : " + num);
                    if (num == 0)
                    {
                        m_eStep = STEP.RESERVE;
                        StartReserve();
                    }
                    else
                    {
                        // データがあるので最初に消化
                        string msg = TextResource.GetText(2228263);
                        ShowDialog(msg, STEP.IAB_CONSUME);
                    }
                }
                else
                {
                    string msg = IABError.Message.Get(err);
                    m_errorCodeForReport = err;
                    // Error code 3 goes straight to IDLE with no report; any other code sends a
                    // Google error report after OK.
                    if (m_errorCodeForReport == 3)
                    {
                        // キャンセルの場合はエラー報告しない
                        ShowErrorDialog(msg, STEP.IDLE);
                    }
                    else
                    {
                        ShowErrorDialog(msg, STEP.IAB_ERROR_REPORT);
                    }
                }
            }
            break;
        case STEP.IAB_START:
            if (!InAppBillingManager.Instance.IsBusy)
            {
                // Success needs both a signature and a receipt; if either is missing, code 5001 is
                // reported. Otherwise ConsumeBilling saves the receipt and moves to IAB_CONSUME.
                int err = InAppBillingManager.Instance.GetErrorCode();
                m_Logger.AddLog("End IAB Purchase : " + err);
                DebugUtil.Log("IAB Error : " + err);
                if (err == 0)
                {
                    // 購買成功
                    string signature = InAppBillingManager.Instance.GetSignature();
                    string receipt = InAppBillingManager.Instance.GetReceipt();
                    m_Logger.AddLog(string.Format("Purchase\n    signature:{0}\n    receipt:{1}", signature, receipt));
                    if (string.IsNullOrEmpty(signature) || string.IsNullOrEmpty(receipt))
                    {
                        // signature, receiptがnull
                        m_Logger.AddLog("Error : null purchaseInfo");
                        string msg = IABError.Message.Get(5001);
                        m_errorCodeForReport = 5001;
                        ShowErrorDialog(msg, STEP.IAB_ERROR_REPORT);
                    }
                    else
                    {
                        ConsumeBilling(signature, receipt);
                    }
                }
                else
                {
                    string msg = IABError.Message.Get(err);
                    m_errorCodeForReport = err;
                    // Same rule as in IAB_INIT: code 3 ends without a report.
                    if (m_errorCodeForReport == 3)
                    {
                        // キャンセルの場合はエラー報告しない
                        ShowErrorDialog(msg, STEP.IDLE);
                    }
                    else
                    {
                        ShowErrorDialog(msg, STEP.IAB_ERROR_REPORT);
                    }
                }
            }
            break;
        case STEP.IAB_CONSUME:
            // After the consume, the pack saved by SaveBillingReceiptInfo is loaded back and
            // confirmed with the server; IAB_CONFIRM parks Update while that coroutine runs.
            if (!InAppBillingManager.Instance.IsBusy)
            {
                int err = InAppBillingManager.Instance.GetErrorCode();
                m_Logger.AddLog("End IAB Consume : " + err);
                if (err == 0)
                {
                    // 保存していた情報を削除
                    m_purchaseInfo = null;
                    m_purchaseInfo = JewelWork.LoadBillingInfo();
                    m_eStep = STEP.IAB_CONFIRM;
                    StartConfirmBilling();
                }
                else
                {
                    string msg = IABError.Message.Get(err);
                    m_errorCodeForReport = err;
                    // Same rule as in IAB_INIT: code 3 ends without a report.
                    if (m_errorCodeForReport == 3)
                    {
                        // キャンセルの場合はエラー報告しない
                        ShowErrorDialog(msg, STEP.IDLE);
                    }
                    else
                    {
                        ShowErrorDialog(msg, STEP.IAB_ERROR_REPORT);
                    }
                }
            }
            break;
        case STEP.IAB_RESTORE:
            break;
        case STEP.REPORT:
            break;
        case STEP.IAB_ERROR_REPORT:
            break;
        }
    }

    /// <summary>
    /// Only logs around the switch to the billing app and clears m_startBilling on resume; the step
    /// is not changed.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            // アプリ非アクティブ化
            if (m_startBilling)
            {
                DebugUtil.Log("start billing app");
                // なにもしない
            }
        }
        else
        {
            // アプリをアクティブ化
            if (m_startBilling)
            {
                m_startBilling = false;
                // なにもしない
                DebugUtil.Log("end billing app");
            }
        }
    }

    // Lib
    void ShowDialog(string message, STEP arg)
    {
        // Hides the system screen, parks in WAIT_DLG and stores the step that DefaultDialogHandler
        // applies on OK.
        m_uiCtlr.HideSystemScreen();
        m_eStep             = STEP.WAIT_DLG;
        m_eSelectStep[0]    = arg;

        m_uiCtlr.ShowDialogOK(Dialog.TYPE.NORMAL, message, new UIHandler(DefaultDialogHandler));
    }
    void ShowErrorDialog(string message, STEP arg)
    {
        // Like ShowDialog, but OK goes to ErrorDialogHandler, which can end the purchase or send a
        // report.
        m_uiCtlr.HideSystemScreen();
        m_eStep             = STEP.WAIT_DLG;
        m_eSelectStep[0]    = arg;

        m_uiCtlr.ShowDialogOK(Dialog.TYPE.NORMAL, message, new UIHandler(ErrorDialogHandler));
    }
    void ShowSelectDialog(string message, STEP yesStep, STEP noStep)
    {
        // Stores both targets; SelectDialogHandler picks slot 0 on YES and slot 1 on NO.
        m_uiCtlr.HideSystemScreen();
        m_eStep             = STEP.WAIT_DLG;
        m_eSelectStep[0]    = yesStep;
        m_eSelectStep[1]    = noStep;

        m_uiCtlr.ShowDialogYesNo(Dialog.TYPE.NORMAL, message, new UIHandler(SelectDialogHandler));
    }
    void DefaultDialogHandler(object sender, UI_EVENT ui_event, object arg)
    {
        switch (ui_event)
        {
        case UI_EVENT.TAP_OK:
            // The stored step is applied first. CONFIRM and IAB_CONFIRM start their server
            // confirm, IAB_CONSUME is replaced by IAB_RESTORE with a restore request, and any
            // other step is left for Update.
            m_eStep = m_eSelectStep[0];
            if (m_eStep == STEP.CONFIRM)
            {
                StartConfirm();
            }
            else if (m_eStep == STEP.IAB_CONFIRM)
            {
                StartConfirmBilling();
            }
            else if (m_eStep == STEP.IAB_CONSUME)
            {
                m_eStep = STEP.IAB_RESTORE;
                StartCoroutine(SendRequestGoogleStoreRestore());
            }
            break;
        }
    }
    void ErrorDialogHandler(object sender, UI_EVENT ui_event, object arg)
    {
        DebugUtil.Log("ErrorDialogHandler:" + ui_event);
        switch (ui_event)
        {
        case UI_EVENT.TAP_OK:
            // IDLE ends the purchase, and REPORT or IAB_ERROR_REPORT send a report whose coroutine
            // then ends it. Any other step gets the system screen back and Update resumes from it.
            m_eStep = m_eSelectStep[0];
            switch (m_eStep)
            {
            case STEP.IDLE:
                EndPurchase();
                break;
            case STEP.REPORT:
                StartCoroutine(SendRequestKiwiStoreErrorReport());
                break;
            case STEP.IAB_ERROR_REPORT:
                StartCoroutine(SendRequestGoogleStoreErrorReport());
                break;
            default:
                m_uiCtlr.ShowSystemScreen();
                break;
            }
            break;
        }
    }
    void SelectDialogHandler(object sender, UI_EVENT ui_event, object arg)
    {
        switch (ui_event)
        {
        case UI_EVENT.TAP_YES:
            // Example for the no-login case: YES sets WAIT_WEB, which opens a second select dialog
            // and parks in WAIT_DLG; NO there gives IDLE and EndPurchase, while NO on the first
            // dialog gives REPORT and the Kiwi report.
            m_eStep = m_eSelectStep[0];
            DebugUtil.Log(m_eSelectStep[0]);
            if (m_eStep == STEP.WAIT_WEB)
            {
                string msg = TextResource.GetText(2097235);
                // 4097u is 0x1001, so the suffix reads "(K-1001-" followed by the status constant.
                msg += String.Format("\n(K-{0,4:x4}-{1})", 4097u, Kiwi.STATUS_NOCONNECTION);
                ShowSelectDialog(msg, STEP.WAIT_WEB, STEP.IDLE);
            }
            else if (m_eStep == STEP.WAIT)
            {
                EndPurchase();
            }
            break;
        case UI_EVENT.TAP_NO:
            DebugUtil.Log(m_eSelectStep[1]);
            m_eStep = m_eSelectStep[1];
            break;
        }
        // Runs for both buttons. WAIT_DLG, WAIT_WEB and ERROR are skipped because a dialog is open
        // or Update handles them; any other step gets the system screen, and the report steps
        // start their request.
        if (m_eStep == STEP.IDLE)
        {
            EndPurchase();
        }
        else if (m_eStep != STEP.WAIT_DLG &&
                 m_eStep != STEP.WAIT_WEB &&
                 m_eStep != STEP.ERROR)
        {
            m_uiCtlr.ShowSystemScreen();
            if (m_eStep == STEP.REPORT)
            {
                // レポート
                StartCoroutine(SendRequestKiwiStoreErrorReport());
            }
            else if (m_eStep == STEP.IAB_ERROR_REPORT)
            {
                StartCoroutine(SendRequestGoogleStoreErrorReport());
            }
        }
    }

    /// <summary>
    /// Reads m_eStep before resetting it, so callers set END or leave JEWELCONFIRM first. END shows
    /// the complete dialog with the confirm name, JEWELCONFIRM updates the purchase limit, and
    /// anything else clears the menu's Purchasing flag.
    /// </summary>
    void EndPurchase()
    {
        if (m_sender != null)
        {
            MenuJewel sender = m_sender as MenuJewel;
            DebugUtil.Log("endpurchase:" + m_eStep);
            if (m_eStep == STEP.END)
            {
                sender.ShowCompleteDialog(m_confirmName);
            }
            else if (m_eStep == STEP.JEWELCONFIRM)
            {
                sender.UpdatePurchaseLimit();
            }
            else
            {
                sender.Purchasing = false;
            }
        }
        
        ClearAllLog();
        m_uiCtlr.HideSystemScreen();
        m_isBusy = false;
        m_eStep  = STEP.IDLE;
    }

    /* Callback */
    void OnStartPageResponse(string response)
    {
        // Only a response equal to m_requestId opens the dialog, and its IDLE target ends the
        // purchase.
        if (m_requestId == response)
        {
            ShowErrorDialog(KiwiError.Message.Get(3), STEP.IDLE);
        }
    }

    /* Request One */
    void StartReserve()
    {
        // Resets the report code for the new attempt. The KIWI wallet uses the Kiwi reservation;
        // every other wallet type uses the Google one.
        m_errorCodeForReport = 0;
        OTHER_WALLET_TYPE type = UserData.GetWalletType();
        switch (type)
        {
            case OTHER_WALLET_TYPE.KIWI:
                StartCoroutine(SendRequestKiwiStoreReserve());
                break;
            default:
                StartCoroutine(SendRequestGoogleStoreReserve());
                break;
        }
    }
    private IEnumerator SendRequestKiwiStoreReserve() // SendRequestKiwiStoreReserve->RequestKiwiStoreReserve->ReqPurchaseKiwiStoreReserve.parseResponseXML->ReceiveKiwiStoreReserveHandler->StartPlatformPurchase
    {
        // The callback stores m_reserveKiwiStore while the request runs. Error 1 ends quietly,
        // other errors open the network error dialog with fatal as its handler argument, and
        // success starts the store purchase.
        yield return StartCoroutine(RequestKiwiStoreReserve());
        if (HttpRequestManager.IsError())
        {
            uint err_code = HttpRequestManager.GetErrorCode();
            HttpRequestManager.ClearError();
            if (err_code == 1)
            {
                EndPurchase();
            }
            else
            {
                bool fatal = NetworkManager.IsFatalError(err_code);
                m_uiCtlr.HideSystemScreen();
                m_uiCtlr.ShowErrorDialog((NetCore.HTTP_ERROR)err_code, fatal, new UIHandler(RequestErrorDialogHandler), fatal);
                yield break;
            }
        }
        else
        {
            StartPlatformPurchase();
        }
    }

    private IEnumerator RequestKiwiStoreReserve() // SendRequestKiwiStoreReserve->RequestKiwiStoreReserve->ReqPurchaseKiwiStoreReserve.parseResponseXML->ReceiveKiwiStoreReserveHandler->StartPlatformPurchase
    {
        RequestData request = new RequestData(RequestData.TYPE.PURCHASE_KIWISTORE_RESERVE);
        request.SetParam(new object[1] { m_jewelId });
        request.SetCallback(new ReqPurchaseKiwiStoreReserve.CompCbFunc(ReceiveKiwiStoreReserveHandler));
        HttpRequestManager.AddRequest(request);
        // Waiting for IsStarted first keeps the busy check from passing before this request has
        // begun; the same two loops appear in each request coroutine.
        while (!HttpRequestManager.IsStarted(request.ID))
        {
            yield return 0;
        }
        while (HttpRequestManager.IsBusy())
        {
            yield return 0;
        }
    }
    private void ReceiveKiwiStoreReserveHandler(uint error, PurchaseKiwiStoreReserve res)
    {
        // Only error 0 stores the result; callers read failures from HttpRequestManager instead.
        if (0 == error)
        {
            m_reserveKiwiStore = res; //SendRequestKiwiStoreReserve->RequestKiwiStoreReserve->ReqPurchaseKiwiStoreReserve.parseResponseXML->ReceiveKiwiStoreReserveHandler->StartPlatformPurchase
        }
    }

    void StartConfirm() // StartConfirm->SendRequestKiwiStoreConfirm->RequestKiwiStoreConfirm->ReqPurchaseKiwiStoreConfirm.parseResponseXML->ReceiveKiwiStoreConfirmHandler->SendRequestSimpleUserData
    {
        if (m_purchaseInfo != null)
        {
            // Parsing also writes m_price for the payment tag; a pack that fails to parse ends the
            // purchase.
            PurchaseKiwiStoreReceiptData storeReceiptData = JewelWork.ParseKiwiPurchaseDataPack(m_purchaseInfo, out m_price);
            if (storeReceiptData == null)
            {
                DebugUtil.LogError("Kiwi:storeReceiptData is null");
                EndPurchase();
                return;
            }
            StartCoroutine(SendRequestKiwiStoreConfirm(storeReceiptData));
        }
        else
        {
            DebugUtil.LogError("purchaseInfo is null");
            EndPurchase();
        }
    }

    void CheckRequestError(uint error, bool billing = false)
    {
        // Error 1 ends quietly. Fatal errors show the dialog, and non-fatal errors are sorted by
        // type; the dialog's handler ends the purchase and reboots when fatal.
        bool fatal = NetworkManager.IsFatalError(error);
        bool bShowErrorDialogFlag = false;

        if (error == 1)
        {
            EndPurchase();
            return;
        }
        else if (fatal)
        {
            bShowErrorDialogFlag = true;
        }
        else
        {
            switch ((NetCore.HTTP_ERROR)error)
            {
            case NetCore.HTTP_ERROR.ERROR_STORE_PROCESSED_TICKET:
            case NetCore.HTTP_ERROR.ERROR_STORE_PROCESSED_SPECIFICATION:
            case NetCore.HTTP_ERROR.ERROR_STORE_GOOGLE_INVALID_RECEIPT:
                // 不正な引き換え証など購入しなおさないと治らないエラー
                if (billing)
                {
                    DebugUtil.Log("RemoveBillingInfo");
                    JewelWork.RemoveBillingInfo();
                }
                else
                {
                    JewelWork.RemovePurchaseInfo();
                }
                bShowErrorDialogFlag = true;
                break;
            case NetCore.HTTP_ERROR.ERROR_STORE_IOS_STOCK_OVER:
            case NetCore.HTTP_ERROR.ERROR_STORE_OTHER_STOCK_OVER:
            case NetCore.HTTP_ERROR.ERROR_STORE_NO_RESERVE_TICKET:
            case NetCore.HTTP_ERROR.ERROR_STORE_GOOGLE_FATAL:
                bShowErrorDialogFlag = true;
                break;
            // This error ends the purchase with no dialog.
            case NetCore.HTTP_ERROR.ERROR_CLIENT_PURCHASE:
                bShowErrorDialogFlag = false;
                break;
            default:
                bShowErrorDialogFlag = true;
                break;
            }
        }

        if (bShowErrorDialogFlag)
        {
            m_uiCtlr.HideSystemScreen();
            // Fatal is passed both as the dialog flag and as the handler argument, so
            // RequestErrorDialogHandler can decide on a reboot.
            m_uiCtlr.ShowErrorDialog((NetCore.HTTP_ERROR)error, fatal, new UIHandler(RequestErrorDialogHandler), fatal);
        }
        else
        {
            EndPurchase();
        }
    }

    private IEnumerator SendRequestKiwiStoreConfirm(PurchaseKiwiStoreReceiptData receiptData) // StartConfirm->SendRequestKiwiStoreConfirm->RequestKiwiStoreConfirm->ReqPurchaseKiwiStoreConfirm.parseResponseXML->ReceiveKiwiStoreConfirmHandler->SendRequestSimpleUserData
    {
        // A successful confirm is followed by the balance refresh, which completes the purchase;
        // errors go to CheckRequestError with billing false.
        yield return StartCoroutine(RequestKiwiStoreConfirm(receiptData));
        if (HttpRequestManager.IsError())
        {
            uint err_code = HttpRequestManager.GetErrorCode();
            HttpRequestManager.ClearError();
            CheckRequestError(err_code);
        }
        else
        {
            yield return StartCoroutine(SendRequestSimpleUserData());
        }
    }
    private IEnumerator RequestKiwiStoreConfirm(PurchaseKiwiStoreReceiptData receiptData) // StartConfirm->SendRequestKiwiStoreConfirm->RequestKiwiStoreConfirm->ReqPurchaseKiwiStoreConfirm.parseResponseXML->ReceiveKiwiStoreConfirmHandler->SendRequestSimpleUserData
    {
        RequestData request = new RequestData(RequestData.TYPE.PURCHASE_KIWISTORE_CONFIRM);
        // A normal confirm sends code 0 and an empty string; the error report reuses this request
        // type with the real code and text.
        request.SetParam(new object[3] { receiptData, 0, string.Empty });
        request.SetCallback(new ReqPurchaseKiwiStoreConfirm.CompCbFunc(ReceiveKiwiStoreConfirmHandler));
        HttpRequestManager.AddRequest(request);
        while (!HttpRequestManager.IsStarted(request.ID))
        {
            yield return 0;
        }
        while (HttpRequestManager.IsBusy())
        {
            yield return 0;
        }
    }
    private void ReceiveKiwiStoreConfirmHandler(uint error, PurchaseKiwiStoreConfirm res)
    {
        if (0 == error)
        {
            // On success, the confirmed name is kept and the stored Kiwi purchase info is removed
            // so it is not confirmed twice.
            m_confirmName = res.name;
            JewelWork.RemovePurchaseInfo();
        }
    }
    private IEnumerator SendRequestKiwiStoreErrorReport()
    {
        // Ends the purchase when the report succeeds; a failed report goes through
        // CheckRequestError like a confirm.
        yield return StartCoroutine(RequestKiwiStoreErrorReport());
        if (HttpRequestManager.IsError())
        {
            uint err_code = HttpRequestManager.GetErrorCode();
            HttpRequestManager.ClearError();
            CheckRequestError(err_code);
        }
        else
        {
            EndPurchase();
        }
    }
    
    private IEnumerator RequestKiwiStoreErrorReport()
    {
        RequestData request = new RequestData(RequestData.TYPE.PURCHASE_KIWISTORE_CONFIRM);

        // The placeholder receipt uses the reserved ticket id when one exists and a single zero
        // byte otherwise.
        byte[] emptyData   = new byte[1];
        byte[] ticket_id   = emptyData;
        if (m_reserveKiwiStore != null && m_reserveKiwiStore.reserve_ticket_id != null)
        {
            ticket_id = m_reserveKiwiStore.reserve_ticket_id;
        }
        IxtaVel.PurchaseKiwiStoreReceiptData dummy = new IxtaVel.PurchaseKiwiStoreReceiptData(ticket_id, emptyData, 0, emptyData, string.Empty);
        request.SetParam(new object[]{ dummy, m_errorCodeForReport, m_errorStringForReport });
        request.SetCallback(new ReqPurchaseKiwiStoreConfirm.CompCbFunc(KiwiStoreErrorReportHandler));
        HttpRequestManager.AddRequest(request);
        while (!HttpRequestManager.IsStarted(request.ID))
        {
            yield return 0;
        }
        while (HttpRequestManager.IsBusy())
        {
            yield return 0;
        }
    }
    private void KiwiStoreErrorReportHandler(uint error, PurchaseKiwiStoreConfirm res)
    {
    }
    void RequestErrorDialogHandler(object sender, UI_EVENT ui_event, object arg)
    {
        // arg carries the fatal flag given to ShowErrorDialog. EndPurchase runs before Reboot so
        // the menu is notified first.
        bool fatal = (bool)arg;
        switch (ui_event)
        {
        case UI_EVENT.TAP_OK:
            m_eStep = m_eSelectStep[0];
            EndPurchase();
            if (fatal)
            {
                RestaurantManager.Instance.Reboot();
            }
            break;
        }
    }
    private IEnumerator SendRequestSimpleUserData()
    {

        // 残高更新
        yield return StartCoroutine(RequestSimpleUserData());
        if (HttpRequestManager.IsError())
        {
            uint err_code = HttpRequestManager.GetErrorCode();
            HttpRequestManager.ClearError();
            CheckRequestError(err_code);
        }
        else
        {
            // パーティートラック
            m_bPartyTrack = true;
            
            // END must be set before EndPurchase so the menu shows the complete dialog.
            m_eStep = STEP.END;
            EndPurchase();
        }
    }
    // 簡素化ユーザデータ要求 
    private IEnumerator RequestSimpleUserData()
    {
        int index = CommunicateManager.StartCreateRequest();
        CommunicateManager.AddRequest(index, Communicate.GET_SIMPLE_USER_DATA);
        CommunicateManager.SetCallback(index, ReceiveSimplerUserDataHandler);
        RequestData request = CommunicateManager.FinishCreateRequest(index, false);
        // Unlike the other requests, AddRequest is retried each frame until it accepts the
        // request.
        while (!HttpRequestManager.AddRequest(request))
        {
            yield return 0;
        }
        while (!HttpRequestManager.IsStarted(request.ID))
        {
            yield return 0;
        }
        while (HttpRequestManager.IsBusy())
        {
            yield return 0;
        }
    }
    // 簡素化ユーザデータ要求の応答ハンドラ
    private void ReceiveSimplerUserDataHandler(uint error, SimpleUserData res)
    { 
        // Only a successful response reaches UserData; on failure the stored data is left as it
        // was.
        if (0 == error)
        {
            // 残りお金更新
            UserData.UpdateUserDataWithoutAccountingForMoney(res);
	    }
    }

    private void StartConfirmBilling()
    {
        if (m_purchaseInfo != null)
        {
            // Google counterpart of StartConfirm: it parses the saved billing pack, fills m_price
            // and starts the server confirm.
            PurchaseGoogleStoreReceiptData storeReceiptData = JewelWork.ParseGooglePurchaseDataPack(m_purchaseInfo, out m_price);
            if (storeReceiptData == null)
            {
                DebugUtil.LogError("Google:storeReceiptData is null");
                EndPurchase();
                return;
            }
            StartCoroutine(SendRequestGoogleStoreConfirm(storeReceiptData));
        }
        else
        {
            DebugUtil.LogError("purchaseInfo is null");
            EndPurchase();
        }
    }

    private IEnumerator SendRequestGoogleStoreConfirm(PurchaseGoogleStoreReceiptData receiptData)
    {
        m_Logger.AddLog("GoogleStoreConfirm");
        yield return StartCoroutine(RequestGoogleStoreConfirm(receiptData));
        // The logs are cleared once the confirm returns, whatever its result.
        ClearAllLog();
        if (HttpRequestManager.IsError())
        {
            uint err_code = HttpRequestManager.GetErrorCode();
            HttpRequestManager.ClearError();
            CheckRequestError(err_code, true);
        }
        else
        {
            yield return StartCoroutine(SendRequestSimpleUserData());
        }
    }
    private IEnumerator RequestGoogleStoreConfirm(PurchaseGoogleStoreReceiptData receiptData)
    {
        RequestData request = new RequestData(RequestData.TYPE.PURCHASE_GOOGLESTORE_CONFIRM);
        // The trailing one-byte array fills the slot where the error report sends its compressed
        // log.
        request.SetParam(new object[4] { receiptData, 0, "", new byte[1] });
        request.SetCallback(new ReqPurchaseGoogleStoreConfirm.CompCbFunc(ReceiveGoogleStoreConfirmHandler));
        HttpRequestManager.AddRequest(request);
        while (!HttpRequestManager.IsStarted(request.ID))
        {
            yield return 0;
        }
        while (HttpRequestManager.IsBusy())
        {
            yield return 0;
        }
    }
    private void ReceiveGoogleStoreConfirmHandler(uint error, PurchaseGoogleStoreConfirm res)
    {
        if (0 == error)
        {
            m_confirmName = res.name;
            // On success, the saved billing info is removed so the same receipt is not confirmed
            // again.
            JewelWork.RemoveBillingInfo();
        }
    }

    /// <summary>
    /// Shared by the reserve and restore requests, so a restore response also replaces
    /// m_reserveGoogleStore, whose ticket id ConsumeBilling then saves.
    /// </summary>
    private void ReceiveGoogleStoreReserveHandler(uint error, PurchaseGoogleStoreReserve res)
    {
        if (0 == error)
        {
            m_reserveGoogleStore = res;
        }
    }

    private IEnumerator RequestGoogleStoreReserve()
    {
        RequestData request = new RequestData(RequestData.TYPE.PURCHASE_GOOGLESTORE_RESERVE);
        request.SetParam(new object[1] { m_jewelId });
        request.SetCallback(new ReqPurchaseGoogleStoreReserve.CompCbFunc(ReceiveGoogleStoreReserveHandler));
        HttpRequestManager.AddRequest(request);
        while (!HttpRequestManager.IsStarted(request.ID))
        {
            yield return 0;
        }
        while (HttpRequestManager.IsBusy())
        {
            yield return 0;
        }
    }
    private IEnumerator SendRequestGoogleStoreReserve()
    {
        m_Logger.AddLog("Start GooglStoreReserve");
        // Error 1 ends quietly, other errors open the network error dialog, and success starts the
        // store purchase with the new reservation.
        yield return StartCoroutine(RequestGoogleStoreReserve());
        m_Logger.AddLog("End GoogleStoreReserve");
        if (HttpRequestManager.IsError())
        {
            uint err_code = HttpRequestManager.GetErrorCode();
            HttpRequestManager.ClearError();
            if (err_code == 1)
            {
                EndPurchase();
            }
            else
            {
                bool fatal = NetworkManager.IsFatalError(err_code);
                m_uiCtlr.HideSystemScreen();
                m_uiCtlr.ShowErrorDialog((NetCore.HTTP_ERROR)err_code, fatal, new UIHandler(RequestErrorDialogHandler), fatal);
                yield break;
            }
        }
        else
        {
            StartBilling();
        }
    }

    private IEnumerator RequestGoogleStoreRestore()
    {
        // The restore request sends no parameters, unlike the reservation.
        RequestData request = new RequestData(RequestData.TYPE.PURCHASE_GOOGLESTORE_RESTORE);
        request.SetCallback(new ReqPurchaseGoogleStoreReserve.CompCbFunc(ReceiveGoogleStoreReserveHandler));
        HttpRequestManager.AddRequest(request);
        while (!HttpRequestManager.IsStarted(request.ID))
        {
            yield return 0;
        }
        while (HttpRequestManager.IsBusy())
        {
            yield return 0;
        }
    }

    private IEnumerator SendRequestGoogleStoreRestore()
    {
        yield return StartCoroutine(RequestGoogleStoreRestore());
        if (HttpRequestManager.IsError())
        {
            uint err_code = HttpRequestManager.GetErrorCode();
            HttpRequestManager.ClearError();
            CheckRequestError(err_code, true);
        }
        else
        {
            // 復元リクエストだから一つのリストのみ
            
            int num = InAppBillingManager.Instance.GetPurchaseListNum();
            string signature = string.Empty;
            string receipt = string.Empty;
            DebugUtil.Log("PurchaseListNum:" + num);
            // Takes the first list entry with both a signature and a receipt; if none qualify,
            // code 5001 is reported.
            for (int i = 0; i < num; i++)
            {
                string tmp_sig = InAppBillingManager.Instance.GetSignatureFromList(i);
                string tmp_receipt = InAppBillingManager.Instance.GetReceiptFromList(i);
                DebugUtil.Log("signature:" + tmp_sig + ", receipt:" + tmp_receipt);
                if (!string.IsNullOrEmpty(tmp_sig) && !string.IsNullOrEmpty(tmp_receipt))
                {
                    // 正常なデータはこれしかないはず
                    signature = tmp_sig;
                    receipt = tmp_receipt;
                    break;
                }
            }

            if (string.IsNullOrEmpty(signature) || string.IsNullOrEmpty(receipt))
            {
                string msg = IABError.Message.Get(5001);
                m_errorCodeForReport = 5001;
                ShowErrorDialog(msg, STEP.IAB_ERROR_REPORT);
                yield break;
            }

            // 価格は必要ないのでゼロ
            m_price = 0;
            // The restore consumes with the given signature and receipt, then re-shows the system
            // screen that the earlier dialog hid.
            ConsumeBilling(signature, receipt, true);
            m_uiCtlr.ShowSystemScreen();
        }
    }

    private void GoogleStoreErrorReportHandler(uint error, PurchaseGoogleStoreConfirm res)
    {
    }

    private IEnumerator RequestGoogleStoreErrorReport()
    {
        RequestData request = new RequestData(RequestData.TYPE.PURCHASE_GOOGLESTORE_CONFIRM);

        byte[] emptyData   = new byte[1];
        byte[] ticket_id   = emptyData;
        if (m_reserveGoogleStore != null && m_reserveGoogleStore.reserve_ticket_id != null)
        {
            ticket_id = m_reserveGoogleStore.reserve_ticket_id;
        }

        PurchaseGoogleStoreReceiptData dummy = new PurchaseGoogleStoreReceiptData(ticket_id, emptyData, emptyData);
        // The code is also sent as a BillingPlugin.ERROR name; a value that is not a named member
        // prints as its digits, so 5001 gives "5001". The compressed log is read here, before the
        // coroutine clears it.
        request.SetParam(new object[]{ dummy, m_errorCodeForReport, ((BillingPlugin.ERROR)m_errorCodeForReport).ToString(), GetInAppBillingLogData() });
        request.SetCallback(new ReqPurchaseGoogleStoreConfirm.CompCbFunc(GoogleStoreErrorReportHandler));
        HttpRequestManager.AddRequest(request);
        while (!HttpRequestManager.IsStarted(request.ID))
        {
            yield return 0;
        }
        while (HttpRequestManager.IsBusy())
        {
            yield return 0;
        }
    }
    private IEnumerator SendRequestGoogleStoreErrorReport()
    {
        yield return StartCoroutine(RequestGoogleStoreErrorReport());
        // The logs are cleared only after the report has been built and sent.
        ClearAllLog();
        if (HttpRequestManager.IsError())
        {
            uint err_code = HttpRequestManager.GetErrorCode();
            HttpRequestManager.ClearError();
            CheckRequestError(err_code, true);
        }
        else
        {
            EndPurchase();
        }
    }

    // InAppBilling
    void InitBilling()
    {
        // Marks the purchase busy and parks in IAB_INIT; Update polls the manager until
        // initialization finishes.
        m_uiCtlr.ShowSystemScreen();
        m_isBusy = true;
        m_eStep = STEP.IAB_INIT;
        m_Logger.AddLog("IAB Init");
        InAppBillingManager.Instance.Initialize();
    }
    
    void StartBilling()
    {
        char[] trimChar = new char[1];
        // The reserved product id is trimmed of NUL padding, and the ticket id is passed to the
        // store as Base64 with the full product id; IAB_START then polls the result.
        m_productId = Encoding.UTF8.GetString(m_reserveGoogleStore.store_product_id).TrimEnd(trimChar);
        m_purchaseType = "Google";
        m_eStep = STEP.IAB_START;
        string id = Convert.ToBase64String(m_reserveGoogleStore.reserve_ticket_id);
        m_Logger.AddLog(string.Format("StartBilling\n    product_id:{0}\n    ticket_id:{1}", m_productId, StringUtil.ByteArrayToString(m_reserveGoogleStore.reserve_ticket_id)));
        InAppBillingManager.Instance.StartPurchase(PRODUCT_ID_PREFIX + m_productId, id);
    }
    
    void ConsumeBilling(string signature, string receipt, bool withParam = false)
    {
        m_Logger.AddLog("IAB Consume");
        DebugUtil.Log("ConsumeBilling");
        m_signature = signature;
        // The receipt is stored as Base64 of its ASCII bytes; for example, "ab" becomes "YWI=".
        byte[] array = System.Text.Encoding.ASCII.GetBytes(receipt);
        m_receipt = Convert.ToBase64String(array);
        m_eStep = STEP.IAB_CONSUME;
        // The product price is used only for a new purchase; a restore has already set the price
        // to 0.
        if (!withParam)
        {
            JewelShopProductData product = JewelWork.GetProduct(m_jewelId);
            m_price = product.price;
        }
        bool ret = SaveBillingReceiptInfo(m_reserveGoogleStore.reserve_ticket_id, m_signature, m_receipt, m_price);
        m_Logger.AddLog("Save Receipt : " + ret);
        // The receipt is saved before any consume so IAB_CONSUME can load it. On a save failure,
        // code 5002 is reported and no consume is started.
        if (!ret)
        {
            m_errorCodeForReport = 5002;
            ShowErrorDialog(IABError.Message.Get(m_errorCodeForReport), STEP.IAB_ERROR_REPORT);
            return;
        }
        // Without the parameter, the current purchase is consumed; with it, the raw signature and
        // receipt are passed, not the Base64 form.
        if (!withParam)
        {
            InAppBillingManager.Instance.StartConsume();
        }
        else
        {
            InAppBillingManager.Instance.StartConsumeWithParam(signature, receipt);
        }
    }

    bool SaveBillingReceiptInfo(byte[] ticket_id, string signature, string receipt, uint price)
    {
        // Rejects a missing ticket id, signature or receipt. Since ConsumeBilling passes the
        // Base64 receipt, the stored bytes are the ASCII of that Base64 text.
        if (ticket_id == null || ticket_id.Length == 0 ||
            string.IsNullOrEmpty(signature) || string.IsNullOrEmpty(receipt))
        {
            DebugUtil.LogError("IAB ReceiptInfo is null!");
            return false;
        }

        // ASCIIコードに変換
        byte[] array1 = System.Text.Encoding.ASCII.GetBytes(signature);
        byte[] array2 = System.Text.Encoding.ASCII.GetBytes(receipt);
        PurchaseGoogleStoreReceiptData receiptData = new PurchaseGoogleStoreReceiptData(ticket_id, array1, array2);
        
        return JewelWork.SaveGooglePurchaseInfo(receiptData, price);
    }

    byte[] GetInAppBillingLogData()
    {
        // Joins the local log, a dashed separator and the manager's log, then compresses the UTF-8
        // bytes with Zlib. The separator follows the last local text directly, with a newline
        // after it.
        string log = m_Logger.GetLog();
        log += "--------------------------------";
        log += "\n";
        log += InAppBillingManager.Instance.GetLog();
        byte[] logData = Encoding.UTF8.GetBytes(log);
        byte[] compData = Zlib.Compress(logData);
        DebugUtil.Log("org size:" + logData.Length + ", comp size:" + compData.Length);
        return compData;
    }
}
