// Stand-in for the Google Play in-app billing manager (InAppBillingManager) that JewelPurchase.cs and
// JewelConfirm.cs drive. There is no store on this machine: setup succeeds with no owned purchases,
// and every purchase answers ITEM_UNAVAILABLE (4), unpaid. Only a test's own call to
// SetPurchaseForTest makes the next purchase answer paid. Every call answers at once (IsBusy is
// always false).
using System.Collections.Generic;
using System.Text;

public class InAppBillingManager
{
	// Play Billing response codes (the same numbers as BillingPlugin.ERROR)
	private const int OK = 0;
	private const int ITEM_UNAVAILABLE = 4;
	private const int ITEM_NOT_OWNED = 8;

	private static InAppBillingManager s_Instance;

	private static string s_testSignature;
	private static string s_testReceipt;

	private int m_errorCode;
	private string m_signature;
	private string m_receipt;
	private readonly List<string[]> m_owned = new List<string[]>();
	private readonly StringBuilder m_log = new StringBuilder();

	public static InAppBillingManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new InAppBillingManager();
			}
			return s_Instance;
		}
	}

	/// <summary>
	/// Test hook: the next StartPurchase answers paid with this signature and receipt.
	/// </summary>
	public static void SetPurchaseForTest(string signature, string receipt)
	{
		s_testSignature = signature;
		s_testReceipt = receipt;
	}

	// as UnityEngine.Object: true while the manager exists
	public static implicit operator bool(InAppBillingManager manager)
	{
		return manager != null;
	}

	public bool IsBusy
	{
		get { return false; }
	}

	public int GetErrorCode()
	{
		return m_errorCode;
	}

	public void Initialize()
	{
		Log("Initialize");
		m_errorCode = OK;
	}

	public void StartPurchase(string productId, string payload)
	{
		Log("StartPurchase " + productId);
		m_signature = null;
		m_receipt = null;
		if (s_testSignature == null)
		{
			m_errorCode = ITEM_UNAVAILABLE;
			return;
		}
		m_signature = s_testSignature;
		m_receipt = s_testReceipt;
		s_testSignature = null;
		s_testReceipt = null;
		m_owned.Add(new string[] { m_signature, m_receipt });
		m_errorCode = OK;
	}

	public string GetSignature()
	{
		return m_signature;
	}

	public string GetReceipt()
	{
		return m_receipt;
	}

	public void StartConsume()
	{
		Log("StartConsume");
		Consume(m_signature, m_receipt);
	}

	public void StartConsumeWithParam(string signature, string receipt)
	{
		Log("StartConsumeWithParam");
		Consume(signature, receipt);
	}

	public int GetPurchaseListNum()
	{
		return m_owned.Count;
	}

	public string GetSignatureFromList(int index)
	{
		return m_owned[index][0];
	}

	public string GetReceiptFromList(int index)
	{
		return m_owned[index][1];
	}

	public string GetLog()
	{
		return m_log.ToString();
	}

	public void ClearLog()
	{
		m_log.Length = 0;
	}

	private void Consume(string signature, string receipt)
	{
		m_errorCode = ITEM_NOT_OWNED;
		for (int i = 0; i < m_owned.Count; i++)
		{
			if (m_owned[i][0] == signature && m_owned[i][1] == receipt)
			{
				m_owned.RemoveAt(i);
				m_errorCode = OK;
				return;
			}
		}
	}

	private void Log(string line)
	{
		m_log.Append(line).Append('\n');
	}
}
