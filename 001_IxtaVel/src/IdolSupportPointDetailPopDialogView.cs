/*
 * Popup that loads a support-point detail view from Resources on first use, shows it, and passes
 * its close tap and close event to the opener. Hide and the back key both go through the inner
 * view, and its CLOSE destroys that view before CLOSE is forwarded.
 */
using UnityEngine;

public class IdolSupportPointDetailPopDialogView : DialogView {
    private MenuIdolSupportPointDetailView m_view;
	
	private MenuIdolSupportPointDetailView View {
		get {
            // Creates the view on first access, and again after CLOSE has destroyed it.
            if(m_view == null) {
				
				GameObject go = (GameObject)(GameObject.Instantiate(Resources.Load("UI/View/MenuIdolSupportPointDetailView")) as GameObject);
                GameObjectUtil.Attatch(go, gameObject);
				
				// イベント発生オブジェクトを取得
                m_view = go.GetComponent<MenuIdolSupportPointDetailView>();
				
                if(m_view == null) {
                    DebugUtil.LogError("MenuIdolSupportPointDetail: Not Found MenuIdolSupportPointDetailtView.");
                }
            }
			
			return m_view;
		}
	}

	public void Show() {
		gameObject.SetActive(true);
		
		View.SetUIHandler(ViewEventHandler, null);
		View.Show();
	}
	
	public override void Hide() {
		View.Hide();
	}
	
	public override void OnPushBack() {
		View.NotifyUIEvent(UI_EVENT.TAP_CLOSE);
	}
	
	private void ViewEventHandler(object sender, UI_EVENT uiEvent, object arg) {
		switch(uiEvent) {
		case UI_EVENT.TAP_CLOSE:
			NotifyUIEvent(uiEvent);
			Hide();
			break;
		case UI_EVENT.CLOSE:
			if(m_view != null) {
				Destroy(m_view.gameObject);
				m_view = null;
			}
			
			NotifyUIEvent(uiEvent);
			break;
		}
	}
}
