/*
 * Shows the notice list and the details of a chosen notice, each in its own view. Every time the
 * list opens, it is first fetched again from the server; a tap loads that notice's body, marks the
 * notice read if it is new, and shows it in the details view. Deleting from the details view sends
 * a delete request, sets m_reloadList and hides the details; the details CLOSE event then destroys
 * that view and fetches the list again. Request errors for the list, body and read steps are only
 * logged and cleared.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// お知らせメニュー。一覧（MenuNotificationView）を取り直して見せ、選んだお知らせの本文を取って
/// 詳細（MenuNotificationDetailsView）で見せる。詳細から削除すると一覧を取り直す。
/// </summary>
public class MenuNotification : MenuBase
{
	private MenuNotificationView m_list;
	private MenuNotificationDetailsView m_details;
	private bool m_reloadList;		// 詳細を閉じたあと一覧を取り直すか

	public override void Show(object param)
	{
		base.Show(param);
		StartCoroutine(ShowList());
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
		// Back closes the details first when they are open, and the list otherwise.
		if (m_details != null) {
			m_details.Hide();
		} else if (m_list != null) {
			m_list.Hide();
		}
	}

	/// <summary>
	/// リクエストを送って終わるまで待つ（エラーはログに残して消す）
	/// </summary>
	private IEnumerator SendQuietly(RequestData request)
	{
		yield return StartCoroutine(Send(request));
		if (HttpRequestManager.IsError()) {
			DebugUtil.LogWarning(string.Format("MenuNotification: ErrorCode: 0x{0:x8}", HttpRequestManager.GetErrorCode()));
			// Clearing the error lets the following steps carry on, so a failed list fetch still
			// shows the list view.
			HttpRequestManager.ClearError();
		}
	}

	private IEnumerator ShowList()
	{
		yield return StartCoroutine(SendQuietly(NotifyInfoWork.CreateRequestNotifyInfoList()));
		if (m_list == null) {
			m_list = Controller.CreateMenuView<MenuNotificationView>(Menu.TYPE.NOTIFICATIONS, ListEventHandler, null);
		}
		if (m_list != null) {
			m_list.Show();
		}
	}

	private IEnumerator ShowDetails(int id)
	{
		yield return StartCoroutine(SendQuietly(NotifyInfoWork.CreateRequestNotifyInfoData(new int[] { id })));
		IxtaVel.ResGetNotifyInfoData data;
		// If the body was not fetched or is null, no details view is opened.
		if (!NotifyInfoWork.NotifyDataDictionary.TryGetValue(id, out data) || data == null) {
			yield break;
		}
		// 開いたお知らせは既読にする（一覧の取り直しでNewが消える）
		IxtaVel.NotifyInfo info;
		if (NotifyInfoWork.NotifyInfoDictionary.TryGetValue(id, out info) && info.new_flg) {
			yield return StartCoroutine(SendQuietly(NotifyInfoWork.CreateRequestReadData(new int[] { id }, null)));
		}
		if (m_details == null) {
			m_details = Controller.CreateMenuView<MenuNotificationDetailsView>(Menu.TYPE.NOTIFICATION_DETAILS, DetailsEventHandler, id);
		}
		// The handler and argument are set again because an existing details view may have been
		// created for another id; the id comes back as arg in DetailsEventHandler.
		m_details.SetUIHandler(DetailsEventHandler, id);
		m_details.Show(data.chunk, true);
	}

	private IEnumerator Delete(int id)
	{
		RequestData request = NotifyInfoWork.CreateRequestDeleteData(new int[] { id });
		yield return StartCoroutine(Send(request));
		if (HttpRequestManager.IsError()) {
			// 消せなかった（もう消えている）ときはゲームのエラーを見せる
			ShowRequestError(() => false);
			yield break;
		}
		// Set only after a successful delete; the list is fetched again when the details view
		// reports CLOSE.
		m_reloadList = true;
		if (m_details != null) {
			m_details.Hide();
		}
	}

	private void ListEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_NOTIFICATION_MENU_ITEM:
			StartCoroutine(ShowDetails(m_list.LastSelectedNotifyID));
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
		case UI_EVENT.TAP_NOTIFICATION_MENU_DELETE:
			StartCoroutine(Delete((int)arg));
			break;

		case UI_EVENT.TAP_CLOSE:
		case UI_EVENT.TAP_IDOL_TV:
			m_details.Hide();
			break;

		case UI_EVENT.CLOSE:
			Object.Destroy(m_details.gameObject);
			m_details = null;
			// 削除したら一覧を取り直す
			if (m_reloadList && m_list != null) {
				// Reset before fetching so that a later close of the details without a delete does
				// not fetch the list again.
				m_reloadList = false;
				StartCoroutine(ShowList());
			}
			break;
		}
	}
}
