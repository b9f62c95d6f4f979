/*
 * Shows six support point numbers read each frame from the restaurant map, and writes to a widget
 * only when its value changes. A bar tap toggles between open and closed, switching the info
 * object and the open/close buttons together. StopUpdate pauses the polling.
 */
using UnityEngine;

public class IdolSupportPointPanel : MonoBehaviour {
	
	public UINumber[] m_points; // using inspector

	public GameObject m_info; // using inspector
	public UIButton m_btnOpen; // using inspector
	public UIButton m_btnClose; // using inspector

	protected bool m_isOpenInfo = false;
	protected bool m_isNotUpdate = false;
	/// <summary>
	/// Values last shown, one per point. Only entries that differ from the source are written to
	/// the widgets.
	/// </summary>
	protected int[] m_arnCurrentIdolSupportPoint;
	
	UIController m_ctrl = null;
	protected UIController Controller {
		get {
			if (m_ctrl == null) {
				// Looked up by scene path on first use and cached after that.
				GameObject go = GameObject.Find("HUDCamera/Root");
				m_ctrl = go.GetComponent<UIController>();
			}
			return m_ctrl;
		}
	}
	
	SoundPlayer m_sound = null;
	protected SoundPlayer Sound {
		get {
			if (m_sound == null) {
				m_sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
			}
			return m_sound;
		}
	}

	// Use this for initialization
	void Start () {
		m_isOpenInfo = true;
		m_btnOpen.gameObject.SetActive(false);
		m_btnClose.gameObject.SetActive(true);
		m_info.SetActive(true);

		// Starts every value at zero, so the first Update writes any point that is not zero.
		// m_points needs at least six entries.
		m_arnCurrentIdolSupportPoint = new int[6];
		for (int i = 0; i < 6; ++i) {
			m_arnCurrentIdolSupportPoint[i] = 0;
			m_points[i].Value = (int)0;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (!m_isNotUpdate) {
			// Read every frame while not stopped; the source array must hold at least six values.
			int[] arnIdolSupportPointInfo = RestaurantManager.Instance.IsoMap.IdolSupportPoint;
			for (int i = 0; i < 6; ++i) {
				if (m_arnCurrentIdolSupportPoint[i] != arnIdolSupportPointInfo[i]) {
					m_arnCurrentIdolSupportPoint[i] = arnIdolSupportPointInfo[i];
					m_points[i].Value = m_arnCurrentIdolSupportPoint[i];
				}
			}
		}
	}

	public void OpenPanel() {
		m_isOpenInfo = true;
		m_btnOpen.gameObject.SetActive(false);
		m_btnClose.gameObject.SetActive(true);
		m_info.SetActive(true);
	}

	public void ClosePanel() {
		m_isOpenInfo = false;
		m_btnOpen.gameObject.SetActive(true);
		m_btnClose.gameObject.SetActive(false);
		m_info.SetActive(false);
	}

	//
	//============================
	//	タップ
	//============================
	//
	public void OnTappedOpen() {
		Sound.PlaySe("SE_SYS_TOUCH");
		OpenPanel();
	}

	public void OnTappedClose() {
		Sound.PlaySe("SE_SYS_TOUCH");
		ClosePanel();
	}

	public void OnTappedBar() {
		// Toggles based on the state the last Open or Close call recorded.
		if (m_isOpenInfo) {
			OnTappedClose();
		}else {
			OnTappedOpen();
		}
	}

	public void OnTappedDetail() {
		Sound.PlaySe("SE_SYS_TOUCH");

		Controller.ShowIdolSupportPointDetailDialog(IdolSupportPointDetailHandler, null);
	}

	void IdolSupportPointDetailHandler(object sender, UI_EVENT ui_event, object arg) {
		switch (ui_event) {
		case UI_EVENT.CLOSE:
			// ダイアログを閉じた.
			break;
		}
	}

	public void StopUpdate(bool bStop) {
		// After StopUpdate(false), the next Update writes any values that changed while polling
		// was paused.
		m_isNotUpdate = bStop;
	}
}
