using UnityEngine;

/// <summary>
/// フレンドコード（招待）メニュー。自分のフレンドコードのウィンドウを見せ、「入力」で相手のコードの
/// 入力へ、入力や確認の「戻る」で一つ前へ戻る。ウィンドウを閉じるとCLOSEを通知する。
/// </summary>
public class MenuFriendCode : MenuBase
{
	private MenuFriendCodeView m_view;

	public override void Show(object param)
	{
		base.Show(param);
		if (m_view == null) {
			m_view = Controller.CreateMenuView<MenuFriendCodeView>(Menu.TYPE.FRIENDCODE, ViewEventHandler, null);
		}
		if (m_view != null) {
			m_view.Init();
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
		case UI_EVENT.TAP_FRIENDCODE_WINDOW_CLOSE:
			m_view.Hide();
			break;

		case UI_EVENT.TAP_FRIENDCODE_WINDOW_REVIEW:
			m_view.HideWindow();
			m_view.ClearInput();
			m_view.ShowInput();
			break;

		case UI_EVENT.TAP_FRIENDCODE_INPUT_RETURN:
			m_view.HideInput();
			m_view.ShowWindow();
			break;

		case UI_EVENT.TAP_FRIENDCODE_CONFIRM_RETURN:
			m_view.HideConfirm();
			m_view.ShowInput();
			break;

		case UI_EVENT.TAP_FRIENDCODE_CONFIRM_NEXT:
			m_view.HideConfirm();
			m_view.ShowWindow();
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
