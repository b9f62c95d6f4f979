/*
 * Drives billing requests through KiwiPayment and tracks their progress as a small step machine on
 * a scene object. A start method asks KiwiPayment to begin a request, naming this object and
 * OnPaymentsResponse as the callback target. On acceptance it marks the manager busy and moves to
 * a waiting step. Update then polls KiwiPayment each frame; once KiwiPayment reports it is not
 * busy, SetError copies its error code and status, clears the busy flag and returns to IDLE.
 * Callback strings are routed to the matching KiwiPayment handler.
 */
using UnityEngine;

public class PaymentManager : MonoBehaviour
{
	private enum STEP : int
	{
		IDLE = 0,
		CHK_RECEIPT,
		COIN_GET,
		PAYMENT_POST,
		COIN_POST,
		OPEN_PAYMENTPAGE,
		SEND_RECEIPT,
		
		RECEIPT_ERROR,
		
		COIN_GET_ONLY,
	}

	/// <summary>
	/// Current step; Update only acts on the waiting steps, and IDLE and CHK_RECEIPT do nothing.
	/// </summary>
	private STEP			m_eStep = STEP.IDLE;
	private STEP			m_eBeforeStep;

	private string			m_paymentId;

	private int				m_nCredit;
	private string			m_orderedTime;

	private int				m_nErrorStatus;
	
	private string			m_message;
	private string			m_name;
	private string			m_exp;
	private string			m_callbackUrl;

	private int				m_nErrorCode;
	private string			m_productId;
	private int				m_nPrice;
	private bool			m_isBusy;

	private Logger			m_Logger;

	private static PaymentManager s_Instance;
	
	public string Message
	{
		get { return m_message; }
		set { m_message = value; }
	}

	public string ItemName
	{
		get { return m_name; }
		set { m_name = value; }
	}

	public string ItemExp
	{
		get { return m_exp; }
		set { m_exp = value; }
	}

	public string CallbackURL
	{
		get { return m_callbackUrl; }
		set { m_callbackUrl = value; }
	}

	public static PaymentManager Instance
	{
		get { return s_Instance; }
	}

	public bool IsBusy()
	{
		return m_isBusy;
	}

	public int GetErrorCode()
	{
		return m_nErrorCode;
	}

	public int GetErrorStatus()
	{
		return m_nErrorStatus;
	}

	
	public string GetPaymentId(int idx=0)
	{
		// The idx argument is ignored; the single stored value is returned.
		return m_paymentId;
	}
	
	public string GetOrderedTime(int idx=0)
	{
		return m_orderedTime;
	}
	
	public string GetReceiptData(int idx=0)
	{
		return null;
	}
	
	public bool IsBillingRequested()
	{
		return KiwiPayment.IsBillingRequested();
	}

	public int GetCredit()
	{
		return m_nCredit;
	}

	//コインゲット
	public int StartGetCoinCredit()
	{
		// Rejected while another request is in flight or when KiwiPayment does not accept the
		// request. The credit and error code are reset only on acceptance.
		if( !m_isBusy && KiwiPayment.StartGetCoinCreditRequest( this.name, "OnPaymentsResponse"))
		{
			m_isBusy = true;

			m_nErrorCode = 0;
			m_nCredit = 0;
			m_eStep = STEP.COIN_GET_ONLY;
			
			return 0;
		}
		// A nonzero result means the request was not started; 0 means it was accepted.
		return 0x1000;
	}
	

	//支払い画面を開く
	public int	OpenPaymentPage()
	{
		if( !m_isBusy && KiwiPayment.OpenPaymentPage( this.name, "OnPaymentsResponse"))
		{
			m_isBusy = true;
			
			m_nErrorCode = 0;
			m_eStep = STEP.OPEN_PAYMENTPAGE;
			return 0;
		}
		return 0x2000;
	}

	//開始
	public int	StartPayments( string productId, int price, byte[] ticket)
	{
		// Only records the product and price; no request is made, and the fixed value 0x1100 is
		// returned.
		m_productId = productId;
		m_nPrice = price;
		return 0x1100;
	}

	//Awake
	private void Awake()
	{
		// Exposed through Instance; OnDestroy drops the reference, so Instance reads null once
		// this object is gone.
		s_Instance = this;
	}

	//OnDestroy
	private void OnDestroy()
	{
		s_Instance = null;
	}

	//Start
	private void Start()
	{
		m_isBusy = false;

		m_Logger = new Logger( "Payments: ");
	}

	//Update
	private void Update()
	{
		switch( m_eStep)
		{
			case STEP.IDLE:
				break;
			case STEP.CHK_RECEIPT:
				break;
			case STEP.COIN_GET:
				// Every waiting step ends the same way: as soon as KiwiPayment is no longer busy,
				// the outcome is read through SetError.
				if( !KiwiPayment.IsBusy())
				{
					SetError();
				}
				break;
			case STEP.PAYMENT_POST:
				if( !KiwiPayment.IsBusy())
				{
					SetError();
				}
				break;
			case STEP.COIN_POST:
				if( !KiwiPayment.IsBusy())
				{
					SetError();
				}
				break;
			case STEP.OPEN_PAYMENTPAGE:
				if( !KiwiPayment.IsBusy())
				{
					SetError();
				}
				break;
			case STEP.COIN_GET_ONLY:
				if( !KiwiPayment.IsBusy())
				{
					SetError();
				}
				break;
		}
	}

	// SetError
	private void SetError()
	{
		m_isBusy = false;

		// Runs on every completion, not only on failures, so a success is recorded as whatever
		// code KiwiPayment reports.
		m_nErrorCode = KiwiPayment.GetErrorCode();
		m_nErrorStatus = KiwiPayment.GetErrorStatus();

		DebugUtil.Log( "Code:" + m_nErrorCode + ", Stat:" + m_nErrorStatus);

		m_eStep = STEP.IDLE;
	}

	private	void	OnPaymentsResponse( string response)
	{
		DebugUtil.Log("response : " + response);
		// Matches exact strings; a response that matches none of them is only logged.
		if (response == "CoinGetRequest")
		{
			KiwiPayment.Instance.OnCoinGetResponse( response);
		}
		else if (response == "CoinPostRequest" )
		{
			KiwiPayment.Instance.OnCoinPostResponse( response);
		}
		else if (response == "PaymentPostRequest" )
		{
			KiwiPayment.Instance.OnPaymentPostResponse( response);
		}
		else if (response == "100" )
		{
			KiwiPayment.Instance.OnWebViewBillingResponse( response);
		}
		else if (response == "PaymentPutRequest" )
		{
			KiwiPayment.Instance.OnPaymentPutResponse( response);
		}
	}
}
