/*
 * Popup for stage quest details whose three boss events (apply, abort and close) are each
 * forwarded unchanged and then hide the view. The view is loaded from Resources on first use, and
 * READY is sent through it after Show. Its CLOSE destroys the view before CLOSE is forwarded.
 */
using UnityEngine;

public class StageQuestPopDialogView : DialogView {
	private MenuStageQuestDetailsView m_view;
	
	private MenuStageQuestDetailsView View {
		get {
			// Created on first access, and again after CLOSE has destroyed it.
			if(m_view == null) {
				
				GameObject go = (GameObject)(GameObject.Instantiate(Resources.Load("UI/View/MenuStageQuestDetailsView")) as GameObject);
                GameObjectUtil.Attatch(go, gameObject);
				
				// イベント発生オブジェクトを取得
                m_view = go.GetComponent<MenuStageQuestDetailsView>();
				
                if(m_view == null) {
                    DebugUtil.LogError("MenuStageQuestDetails: Not Found MenuStageQuestDetailsView.");
                }
            }
			
			return m_view;
		}
	}
    
	public void Show(MenuStageQuestDetailsView.Param param) {
		gameObject.SetActive(true);
        
		View.SetUIHandler(this.ViewEventHandler, null);
        View.Show(param);
		
		View.NotifyUIEvent(UI_EVENT.READY);
	}
	
	public override void Hide() {
		View.Hide();
	}
	
	public override void OnPushBack() {
		// The back key behaves as the boss close event, not as a generic TAP_CLOSE.
		View.NotifyUIEvent(UI_EVENT.TAP_BOSS_CLOSE);
	}
	
		
	private void ViewEventHandler(object sender, UI_EVENT ui_event, object arg) {
		switch(ui_event) {
			case UI_EVENT.TAP_BOSS_APPLY: { 
				NotifyUIEvent(UI_EVENT.TAP_BOSS_APPLY);
				Hide();
				break; 
			}
			case UI_EVENT.TAP_BOSS_ABORT: { 
				NotifyUIEvent(UI_EVENT.TAP_BOSS_ABORT);
				Hide();
				break; 
			}
			case UI_EVENT.TAP_BOSS_CLOSE: {
				NotifyUIEvent(UI_EVENT.TAP_BOSS_CLOSE); 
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
			case UI_EVENT.READY: { NotifyUIEvent(ui_event); break; }
		}
	}
}
