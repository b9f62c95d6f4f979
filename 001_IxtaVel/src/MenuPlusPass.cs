using System.Collections;
using UnityEngine;

/// <summary>
/// プラスパスメニュー。プラスパスのウィンドウ（MenuPlusPassView）を見せ、編集から
/// セキュリティコードの入力へ、入力の戻るでウィンドウへ戻る。次へは新しいコードをサーバーへ送る。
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

	/// <summary>
	/// 新しいセキュリティコードを送り、受け付けられたら覚えてウィンドウへ戻る。エラーはダイアログで見せ、入力に残る
	/// </summary>
	private IEnumerator ChangeSecurityCode(string code)
	{
		RequestData request = new RequestData(RequestData.TYPE.CHANGE_SECURITYCODE);
		request.SetParam(code);
		while (HttpRequestManager.AddRequest(request) == false) { yield return 0; }
		while (HttpRequestManager.IsStarted(request.ID) == false) { yield return 0; }
		while (HttpRequestManager.IsBusy()) { yield return 0; }
		if (HttpRequestManager.IsError()) {
			ShowRequestError(() => false);
			yield break;
		}
		UserData.SetSecurityCode(code);
		UserData.EditedSecurityCode();
		UserData.Save();
		if (m_view != null) {
			m_view.ShowWindow();
		}
	}

	private void ViewEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_PLUSPASS_WINDOW_EDIT:
			m_view.ShowEditor(string.Empty);
			break;

		case UI_EVENT.TAP_PLUSPASS_EDITOR_RETURN:
			m_view.ShowWindow();
			break;

		case UI_EVENT.TAP_PLUSPASS_EDITOR_NEXT:
			StartCoroutine(ChangeSecurityCode(UserData.ConvertSecurityCode(m_view.InputSecurityCode)));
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
