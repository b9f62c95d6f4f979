/*
 * Lower panel for layout editing. It shows the edit panel, turns button taps and the hardware back
 * button into UI events for registered handlers, and shows a notification mark on the change
 * layout button when certain quests are accepted. The static LowerPanel.m_state is set when the
 * edit panel opens and cleared when a panel is hidden. Update reads this state to route the back
 * button.
 */
using UnityEngine;
using System.Collections.Generic;

public class LowerLayoutBasePanel : MonoBehaviour {

	[SerializeField]
	UIPanelManager m_mainPanel;
	[SerializeField]
	UIPanelManager m_itemPanel;
	[SerializeField]
	UIPanel m_dragPanel;

	[SerializeField]
	Object m_prefabNotificationMark;
	NotificationMark m_nmarkBtnChangeLayout;

	/// <summary>
	/// Each handler is keyed to its own arg. Dictionary.Add throws if the same handler is added
	/// twice.
	/// </summary>
	Dictionary<UIHandler, object> m_dictHandlers;
	object m_arg;
	UIController m_ctrl = null;
	protected UIController Controller {
		get {
			if (m_ctrl == null) {
				GameObject go = GameObject.Find("HUDCamera/Root");
				m_ctrl = go.GetComponent<UIController>();
			}
			return m_ctrl;
		}
	}

	/// <summary>
	/// Static, so all instances share the first ResourceManager found.
	/// </summary>
	static ResourceManager m_resource = null;
	protected static ResourceManager ResourceMgr {
		get {
			if (m_resource == null) {
				m_resource = GameObject.Find("ResourceManager").GetComponent<ResourceManager>();
			}
			return m_resource;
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

	InputManager m_InputManager = null;
	protected InputManager InputMgr {
		get {
			if (m_InputManager == null) {
				m_InputManager = GameObject.Find("InputManager").GetComponent<InputManager>();
			}
			return m_InputManager;
		}
	}

	//
	//	public methods
	//
	public void SetHandler(UIHandler handler, object arg) {
		// Replaces every registered handler with this one.
		m_dictHandlers.Clear();
		m_dictHandlers.Add(handler, arg);

	}

	public void AddHandler(UIHandler handler, object arg) {
		m_dictHandlers.Add(handler, arg);
	}

	public void RemoveHandler(UIHandler handler) {
		m_dictHandlers.Remove(handler);
	}

	public void ShowLayoutEditPanel() {
		// Update checks this state to send the back button as an edit return event.
		LowerPanel.m_state = LowerPanel.STATE.LYT_EDIT;
		m_mainPanel.BringIn("LytEdit");
		UpdateNotificationMarks();
	}

	public void HideCurrentPanel() {
		LowerPanel.m_state = LowerPanel.STATE.NONE;
		m_mainPanel.Dismiss();
	}

	public void ShowPrevPanel() {
		m_mainPanel.MoveBack();
	}

	//-----------------------
	//	callback
	//-----------------------

	void Awake() {
		m_dictHandlers = new Dictionary<UIHandler, object>();
	}

	// Use this for initialization
	void Start () {
		// 通知マーク.
		m_nmarkBtnChangeLayout = CreateNotificationMark(transform.FindChild("LowerPanelManager/LytEdit/BtnChangeLayout").
			GetComponent<UIButton>());
		m_nmarkBtnChangeLayout.SetVisible(false);
	}

	void Update() {
		// The back button only reaches listeners when no controller dialog is visible, input is
		// not locked, the menus are hidden, input is not disregarded, and the state is LYT_EDIT.
		if (HardwareButton.OnPushBack()) {
			if (Controller.IsVisible == false) {
				if (InputMgr.IsLocked() == false) {
					if (!RestaurantManager.Instance.Menus.IsVisible) {
						if (!RestaurantManager.Instance.IsDisregardedInput) {
							switch (LowerPanel.m_state) {
							case LowerPanel.STATE.LYT_EDIT:
								NotifyListener(UI_EVENT.TAP_LYT_EDIT_RETURN);
								break;
							}
						}
					}
				}
			}
		}
	}

	public void UpdateNotificationMarks() {
		// Bookでそれっぽいクエストが実行中.
		bool bNotificationMark = (QuestWork.QuestWhiteCabinetAcccepted() || QuestWork.QuestWhiteStoveAcccepted());

		if (m_nmarkBtnChangeLayout != null) {
			m_nmarkBtnChangeLayout.SetVisible(bNotificationMark);
		}
	}

	NotificationMark CreateNotificationMark(SpriteRoot to) {

		GameObject nmark_go = Instantiate(m_prefabNotificationMark, Vector3.zero, Quaternion.identity) as GameObject;
		float offset = 24.0f;
		// The mark is placed 12 units inside the button's upper-left corner and slightly in front.
		// For example, a 100 by 60 button gives (-38, 18, -0.01).
		Vector3 pos = new Vector3(-0.5f * (to.width - offset), 0.5f * (to.height - offset), -0.01f);

		nmark_go.transform.localPosition = pos;
		GameObjectUtil.Attatch(nmark_go, to.gameObject, true);

		return nmark_go.GetComponentInChildren<NotificationMark>();

	}

	//
	//	common functions
	//

	// リスナーへ通知.
	protected void NotifyListener(UI_EVENT ui_event) {
		// A handler must not add or remove handlers during this loop, because changing a
		// Dictionary while enumerating it throws.
		foreach (KeyValuePair<UIHandler, object> pair in m_dictHandlers) {
			if (pair.Key != null) {
				pair.Key(this, ui_event, pair.Value);
			}
		}
	}

	//-----------------------
	//	edit_panel	callback
	//-----------------------

	void OnTappedLytToEditFurniture() {
		HideCurrentPanel();
		NotifyListener(UI_EVENT.TAP_LYT_EDIT_FURNITURE);
		Sound.PlaySe("SE_SYS_TOUCH");
	}

	void OnTappedLytToEditFloor() {
		// Unlike the other taps, this one notifies before hiding, so listeners still see the state
		// as LYT_EDIT.
		NotifyListener(UI_EVENT.TAP_LYT_EDIT_FLOOR);
		HideCurrentPanel();
		Sound.PlaySe("SE_SYS_TOUCH");
	}

	void OnTappedLytToExchange() {
		HideCurrentPanel();
		NotifyListener(UI_EVENT.TAP_LYT_EDIT_EXCHANGE);
		Sound.PlaySe("SE_SYS_TOUCH");
	}

	void OnTappedLytToSaveLoadLayout() {
		HideCurrentPanel();
		NotifyListener(UI_EVENT.TAP_LYT_EDIT_SAVE_LOAD_LAYOUT);
		Sound.PlaySe("SE_SYS_TOUCH");
	}

	void OnTappedLytEditReturn() {
		NotifyListener(UI_EVENT.TAP_LYT_EDIT_RETURN);
		Sound.PlaySe("SE_SYS_TOUCH");
	}

	//-----------------------
	//	save_load_panel	callback
	//-----------------------
	protected void OnTappedLytEditStartLayoutSave() {
		HideCurrentPanel();
		NotifyListener(UI_EVENT.TAP_LYT_EDIT_START_LAYOUT_SAVE);
		Sound.PlaySe("SE_SYS_TOUCH");
	}

	protected void OnTappedLytEditStartLayoutLoad() {
		HideCurrentPanel();
		NotifyListener(UI_EVENT.TAP_LYT_EDIT_START_LAYOUT_LOAD);
		Sound.PlaySe("SE_SYS_TOUCH");
	}

	//	パネルが遷移中か.
	public bool IsTransitioningPanel() {

		// True while the main panel manager reports any panel in transition.
		if (m_mainPanel.TransitioningPanelCount > 0) {
			return true;
		}

		return false;
	}
}
