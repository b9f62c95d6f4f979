/*
 * Lets the player pick a recipe from a sortable list. The list shows either a counter category's
 * recipes, with the served recipes and genre, or a quest's target recipes. Picking a recipe stores
 * LastSelectedRecipeID and raises RECIPE_SELECTED before the view hides. Fusion replaces the list:
 * the view is destroyed at once and a child MenuFusion is shown. When fusion closes, Show runs
 * again with the saved Params and rebuilds the view, because m_view is null.
 */
using UnityEngine;

/// <summary>
/// レシピ選択メニュー（注文する料理を選ぶ）。選ぶとRECIPE_SELECTEDを通知して閉じる。
/// クエスト対象のレシピから選ぶときはそのクエストのレシピ一覧を見せる。
/// 「合成」で合成（MenuFusion）を子メニューで開き、閉じたら一覧に戻る。
/// </summary>
public class MenuRecipe : MenuBase
{
	public class Params
	{
		public int counter_category;		// 調理台の種類
		public int[] served_recipe_ids;		// 配膳中のレシピ
		public Restaurant.RECIPE_GENRE genre;
		public bool quest_target;			// クエスト対象のレシピから選ぶか
		public int quest_id;
	}

	private MenuRecipeViewWithSort m_view;
	private Params m_param;
	private MenuFusion m_fusion;

	/// <summary>
	/// 最後に選ばれたレシピのID
	/// </summary>
	public int LastSelectedRecipeID { get; private set; }

	public override void Show(object param)
	{
		base.Show(param);
		Params prm = param as Params;
		if (prm == null) {
			prm = new Params();
		}
		m_param = prm;
		if (m_view == null) {
			// The view type is fixed at creation from quest_target; a view that already exists
			// keeps its type.
			Menu.TYPE type = prm.quest_target ? Menu.TYPE.RECIPE_QUEST_TARGET : Menu.TYPE.MY_RECIPE;
			m_view = Controller.CreateMenuView<MenuRecipeViewWithSort>(type, ViewEventHandler, null);
		}
		if (m_view == null) {
			return;
		}
		if (prm.quest_target) {
			m_view.ShowNormalQuestRecipe(prm.counter_category, prm.quest_id);
		} else {
			m_view.Show(prm.counter_category, prm.served_recipe_ids, prm.genre);
		}
	}

	public override void Hide()
	{
		if (m_view != null) {
			m_view.Hide();
		}
	}

	public override void OnPushBack()
	{
		// 合成が開いていればそちらへ
		if (m_fusion != null) {
			m_fusion.OnPushBack();
			return;
		}
		if (m_view != null) {
			m_view.NotifyUIEvent(UI_EVENT.TAP_CLOSE);
		}
	}

	private void ViewEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_RECIPE_ITEM:
			LastSelectedRecipeID = m_view.LastSelectedRecipeID;
			// The event is sent before Hide so the owner reads LastSelectedRecipeID while the menu
			// is still open; CLOSE follows once the view finishes hiding.
			NotifyMenuEvent(Menu.EVENT.RECIPE_SELECTED);
			m_view.Hide();
			break;

		case UI_EVENT.TAP_RECIPE_COMPOSITION:
			if (m_fusion == null) {
				// The view is destroyed directly, so no CLOSE event arrives from it and the menu
				// does not report closing while fusion is open.
				Object.Destroy(m_view.gameObject);
				m_view = null;
				m_fusion = CreateChildMenu<MenuFusion>(FusionMenuHandler);
				m_fusion.Show(null);
			}
			break;

		case UI_EVENT.TAP_OPEN_RECIPE_SORT_SELECT:
			Controller.ShowRecipeSortMenuDialog(SortMenuDlgHandler, m_view.SortType);
			break;

		case UI_EVENT.TAP_CLOSE:
		case UI_EVENT.TAP_RETURN:
			m_view.Hide();
			break;

		case UI_EVENT.CLOSE:
			Object.Destroy(m_view.gameObject);
			m_view = null;
			IsDestroyable = true;
			NotifyMenuEvent(Menu.EVENT.CLOSE);
			break;
		}
	}

	private void FusionMenuHandler(MenuBase sender, Menu.EVENT menu_event, object arg)
	{
		if (menu_event == Menu.EVENT.CLOSE) {
			// 合成でレシピのレベルが変わるので一覧を見せ直す
			DestroyChildMenu(m_fusion);
			m_fusion = null;
			// m_param is kept from the earlier Show, so the list reopens with the same counter,
			// genre or quest.
			Show(m_param);
		}
	}

	//並び順設定ダイアログハンドラ
	private void SortMenuDlgHandler(object sender, UI_EVENT ui_event, object arg)
	{
		// 並び順はダイアログが保存済み。変わっていれば作り直す
		if (ui_event == UI_EVENT.TAP_RECIPE_SORT_TYPE && m_view != null
			&& (MenuRecipeSortSelectView.SORT_TYPE)UserData.GetRecipeSortType() != m_view.SortType) {
			m_view.RegenerateView();
		}
	}
}
