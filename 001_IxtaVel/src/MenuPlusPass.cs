using UnityEngine;

/// <summary>
/// プラスパスメニュー。プラスパスのウィンドウ（MenuPlusPassView）を見せ、編集から
/// セキュリティコードの入力へ、入力の戻る／次へでウィンドウへ戻る。
/// </summary>
public class MenuPlusPass : MenuBase
{
	private MenuPlusPassView m_view;

	public override void Show(object param)
	{
		base.Show(param);
		if (m_view == null) {
			m_view = Controller.CreateMenuView<MenuPlusPassView>(Menu.TYPE.PLUSPASS, ViewEventHandler, null);
		}
		if (m_view != null) {
			m_view.gameObject.SetActive(true);
			m_view.ShowWindow();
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
		case UI_EVENT.TAP_PLUSPASS_WINDOW_EDIT:
			m_view.ShowEditor(string.Empty);
			break;

		case UI_EVENT.TAP_PLUSPASS_EDITOR_RETURN:
		case UI_EVENT.TAP_PLUSPASS_EDITOR_NEXT:
			m_view.ShowWindow();
			break;

		case UI_EVENT.TAP_PLUSPASS_WINDOW_RETURN:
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
