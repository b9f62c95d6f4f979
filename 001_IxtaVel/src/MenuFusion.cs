/*
 * Hosts the fusion flow as a parent menu that keeps one sub menu at a time, for base selection,
 * added-item selection, result or mode selection. Show creates a fresh PowerUpParam and starts a
 * coroutine. The coroutine settles money and loads composition data if needed, then opens base
 * selection. Each sub menu reports to a handler here, which calls ChangeSubMenu to destroy the
 * current child and create the next, passing the same PowerUpParam along. Closing from base
 * selection after a result first runs a quest check before this menu reports CLOSE.
 */
using System.Collections;
using UnityEngine;

public class MenuFusion : MenuBase
{
	/// <summary>
	/// Shared by every sub menu; its add_ids are zeroed when going back to base selection or
	/// continuing after a result.
	/// </summary>
	private Composition.PowerUpParam m_param = null;
	/// <summary>
	/// The one live child menu; ChangeSubMenu destroys it before creating the next.
	/// </summary>
	private MenuBase m_curMenu;
	/// <summary>
	/// Set when item selection moves on to the result; a later close from base selection then runs
	/// the quest check.
	/// </summary>
	private bool m_needsQuestCheck = false;

	public override void Show(object param)
	{
		m_param = new Composition.PowerUpParam();
		StartCoroutine(this.ShowFunc());
	}

	public override void Hide()
	{
		base.Hide();
	}

	public override void OnPushBack()
	{
		// A back press is forwarded to the active sub menu, if there is one.
		if (m_curMenu!=null)
			m_curMenu.OnPushBack();
	}

	private void Close()
	{
		DestoryCurrentMenu();
		this.IsDestroyable = true;
		this.NotifyMenuEvent(Menu.EVENT.CLOSE);
	}

	private IEnumerator ShowFunc()
	{
		yield return StartCoroutine(RestaurantManager.Instance.AccountForMoney());
		if (!CompositionWork.IsLoaded){
			// Composition info is loaded only when not yet loaded. On NOT_POSSESSION the menu
			// closes without a dialog; other errors show a dialog that passes the fatal flag to
			// ErrorDialoghandler as arg.
			yield return StartCoroutine(CompositionWork.RequestLoadInfos());
			if( HttpRequestManager.IsError() ){
				var error = HttpRequestManager.GetErrorCode();
				HttpRequestManager.ClearError();
				if (error == (uint)NetCore.HTTP_ERROR.NOT_POSSESSION) {
					// 持っていないので閉じるのみ
					this.Close();
				} else {
					bool is_fatal = NetworkManager.IsFatalError( error );
					Controller.ShowErrorDialog((NetCore.HTTP_ERROR)error, is_fatal, this.ErrorDialoghandler, is_fatal);
				}
				yield break;
			}
		}
		// Base selection, not mode selection, is the first sub menu.
		ChangeSubMenu(Menu.EVENT.COMPOSITION_TO_PW_SELECTBASE, m_param, false);
	}

	/// @brief エラーダイアログからのハンドラ
	private void ErrorDialoghandler( object sender, UI_EVENT ui_event, object arg )
	{
		switch( ui_event )
		{
		case UI_EVENT.CLOSE:
			// arg is the fatal flag boxed in ShowFunc.
			bool is_fatal = (bool)arg;
			if( is_fatal ){
				RestaurantManager.Instance.Reboot();
			}else{
				Close();
			}
			break;
		default:
			break;
		}
	}

	private void DestoryCurrentMenu()
	{
		if (m_curMenu)
		{
			GameObject.Destroy(m_curMenu.gameObject);
			m_curMenu = null;
		}
	}

	private void SelectModeMenuEventHandler(MenuBase menu, Menu.EVENT menu_event, object arg)
	{
		switch (menu_event) {
		// 強化へ
		case Menu.EVENT.COMPOSITION_TO_PW_SELECTBASE:
			ChangeSubMenu(menu_event, m_param, false);
			break;
		// 終了
		case Menu.EVENT.COMPOSITION_TO_CLOSE:
			Close();
			break;
		}
	}

	private void SelectBaseMenuEventHandler(MenuBase menu, Menu.EVENT menu_event, object arg)
	{
		switch(menu_event)
		{
		// 強化へ
		case Menu.EVENT.COMPOSITION_TO_PW_ADD:
			ChangeSubMenu(menu_event, m_param, false);
			break;
		// モード選択へ
		case Menu.EVENT.COMPOSITION_TO_SELECTMODE:
			ChangeSubMenu(menu_event, m_param, false);
			break;
		// 終了
		case Menu.EVENT.COMPOSITION_TO_CLOSE:
			// IsDestroyable stays false while the quest check runs; its callback clears the menu
			// stack if the check started a challenge, then marks the menu destroyable and reports
			// CLOSE.
			if (m_needsQuestCheck) {
				DestoryCurrentMenu();
				IsDestroyable = false;
				RestaurantManager.Instance.CheckQuestInMenu( () => {
					if( RestaurantManager.Instance.FloorMaster.IsStartChallengeFromCheckQuest ){
						RestaurantManager.Instance.FloorMaster.IsStartChallengeFromCheckQuest = false;
						RestaurantManager.Instance.Menus.ClearStack();
					}
					IsDestroyable = true;
					NotifyMenuEvent(Menu.EVENT.CLOSE);
				} );
			} else {
				Close();
			}
			break;
		}
	}

	private void SelectAddMenuEventHandler(MenuBase menu, Menu.EVENT menu_event, object arg)
	{
		switch(menu_event)
		{
		// 融合へ
		case Menu.EVENT.COMPOSITION_TO_PW_RESULT:
			m_needsQuestCheck = true;
			ChangeSubMenu(menu_event, m_param, false);
			break;
		// ベース選択へ
		case Menu.EVENT.COMPOSITION_TO_PW_SELECTBASE:
			// Going back to base selection clears every added id, so the next pick starts empty.
			for (var i = 0; i < m_param.add_ids.Length; i++)
			{
				m_param.add_ids[i] = 0;
			}
			ChangeSubMenu(menu_event, m_param, false);
			break;
		}

	}

	private void AnimationMenuEventHandler(MenuBase menu, Menu.EVENT menu_event, object arg)
	{
		switch (menu_event) {
		// 結果へ
		case Menu.EVENT.COMPOSITION_TO_PW_RESULT:
			ChangeSubMenu(menu_event, m_param, false);
			break;
		}
	}

	private void ResultMenuEventHandler(MenuBase menu, Menu.EVENT menu_event, object arg)
	{
		switch (menu_event) {
		// 継続
		case Menu.EVENT.COMPOSITION_TO_PW_ADD:
			for (var i = 0; i < m_param.add_ids.Length; i++)
			{
				m_param.add_ids[i] = 0;
			}
			ChangeSubMenu(menu_event, m_param, false);
			break;
		}
	}

	private void ChangeSubMenu(Menu.EVENT next, object param, bool called_from_stack)
	{
		// The current child is destroyed before the switch, so an unsupported event leaves no
		// child at all.
		DestoryCurrentMenu();

		switch(next)
		{
		// モード選択メニュー
		case Menu.EVENT.COMPOSITION_TO_SELECTMODE:
			m_curMenu = CreateSubMenu<MenuFusionSelectMode>(SelectModeMenuEventHandler, null);
			break;
		// ベース選択メニュー
		case Menu.EVENT.COMPOSITION_TO_PW_SELECTBASE:
			m_curMenu = CreateSubMenu<MenuFusionSelectBase>(SelectBaseMenuEventHandler, null);
			break;

		// 追加選択メニュー
		case Menu.EVENT.COMPOSITION_TO_PW_ADD:
			m_curMenu = CreateSubMenu<MenuFusionSelectAdd>(SelectAddMenuEventHandler, null);
			break;

		// 融合メニュー
		case Menu.EVENT.COMPOSITION_TO_PW_RESULT:
			m_curMenu = CreateSubMenu<MenuFusionResult>(ResultMenuEventHandler, null);
			break;
		
		default:
			DebugUtil.LogError("MenuFusion.ChangeSubMenu: unsupported event -> " + next);
			break;
		}

		if (m_curMenu != null)
		{
			// Resume is used instead of Show only when called_from_stack is true.
			if (!called_from_stack)
			{
				m_curMenu.Show(param);
			}
			else
			{
				m_curMenu.Resume(param, null);
			}
		}
	}

	private Type CreateSubMenu<Type>(Menu.Handler handler, object arg) where Type : MenuBase
	{
		// Each sub menu gets its own GameObject named after its type and parented under this menu,
		// so destroying it removes only that child.
		GameObject go = new GameObject(typeof(Type).Name);
		GameObjectUtil.Attatch(go, gameObject, false);
		Type menu = go.AddComponent<Type>();
		menu.SetMenuHandler(handler, arg);
		return menu;
	}

}
