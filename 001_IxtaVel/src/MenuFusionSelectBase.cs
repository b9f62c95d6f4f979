/*
 * First step of recipe power-up: shows the player's recipes, writes the tapped one into the shared
 * PowerUpParam as the base and moves on to material selection, while closing or returning ends the
 * fusion. The view is destroyed together with the menu in OnDestroy.
 */
using UnityEngine;

/// <summary>
/// 合成（強化）のベースにするレシピの選択。自分のレシピ一覧から選ぶとベースにして追加素材の選択へ、
/// 閉じると合成を終える。
/// </summary>
public class MenuFusionSelectBase : MenuBase
{
	private MenuRecipeView m_view;
	private Composition.PowerUpParam m_param;

	public override void Show(object param)
	{
		base.Show(param);
		m_param = param as Composition.PowerUpParam;
		if (m_view == null) {
			m_view = Controller.CreateMenuView<MenuRecipeView>(Menu.TYPE.COMPOSITION_PW_SELECTBASE, ViewEventHandler, null);
		}
		if (m_view != null) {
			m_view.ShowMyRecipesForComposition();
		}
	}

	public override void OnPushBack()
	{
		if (m_view != null) {
			m_view.NotifyUIEvent(UI_EVENT.TAP_CLOSE);
		}
	}

	/// <summary>
	/// メニューごと破棄されるとき、MenuRootの下に作ったビューも破棄する
	/// </summary>
	void OnDestroy()
	{
		if (m_view != null) {
			Object.Destroy(m_view.gameObject);
			m_view = null;
		}
	}

	private void ViewEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_RECIPE_COMPOSITION:
		case UI_EVENT.TAP_RECIPE_ITEM:
			// Without a param the event is still sent, only no base is recorded.
			if (m_param != null) {
				m_param.base_id = m_view.LastSelectedRecipeID;
			}
			NotifyMenuEvent(Menu.EVENT.COMPOSITION_TO_PW_ADD);
			break;

		case UI_EVENT.TAP_CLOSE:
		// Both close and return end the whole fusion, not only this step.
		case UI_EVENT.TAP_RETURN:
			NotifyMenuEvent(Menu.EVENT.COMPOSITION_TO_CLOSE);
			break;
		}
	}
}
