using UnityEngine;

public class KiwiPayment{
    //==================================================
    //定数
    //==================================================
    public const string PAYMENT_POST_REQUEST = "PaymentPostRequest";
    /// <summary>
    /// The On*Response handlers compare incoming ids against these constants with C# string ==,
    /// which is ordinal and case-sensitive, so an id must match exactly.
    /// </summary>
    public const string PAYMENT_PUT_REQUEST = "PaymentPutRequest";
    public const string COIN_GET_REQUEST = "CoinGetRequest";
    public const string COIN_POST_REQUEST = "CoinPostRequest";
    public const string OPEN_PAYMENT_PAGE = "100";//payload

    //==================================================
    //構造体　
    //==================================================

    //「GET /payments/coin」で「response.entry」にセットされている構造体
    private class GetCoinInfo{
        public object coinCredit = null;//int
        public GetCoinInfo(){}
        /// <summary>
        /// Accepts a boxed int as is, or parses a string: "250" gives 250. A non-numeric string
        /// makes int.Parse throw FormatException, and one beyond int range throws
        /// OverflowException. Null or any other boxed type, such as a long, yields 0.
        /// </summary>
        public int GetCredit(){
            if (coinCredit is int) {
                return (int)coinCredit;
            } else if (coinCredit is string) {
                return int.Parse((string)coinCredit);
            } else {
                return 0;
            }
        }
    };

    //「GET /payments/coin」によって返される構造体　
    private class GetCoinResponse {
        public GetCoinInfo entry = null; //GetCoinInfo
        public GetCoinResponse(){}
    };

    //「POST /payments/coin」で「response.entry」にセットされている構造体
    private class PostCoinInfo{
        public object status = null; //int
        public string url = string.Empty;
        public PostCoinInfo(){}
        /// <summary>
        /// Same int-or-string conversion as GetCredit, but the fallback for null or other types is
        /// 3, the same value setError stores as the error status.
        /// </summary>
        public int GetStatus(){
            if (status is int) {
                return (int)status;
            } else if (status is string) {
                return int.Parse((string)status);
            } else {
                return 3;
            }
        }
    };

    //「POST /payments/coin」によって返される構造体　
    private class PostCoinResponse {
        public PostCoinInfo entry = null; //PostCoinInfo
        public PostCoinResponse(){}
    };

    //「entry.paymentRequests」にセットされている構造体　 
    private class PaymentRequest{
        public string paymentId = string.Empty;
        public object appId = null;    //int
        public string userId = string.Empty;
        public object status = null;    //int
        public string transactionUrl = string.Empty;
        public string orderedTime = string.Empty;   //Kiwi.DATE

        public PaymentRequest(){}
        /// <summary>
        /// Null or a non-int, non-string status falls back to 3, as in the other GetStatus methods;
        /// a malformed string throws from int.Parse.
        /// </summary>
        public int GetStatus(){
            if(status is int){
                return (int)status;
            }else if(status is string){
                return int.Parse((string)status);
            }else{
                return 3;
            }
        }
        /// <summary>
        /// Falls back to -1 rather than 0, so a missing appId stays distinct from a real id of 0.
        /// </summary>
        public int GetAppId(){
            if(appId is int){
                return (int)appId;
            }else if(appId is string){
                return int.Parse((string)appId);
            }else{
                return -1;
            }
        }
    };

    //「GET /payments」で取得した購入申請一覧リストの構造体
    private class PaymentRequestResponse{
        public PaymentRequest[] entry = null;     //PaymentRequestのArray

        public PaymentRequestResponse(){}
    };



    //「entry.paymentItems」にセットされている構造体
    private class PaymentItem{
        public string itemId = string.Empty;
        public string itemName = string.Empty;
        public object unitPrice = null;    //int
        public object quantity = null; //int
        public string imageUrl = string.Empty;
        public string description = string.Empty;

        public PaymentItem(){
        }
        /// <summary>
        /// Returns -1 when unitPrice is neither int nor string; "120" parses to 120.
        /// </summary>
        public int GetPrice(){
            if(unitPrice is int){
                return (int)unitPrice;
            }else if(unitPrice is string){
                return int.Parse((string)unitPrice);
            }else{
                return -1;
            }
        }
        /// <summary>
        /// Same conversion for quantity, also with -1 as the fallback.
        /// </summary>
        public int GetNum(){
            if(quantity is int){
                return (int)quantity;
            }else if(quantity is string){
                return int.Parse((string)quantity);
            }else{
                return -1;
            }
        }
    }

    //「entry」にセットされている構造体
    private class PaymentItemList{
        public string paymentId = string.Empty;
        public object status = string.Empty;   //int
        public string message = string.Empty;
        public PaymentItem[] paymentItems = null;   //PaymentItemのArray

        public PaymentItemList(){

        }
        /// <summary>
        /// Follows the shared pattern: int as is, a string parsed, anything else 3.
        /// </summary>
        public int GetStatus(){
            if(status is int){
                return (int)status;
            }else if(status is string){
                return int.Parse((string)status);
            }else{
                return 3;
            }
        }
    }

    //「GET /payments/{paymentId}/items」で取得したアイテムリストの構造体
    private class PaymentItemResponse{
        public PaymentItemList entry = null; //PaymentItemList

        public PaymentItemResponse(){
        }
    };

    //==================================================
    //シングルトン
    //==================================================
    private static KiwiPayment s_Instance = null;

    //--------------------------------------------------
    //全体管理関連
    //--------------------------------------------------
    private string m_gameObjectName;
    private string m_eventName;
    private string m_CallbackURL;
    /// <summary>
    /// Gates every private request method: their bodies run only while this is false. setError and
    /// the coin, payment post and payment put handlers clear it; OnWebViewBillingResponse leaves it
    /// unchanged.
    /// </summary>
    private bool m_bBusy;
    /// <summary>
    /// OnWebViewBillingResponse compares against this field; every request method sets it to null.
    /// </summary>
    private string m_RequestId;
    /// <summary>
    /// init does not reset this, so it keeps the last code written by setError or a handler.
    /// </summary>
    private int m_nErrorCode;
    private int m_nErrorStatus;
    //--------------------------------------------------
    // 購入情報関連
    //--------------------------------------------------
    private PaymentRequest  m_PaymentRequest = null;  //PaymentRequest
    private PaymentItem m_PaymentItem = null;   //PaymentItem
    /// <summary>
    /// Zeroed by init and by the success branch of OnCoinGetResponse; getCredit reads it.
    /// </summary>
    private int             m_nCoinCredit;
    private PostCoinInfo    m_PostCoinInfo = null;
    /// <summary>
    /// Only openPaymentPage writes this, and it sets it to false.
    /// </summary>
    private bool m_isBillingRequested; //HTMLの購入ページを開く所までの処理が終了した

    //==================================================
    //コンストラクタ
    //==================================================
    public KiwiPayment(){
        // A second construction logs an error and leaves s_Instance pointing at the first object;
        // the new object is still returned to its caller.
        if (s_Instance != null){
            DebugUtil.LogError("KiwiPayment : Cannot have two instances.");
        }else{
            s_Instance = this;
        }     
    }

    /// <summary>
    /// Runs only from the Instance getter right after first creation. It resets busy, request id,
    /// error status and credit, but not m_nErrorCode.
    /// </summary>
    private void init(){
        m_bBusy = false;
        m_RequestId = string.Empty;
        m_nErrorStatus = 0;
        m_nCoinCredit = 0;
    }

    //--------------------------------------------------
    //全体管理関連
    //--------------------------------------------------
    private int getErrorCode() { return m_nErrorCode; }

    private int getErrorStatus() { return m_nErrorStatus; }

    /// <summary>
    /// Clearing busy here lets a later request run its body again. Status 3 and code 4354 are the
    /// values GetErrorStatus and GetErrorCode then report.
    /// </summary>
    private void setError() {
        m_bBusy = false;
        m_nErrorStatus = 3;
        m_nErrorCode = 4354;
    }

    private bool isBusy() { return m_bBusy; }

    //--------------------------------------------------
    //Coin関連
    //--------------------------------------------------

    private int getCredit() { return m_nCoinCredit; }

    //--------------------------------------------------
    //Payment関連
    //--------------------------------------------------
	private string getPaymentID() { return m_PaymentRequest.paymentId; }
	/// <summary>
	/// Both getters read through m_PaymentRequest, which starts as null in this class; while it is
	/// null, either call throws NullReferenceException.
	/// </summary>
	private string getOrderedTime() { return m_PaymentRequest.orderedTime; }

    //課金申請が終了している（Confirm用処理）
    public bool isBillingRequested() { return m_isBillingRequested; }

    //支払いが可能か
    private bool isEnoughCredit(){
        // Returns false whatever m_nCoinCredit holds.
        return false;
    }

    //==================================================
    //各種Coin処理
    //==================================================
    private bool getCoinRequest(string gameObjectName, string eventName){
        // When not busy, it clears the status, sets busy, then sets the request id to null, so the
        // null check that follows always holds: it logs, and setError leaves busy false, status 3
        // and code 4354. When already busy, nothing changes. Either way it returns false.
        if (!m_bBusy){
            m_nErrorStatus = 0;
            m_bBusy = true;
            m_RequestId = null;
            if (m_RequestId == null){
                DebugUtil.Log("getCoinCreditRequest failed\n");
                setError();
            }
        }
        return false;
    }

    //Coin獲得のレスポンスを受け取る
    public void OnCoinGetResponse(string requestId){
        DebugUtil.Log("CoinGetResponse: requestId = " + requestId + "\n");
        // Only the COIN_GET_REQUEST id is handled. Status is set to 3 and then compared with
        // Kiwi.STATUS_SUCCESS: a match zeroes the credit, otherwise code 4354 is stored. Busy is
        // cleared on both paths.
        if (requestId == KiwiPayment.COIN_GET_REQUEST){
            m_nErrorStatus = 3;
            DebugUtil.Log("response status : " + m_nErrorStatus + "\n");
            if (m_nErrorStatus == Kiwi.STATUS_SUCCESS){
                m_nCoinCredit = 0;
                DebugUtil.Log("coinCredit:" + m_nCoinCredit + "\n");

            }else{
                m_nErrorCode = 4354;
                DebugUtil.Log("CoinGetResponse failed\n");
            }
            m_bBusy = false;
        }
    }

    /// <summary>
    /// Same flow as getCoinRequest: busy is set, the request id becomes null, and setError follows,
    /// so it returns false with status 3 and code 4354.
    /// </summary>
    private bool postCoinPayRequest(string gameObjectName, string eventName, int price, int nums = 1, string message = null){
        if (!m_bBusy){
            m_nErrorStatus = 0;
            m_bBusy = true;
            m_RequestId = null;
            if (m_RequestId == null){
                DebugUtil.Log("startPayCoinRequest failed\n");
                setError();
            }
        }
        return false;
    }

    //Coin購入のレスポンスを受け取る
    public void OnCoinPostResponse(string requestId){
        // A matching id stores status 3 and code 4354 and clears busy; any other id leaves all
        // state, including busy, as it was.
        if (requestId == KiwiPayment.COIN_POST_REQUEST){
            m_nErrorStatus = 3;
            m_nErrorCode = 4354;
            m_bBusy = false;
        }
    }
                      

    //==================================================
    //各種Payment処理
    //==================================================
    
    //購入申請
    private bool postPaymentRequest(string gameObjectName, string eventName, string productId, int unitPrice, int nums = 1, string message = null, string itemName = null, string desc = null, string cb_url = null, string fp_url = null, string img_url = null){
        // Unlike the coin requests, this sets status 3 rather than 0 before the null check;
        // setError then writes status 3 and code 4354 and clears busy.
        if (!m_bBusy){
            m_nErrorStatus = 3;
            m_bBusy = true;
            m_RequestId = null;
            if (m_RequestId == null){
                setError();
            }
        }

        return false;
    }
                               
    public void OnPaymentPostResponse(string requestId){
        // Matching id records status 3, code 4354 and clears busy; other ids are ignored.
        if (requestId == KiwiPayment.PAYMENT_POST_REQUEST){
            m_nErrorStatus = 3;
            m_nErrorCode = 4354;
            m_bBusy = false;
        }
    }

    //WebViewによる購入ページを開く
    private bool openPaymentPage(string gameObjectName, string eventName){
		// Also resets m_isBillingRequested to false before setError runs, so IsBillingRequested
		// reports false after this call when not busy.
		if (!m_bBusy){
	        m_nErrorStatus = 0;
	        m_bBusy = true;
            m_isBillingRequested = false;
	 	    m_RequestId = null;
			if (m_RequestId == null){
	            setError();
	        }
	    }

        return false;
	}

    //WebViewから課金処理が完了した時の通知を受け取る
    public void OnWebViewBillingResponse(string requestId){
        // Compares against the stored m_RequestId rather than a constant; since request methods
        // store null, a null requestId matches (null == null is true for strings). It writes
        // status and code but does not clear m_bBusy.
        if (requestId == m_RequestId)
        {
            m_nErrorStatus = 3;
            m_nErrorCode = 4354;
        }
    }

    //支払い完了申請
    private bool putPaymentRequest(string gameObjectName, string eventName, string paymentId){
		// Same busy-then-setError flow, logging a failure message before setError.
		if (!m_bBusy) {
            m_nErrorStatus = 0;
            m_bBusy = true;
            m_RequestId = null;
			if (m_RequestId == null) {
				DebugUtil.Log("putPaymetRequest failed.");
                setError();
			}
		}
        return false;
    }

    public void OnPaymentPutResponse(string requestId){
		// Matching id sets status 3, code 4354 and clears busy.
		if (requestId == KiwiPayment.PAYMENT_PUT_REQUEST) {
			m_nErrorStatus = 3;
			m_nErrorCode = 4354;
			m_bBusy = false;
		}
    }

    //==================================================
    //シングルトンアクセス
    //==================================================
    public static KiwiPayment Instance{
        // Creates the instance lazily: the constructor assigns s_Instance, so it is non-null when
        // init runs. Later reads return that same object.
        get{
            if (s_Instance == null){
                new KiwiPayment();
                s_Instance.init();
            }
            return s_Instance;
        }
    }

    //==================================================
    //呼ばれる関数（static版）
    //==================================================

    //--------------------------------------------------
    //全体管理系
    //--------------------------------------------------
    public static bool IsBusy(){ return KiwiPayment.Instance.isBusy(); }

    /// <summary>
    /// Like the other static accessors, this goes through Instance, so the first call of any of
    /// them creates and initialises the singleton.
    /// </summary>
    public static int GetErrorCode(){ return KiwiPayment.Instance.getErrorCode(); }
       
    public static int GetErrorStatus(){ return KiwiPayment.Instance.getErrorStatus(); }

    //--------------------------------------------------
    //Coin系
    //--------------------------------------------------
    public static int GetCredit(){ return KiwiPayment.Instance.getCredit(); }

	//--------------------------------------------------
	//Payment系
	//--------------------------------------------------
	public static string GetPaymentID(){ return KiwiPayment.Instance.getPaymentID(); }
	public static string GetOrderedTime(){ return KiwiPayment.Instance.getOrderedTime(); }
    public static bool IsBillingRequested(){ return KiwiPayment.Instance.isBillingRequested(); }
    /// <summary>
    /// Forwards to isEnoughCredit, so this is false regardless of credit.
    /// </summary>
    public static bool IsEnoughCredit(){ return KiwiPayment.Instance.isEnoughCredit(); }

    //==================================================
    //呼び出しメソッド
    //==================================================

    //--------------------------------------------------
    //Payment関係
    //--------------------------------------------------
    public static bool StartPayment(string gameObjectName, string eventName, string productId, int unitPrice, int nums = 1, string message = null, string itemName = null, string desc = null, string cb_url = null, string fp_url = null, string img_url = null){  
        // Returns false directly, without reaching Instance or postPaymentRequest, so busy and
        // error state are left unchanged.
        return false;
    }

    public static bool StartPaymentConfirm(string gameObjectName, string eventName){
        return false;
    }

    //--------------------------------------------------
    //Coin関係
    //--------------------------------------------------
    public static bool StartGetCoinCreditRequest(string gameObjectName, string eventName){
        return false;
    }

    public static bool StartPostCoinCreditRequest(string gameObjectName, string eventName, int price, int nums = 1, string message = null){
        return false;
    }

    /// <summary>
    /// Returns false without calling openPaymentPage, so m_isBillingRequested and busy are not
    /// changed.
    /// </summary>
    public static bool OpenPaymentPage(string gameObjectName, string eventName){
        return false;
    }
}
