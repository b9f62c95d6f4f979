/*
 * Shows one of several fixed button layouts chosen by Param.btn_type and sizes the module to fit
 * it. Awake caches every button child by name. Init hides all children, shows only the buttons for
 * the chosen type, records them in a two-slot array and sets Width and Height. Each tap plays a
 * sound and raises a UI event. SetEnable reads that array, so it only works after Init.
 */
using UnityEngine;

public class ModDialogBtn : ModuleBase 
{
	// ボタンの種類
	public enum BUTTON_TYPE
	{
		NONE,
		OK,
		YES_NO,
		NEXT_RETURN,
		NOW_LATER,
		CLEAR_COUNTER,
		COOK_AGAIN,
		EXCHANGE_CANCEL,
	}
	
	public class Param
	{
		public BUTTON_TYPE btn_type;
		public float width;
		public float height;
	}
	
	UIButton m_btnOK;
	UIButton m_btnLargeOK;
	UIButton m_btnYes;
	UIButton m_btnNo;
	UIButton m_btnNext;
	UIButton m_btnReturn;
	UIButton m_btnNow;
	UIButton m_btnLater;
	UIButton m_btnClearCounter;
	UIButton m_btnCookAgain;
	UIButton m_btnExchange;

	// index参照用
	UIButton[] m_btns;
	
	void Awake()
	{
		m_btnOK = transform.FindChild("BtnOK").GetComponent<UIButton>();
		m_btnLargeOK = transform.FindChild("BtnLargeOK").GetComponent<UIButton>();
		m_btnYes = transform.FindChild("BtnYes").GetComponent<UIButton>();
		m_btnNo = transform.FindChild("BtnNo").GetComponent<UIButton>();
		m_btnNext = transform.FindChild("BtnNext").GetComponent<UIButton>();
		m_btnReturn = transform.FindChild("BtnReturn").GetComponent<UIButton>();
		m_btnNow = transform.FindChild("BtnNow").GetComponent<UIButton>();
		m_btnLater = transform.FindChild("BtnLater").GetComponent<UIButton>();
		m_btnClearCounter = transform.FindChild("BtnClearCounter").GetComponent<UIButton>();
		m_btnCookAgain = transform.FindChild("BtnCookAgain").GetComponent<UIButton>();
		m_btnExchange = transform.FindChild("BtnExchange").GetComponent<UIButton>();
	}
	
	public override void Init(object param)
	{
		Param p = param as Param;
		
		// 全部非表示
		foreach(Transform child in gameObject.transform) {
			child.gameObject.SetActive(false);
		}
		// Only the children were hidden, so the module's own object is switched on and the chosen
		// buttons can show even if it started inactive.
		gameObject.SetActive(true);
		
		// Slot 0 holds the left or only button and slot 1 the right button of a pair;
		// single-button types leave slot 1 null.
		m_btns = new UIButton[2];
		
		// ボタンの種類に合わせてリソース表示とイベント通知を行う
		switch(p.btn_type)
		{
		// NONE shows nothing, but its zero height is later raised to p.height by the final
		// Mathf.Max.
		case BUTTON_TYPE.NONE:
			Width = 0f;
			Height = 0f;
			break;
		case BUTTON_TYPE.OK:
			SetBtnOK(p.width);
			break;
		case BUTTON_TYPE.YES_NO:
			SetBtnPair(p.width, m_btnYes, m_btnNo);
			break;
		case BUTTON_TYPE.NEXT_RETURN:
			SetBtnPair(p.width, m_btnReturn, m_btnNext);
			break;
		case BUTTON_TYPE.NOW_LATER:
			SetBtnPair(p.width, m_btnNow, m_btnLater);
			break;			
		case BUTTON_TYPE.CLEAR_COUNTER:
			m_btnClearCounter.gameObject.SetActive(true);
			Width = m_btnClearCounter.width;
			Height = m_btnClearCounter.height;
			m_btns[0] = m_btnClearCounter;
			break;
		case BUTTON_TYPE.COOK_AGAIN:
			m_btnCookAgain.gameObject.SetActive(true);
			Width = m_btnCookAgain.width;
			Height = m_btnCookAgain.height;
			m_btns[0] = m_btnCookAgain;
			break;
		case BUTTON_TYPE.EXCHANGE_CANCEL:
			// The cancel side reuses the No button, so tapping it raises TAP_NO.
			SetBtnPair(p.width, m_btnExchange, m_btnNo);
			break;
		// An unknown type only logs, and Width and Height keep whatever values they already had.
		default:
			DebugUtil.LogError("ModDialogBtn: unsupported button type -> " + p.btn_type);
			break;
		}
		
		// 全体の幅、高さを決定
		Height = Mathf.Max(Height, p.height);
	}

	/// <summary>
	/// index is 0 for the left or only button and 1 for the right; indices of 2 or more are
	/// ignored.
	/// </summary>
	public void SetEnable(int index, bool enable)
	{
		if(index < m_btns.Length) {
			m_btns[index].controlIsEnabled = enable;
		}
	}
	
	private void SetBtnOK(float width)
	{
		UIButton btn_ok = m_btnOK;
		// A width at least as wide as the normal OK button switches to the large variant. For
		// example, a 300 width against a 120-wide OK picks BtnLargeOK.
		if(width >= m_btnOK.width)
		{
			btn_ok = m_btnLargeOK;
		}
		m_btns[0] = btn_ok;
		btn_ok.gameObject.SetActive(true);
		Width = btn_ok.width;
		Height = btn_ok.height;
	}
	
	/// <summary>
	/// Puts the outer edges of the two buttons on the edges of a band of the given width centred on
	/// the origin. With width 400 and 150-wide buttons, the left goes to x = -125 (spanning -200 to
	/// -50) and the right to x = 125.
	/// </summary>
	private void SetBtnPair(float width, UIButton l_btn, UIButton r_btn)
	{
		l_btn.gameObject.SetActive(true);
		r_btn.gameObject.SetActive(true);
		
		// ボタンをセットする位置をbaseの大きさが変わっても等間隔に配置する
		l_btn.transform.localPosition = new Vector3(0.5f * (l_btn.width - width), l_btn.transform.localPosition.y, l_btn.transform.localPosition.z);
		r_btn.transform.localPosition = new Vector3(0.5f * (width - r_btn.width), r_btn.transform.localPosition.y, r_btn.transform.localPosition.z);

		m_btns[0] = l_btn;
		m_btns[1] = r_btn;
		Width = width;
		Height = Mathf.Max(m_btnYes.height, r_btn.height);
	}
	
	/// <summary>
	/// タップ時のイベントハンドラ
	/// </summary>
	private void OnTappedOK()
	{
		Sound.PlaySe("SE_SYS_TOUCH", 0f);
		NotifyUIEvent(UI_EVENT.TAP_OK);
	}
	
	/// <summary>
	/// Yes plays a different touch sound from the plain taps, and No and Later share a third one.
	/// </summary>
	private void OnTappedYes()
	{
		Sound.PlaySe("SE_SYS_TOUCH_OK", 0f);
		NotifyUIEvent(UI_EVENT.TAP_YES);
	}
	
	private void OnTappedNo()
	{
		Sound.PlaySe("SE_SYS_TOUCH_CAN", 0f);
		NotifyUIEvent(UI_EVENT.TAP_NO);
	}
	
	private void OnTappedNext()
	{
		Sound.PlaySe("SE_SYS_TOUCH", 0f);
		NotifyUIEvent(UI_EVENT.TAP_NEXT);
	}
	
	private void OnTappedReturn()
	{
		Sound.PlaySe("SE_SYS_TOUCH", 0f);
		NotifyUIEvent(UI_EVENT.TAP_RETURN);
	}
	
	private void OnTappedNow()
	{
		Sound.PlaySe("SE_SYS_TOUCH", 0f);
		NotifyUIEvent(UI_EVENT.TAP_NOW);
	}
	
	private void OnTappedLater()
	{
		Sound.PlaySe("SE_SYS_TOUCH_CAN", 0f);
		NotifyUIEvent(UI_EVENT.TAP_LATER);
	}

	private void OnTappedClearCounter()
	{
		Sound.PlaySe("SE_SYS_TOUCH", 0f);
		NotifyUIEvent(UI_EVENT.TAP_CLEAR_COUNTER);
	}

	private void OnTappedCookAgain()
	{
		Sound.PlaySe("SE_SYS_TOUCH", 0f);
		NotifyUIEvent(UI_EVENT.TAP_COOK_AGAIN);
	}
}
