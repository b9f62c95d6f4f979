/*
 * Popup that shows a sort-type picker for either layouts or idol goods, saves the pick and reports
 * it. The view is loaded from Resources on first use. A pick or a close tap is forwarded and then
 * hides the view, and the view's CLOSE destroys it before CLOSE is forwarded.
 */
using UnityEngine;

public class LayoutSortMenuPopDialogView : DialogView {
	/// <summary>
	/// Kept from Show to choose which saved sort a pick updates.
	/// </summary>
	private MenuLayoutSortSelectView.TYPE m_type;
	private MenuLayoutSortSelectView m_view;
	private MenuLayoutSortSelectView View {
		get {
			// Created on first access, and again after CLOSE has destroyed it.
			if(m_view == null) {
				
				GameObject go = (GameObject)(GameObject.Instantiate(Resources.Load("UI/View/MenuLayoutSortSelectView")) as GameObject);
                GameObjectUtil.Attatch(go, gameObject);
				
				// イベント発生オブジェクトを取得
                m_view = go.GetComponent<MenuLayoutSortSelectView>();
				
                if(m_view == null) {
                    DebugUtil.LogError("MenuLayoutSortSelect: Not Found MenuLayoutSortSelectView.");
                }
            }
			
			return m_view;
		}
	}

	public void Show(MenuLayoutSortSelectView.TYPE type) {
		m_type = type;
		
		gameObject.SetActive(true);
		
		View.SetUIHandler(ViewEventHandler, null);
		View.Show(type);
	}
	
	public override void Hide() {
		View.Hide();
	}
	
	public override void OnPushBack() {
		// The back key takes the same path as tapping close.
		View.NotifyUIEvent(UI_EVENT.TAP_CLOSE);
	}
	
	private void ViewEventHandler(object sender, UI_EVENT uiEvent, object arg) {
		switch(uiEvent) {
		// The sort is saved before the tap is reported, so the opener reads the new value; types
		// other than LAYOUT and IDOL_GOODS save nothing.
		case UI_EVENT.TAP_LAYOUT_SORT_TYPE:
			if(m_type == MenuLayoutSortSelectView.TYPE.LAYOUT) {
				UserData.SetLayoutSortType((int)(View.SelectedSortType));
			}
			else if(m_type == MenuLayoutSortSelectView.TYPE.IDOL_GOODS) {
				UserData.SetIdolGoodsSortType((int)(View.SelectedSortType));
			}
			
			NotifyUIEvent(uiEvent);
			Hide();
			break;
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
