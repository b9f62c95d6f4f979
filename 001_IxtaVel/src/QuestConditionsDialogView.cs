/*
 * Popup that loads a quest-conditions view on first use, shows it with the given parameters and
 * relays its events. A close tap reaches the opener as TAP_OK before the view hides, and the
 * view's CLOSE destroys it before CLOSE is forwarded.
 */
using UnityEngine;

public class QuestConditionsDialogView : DialogView {
	private QuestConditionsView m_view;
	
	private QuestConditionsView View {
		get {
			if(m_view == null) {
				
				GameObject go = (GameObject)(GameObject.Instantiate(Resources.Load("UI/View/QuestConditionsView")) as GameObject);
                GameObjectUtil.Attatch(go, gameObject);
				
				// イベント発生オブジェクトを取得
                m_view = go.GetComponent<QuestConditionsView>();
				
                if(m_view == null) {
                    DebugUtil.LogError("MenuQuestDetails: Not Found QuestConditionsView.");
                }
            }
			
			return m_view;
		}
	}
    
	public void Show(QuestConditionsView.Param param) {
		gameObject.SetActive(true);
        
		View.SetUIHandler(this.ViewEventHandler, null);
        View.Show(param);
		
		// Sent through the inner view once it is shown; the READY case below passes it on to the
		// opener.
		View.NotifyUIEvent(UI_EVENT.READY);
	}
	
	public override void Hide() {
		View.Hide();
	}
	
	public override void OnPushBack() {
		// The back key behaves like the close tap, so the opener also sees TAP_OK.
		View.NotifyUIEvent(UI_EVENT.TAP_CLOSE);
	}
	
		
	private void ViewEventHandler(object sender, UI_EVENT ui_event, object arg) {
		switch(ui_event) {
			case UI_EVENT.READY: { NotifyUIEvent(ui_event); break; }
			case UI_EVENT.TAP_CLOSE: {
				NotifyUIEvent(UI_EVENT.TAP_OK); 
				Hide();
				break;
			}
			case UI_EVENT.CLOSE: {
				if(m_view != null) {
					Destroy(m_view.gameObject);
					m_view = null;
				}
				
				NotifyUIEvent(UI_EVENT.CLOSE); 
				break; 
			}
		}
	}
}
