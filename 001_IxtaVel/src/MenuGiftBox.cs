using UnityEngine;

/// <summary>
/// ギフトボックスメニュー。MenuGiftBoxViewで贈り物の一覧を見せ、選んだものを詳細
/// （MenuGiftDetailsView）で見せる。
/// </summary>
public class MenuGiftBox : MenuBase
{
	private MenuGiftBoxView m_list;
	private MenuGiftDetailsView m_details;

	public override void Show(object param)
	{
		base.Show(param);
		if (m_list == null) {
			m_list = Controller.CreateMenuView<MenuGiftBoxView>(Menu.TYPE.GIFTBOX, ListEventHandler, null);
		}
		if (m_list != null) {
			m_list.Show();
		}
	}

	public override void Hide()
	{
		if (m_details != null) {
			m_details.Hide();
		}
		if (m_list != null) {
			m_list.Hide();
		}
	}

	public override void OnPushBack()
	{
		if (m_details != null) {
			m_details.Hide();
		} else if (m_list != null) {
			m_list.Hide();
		}
	}

	private void ListEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_GIFTBOX_MENU_ITEM:
			if (m_details == null) {
				m_details = Controller.CreateMenuView<MenuGiftDetailsView>(Menu.TYPE.GIFT_DETAILS, DetailsEventHandler, null);
			}
			m_details.Show(m_list.LastSelectedPresentID, string.Empty);
			break;

		case UI_EVENT.TAP_CLOSE:
			m_list.Hide();
			break;

		case UI_EVENT.CLOSE:
			Object.Destroy(m_list.gameObject);
			m_list = null;
			IsDestroyable = true;
			NotifyMenuEvent(Menu.EVENT.CLOSE);
			break;
		}
	}

	private void DetailsEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_CLOSE:
			m_details.Hide();
			break;

		case UI_EVENT.CLOSE:
			Object.Destroy(m_details.gameObject);
			m_details = null;
			break;
		}
	}
}
