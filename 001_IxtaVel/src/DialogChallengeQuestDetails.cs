/*
 * Hosts one child view at a time, either quest details or quest conditions, created through the
 * HUD's UIController, and lets the player switch between them with two buttons. ShowDialog
 * destroys the current child, builds the chosen one, attaches ViewEventHandler and sends it READY,
 * which the handler passes up. Close-type events from the child are passed up and end this dialog.
 * The back key maps to one of them, depending on the state.
 */
using System;
using UnityEngine;

public class DialogChallengeQuestDetails : DialogView {

	//
	// const
	//
	public enum STATE
	{
		DETAILS,
		CONDITIONS,
	}

	public class Param
	{
		public STATE init_state;
		public MenuStageQuestDetailsView.Param details;
		public QuestConditionsView.Param conditions;
	}
	
	[SerializeField] private UnityEngine.Object m_prefabDetails;
	[SerializeField] private UnityEngine.Object m_prefabConditions;
	
	private STATE m_state;
	private MenuStageQuestDetailsView.Param m_details;
	private QuestConditionsView.Param m_conditions;
	private ViewBase m_view;
	private UIController m_ctrl;

	//
	// properties
	//
	protected UIController Controller
	{
		get
		{
			// Looked up by path on first use, then cached.
			if (m_ctrl == null) {
				GameObject obj = GameObject.Find("HUDCamera/Root");
				m_ctrl = obj.GetComponent<UIController>();
			}
			return m_ctrl;
		}
	}
	

	//
	// public functions
	//

	public void Show(Param param)
	{
		this.m_details = param.details;
		this.m_conditions = param.conditions;
		
		ShowDialog(param.init_state);
	}
	
	//--------------------------------------------------------
	#region implement for DialogView

	public override void Hide()
	{
		DestroyView();
		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	public override void OnPushBack()
	{
		// Back closes with TAP_BOSS_CLOSE on the details view and with TAP_CLOSE on the conditions
		// view.
		switch(m_state) {
		case STATE.DETAILS:
			ViewEventHandler(null, UI_EVENT.TAP_BOSS_CLOSE, null);
			break;
		case STATE.CONDITIONS:
			ViewEventHandler(null, UI_EVENT.TAP_CLOSE, null);
			break;
		}
	}
	#endregion


	//
	// handler (on message)
	//

	private void ViewEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch(ui_event) {
		case UI_EVENT.TAP_CLOSE:
		case UI_EVENT.TAP_IDOL_TV:
		case UI_EVENT.TAP_BOSS_APPLY:
		case UI_EVENT.TAP_BOSS_ABORT:
		case UI_EVENT.TAP_BOSS_CLOSE:
		case UI_EVENT.TOUCH_EVENT:
			// PARENTに流す
			NotifyUIEvent(ui_event);
			Hide();
			break;
		// READY is passed up without closing; events not listed here are dropped.
		case UI_EVENT.READY:
			NotifyUIEvent(ui_event);
			break;
		}
	}
	

	//
	// private functions
	//
	
	private void ShowDialog(STATE state)
	{
		// Destroying first keeps only one child view alive.
		DestroyView();
		
		this.m_state = state;
		
		bool con_enable = false;
		bool det_enable = false;
		MenuStageQuestDetailsView details_view;
		QuestConditionsView conditions_view;
		
		switch(state) {
		case STATE.DETAILS:
		// Any state other than CONDITIONS shows details.
		default:
			det_enable = true;
			details_view = Controller.CreateDialogView<MenuStageQuestDetailsView>(m_prefabDetails);
			details_view.Show(m_details);
			m_view = details_view;
			break;
		case STATE.CONDITIONS:
			con_enable = true;
			conditions_view = Controller.CreateDialogView<QuestConditionsView>(m_prefabConditions);
			conditions_view.Show(m_conditions);
			m_view = conditions_view;
			break;
		}
		
		this.m_view.SetUIHandler(ViewEventHandler, null);
		// This goes to ViewEventHandler, which passes READY up to this dialog's owner.
		this.m_view.NotifyUIEvent(UI_EVENT.READY);
		
		// Each state shows only the button that leads to the other state.
		SetEnableGameObject("BtnToDetails", con_enable);
		SetEnableGameObject("BtnToConditions", det_enable);
	}
	
	private void DestroyView()
	{
		if (m_view == null) {
			return;
		}
		
		GameObject.Destroy(m_view.gameObject);
		m_view = null;
	}
	

	//
	// on tapped
	//

	private void OnTappedToDetails()
	{
		// Taps are ignored once the dialog is destroyable.
		if (IsDestroyable) return;
		
		Sound.PlaySe("SE_SYS_TOUCH");
		ShowDialog(STATE.DETAILS);
	}

	private void OnTappedToConditions()
	{
		if (IsDestroyable) return;

		Sound.PlaySe("SE_SYS_TOUCH");
		ShowDialog(STATE.CONDITIONS);
	}

	private void SetEnableGameObject(string btn_name, bool enable)
	{
		// A missing button is skipped.
		Transform well = this.transform.FindChild(btn_name);
		if (well != null) {
			well.gameObject.SetActive(enable);
		}
	}
}
