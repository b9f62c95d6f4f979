/*
 * Popup for picking the recipe sort order, with the view loaded from Resources on first use. A
 * pick is saved to user data before it is reported, and a close tap is reported as well; both then
 * hide the view. The view's CLOSE destroys it before CLOSE is forwarded.
 */
using UnityEngine;

public class RecipeSortMenuPopDialogView : DialogView {
	private MenuRecipeSortSelectView m_view;
	private MenuRecipeSortSelectView View {
		get {
			if(m_view == null) {
				
				GameObject go = (GameObject)(GameObject.Instantiate(Resources.Load("UI/View/MenuRecipeSortSelectView")) as GameObject);
                GameObjectUtil.Attatch(go, gameObject);
				
				// イベント発生オブジェクトを取得
                m_view = go.GetComponent<MenuRecipeSortSelectView>();
				
                if(m_view == null) {
                    DebugUtil.LogError("MenuRecipeSortSelect: Not Found MenuRecipeSortSelectView.");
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
		// The back key follows the close-tap path.
		View.NotifyUIEvent(UI_EVENT.TAP_CLOSE);
	}
	
	private void ViewEventHandler(object sender, UI_EVENT uiEvent, object arg) {
		switch(uiEvent) {
		case UI_EVENT.TAP_RECIPE_SORT_TYPE:
			// Every pick updates the recipe sort, read from the view before it hides.
			UserData.SetRecipeSortType((int)(View.SelectedSortType));
			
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
