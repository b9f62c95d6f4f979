/*
 * Shows an event notice whose layout arrives as a byte array from the server, and ends the menu
 * once the view has closed. Both the close tap and the idol TV tap only hide the view, so both
 * lead to the same CLOSE path.
 */
using UnityEngine;

/// <summary>
/// テーマ料理イベントのお知らせメニュー。サーバーから来たレイアウト（chunk）を見せ、閉じたらCLOSEを通知する。
/// </summary>
public class MenuThemeCookingEventInfo : MenuBase
{
	private MenuThemeCookingEventInfoView m_view;

	public override void Show(object param)
	{
		base.Show(param);
		if (m_view == null) {
			m_view = Controller.CreateMenuView<MenuThemeCookingEventInfoView>(Menu.TYPE.THEME_COOKING_EVENT_INFO, ViewEventHandler, null);
		}
		if (m_view != null) {
			// Any argument that is not a byte array reaches the view as null.
			m_view.Show(param as byte[]);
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
		Hide();
	}

	private void ViewEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_CLOSE:
		case UI_EVENT.TAP_IDOL_TV:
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
}
