/*
 * Popup that shows one quest's details in the popup mode of a details view, loaded from Resources
 * on first use. READY from the view is passed on, and a close tap reaches the opener as TAP_OK and
 * hides the view. The view's CLOSE destroys it before CLOSE goes out.
 */
using UnityEngine;

public class QuestPopDialogView : DialogView {
	public class Param {
		public int quest_id;
	}
	
	private MenuQuestDetailsView m_view;
	
	private MenuQuestDetailsView View {
		get {
			// Created again on the first access after CLOSE has destroyed it.
			if(m_view == null) {
				
				GameObject go = (GameObject)(GameObject.Instantiate(Resources.Load("UI/View/MenuQuestDetailsView")) as GameObject);
                GameObjectUtil.Attatch(go, gameObject);
				
				// イベント発生オブジェクトを取得
                m_view = go.GetComponent<MenuQuestDetailsView>();
				
                if(m_view == null) {
                    DebugUtil.LogError("MenuQuestDetails: Not Found MenuQuestDetailsView.");
                }
            }
			
			return m_view;
		}
	}
    
	public void Show(int quest_id) {
		gameObject.SetActive(true);
        
		View.SetUIHandler(this.ViewEventHandler, null);
        View.Show(MenuQuestDetailsView.TYPE.POPUP, quest_id);
		
		View.NotifyUIEvent(UI_EVENT.READY);
	}
	
	public override void Hide() {
		View.Hide();
	}
	
	public override void OnPushBack() {
		// The back key ends up reported as TAP_OK, just like the close tap.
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
