/*
 * Friend code flow on one view with three panels: the window, the code input and the confirm
 * panel. Panel switches happen at once in the event handler; only the search and the petition go
 * to the server, each in a coroutine guarded by m_busy so repeat taps are ignored while a request
 * runs. The search stores the found player in m_peer, which the confirm panel shows and the
 * petition later sends to. Errors go through a local ShowRequestError that keeps the current panel
 * for expected refusals and reboots only for the remaining fatal codes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// フレンドコード（招待）メニュー。自分のフレンドコードのウィンドウを見せ、「コピー」でそのコードを
/// クリップボードへ、「入力」で相手のコードの入力へ。入力したコードのプレイヤーを探して確認を見せ、
/// 確認の「次へ」でそのプレイヤーにフレンド申請してウィンドウへ戻る。入力や確認の「戻る」で一つ前へ戻る。
/// ウィンドウを閉じるとCLOSEを通知する。
/// </summary>
public class MenuFriendCode : MenuBase
{
	private MenuFriendCodeView m_view;
	private IxtaVel.OthersUserData m_peer;	// 入力したコードのプレイヤー
	private bool m_busy;	// 検索・申請の通信中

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
		// Back hides the whole view from any panel rather than stepping back one panel.
		Hide();
	}

	private void ViewEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_FRIENDCODE_WINDOW_CLOSE:
			m_view.Hide();
			break;

		case UI_EVENT.TAP_FRIENDCODE_WINDOW_COPY:
			Clipboard.SetText(UserData.GetFriendCodeForDisplay());
			break;

		case UI_EVENT.TAP_FRIENDCODE_WINDOW_REVIEW:
			m_view.HideWindow();
			m_view.ClearInput();
			m_view.ShowInput();
			break;

		case UI_EVENT.TAP_FRIENDCODE_INPUT_NEXT:
			if (!m_busy) {
				// The four input fields are joined in order into one code string for the search.
				StartCoroutine(Search(m_view.FriendCode0 + m_view.FriendCode1 + m_view.FriendCode2 + m_view.FriendCode3));
			}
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
			if (!m_busy) {
				// m_peer is the player found by the last successful search.
				StartCoroutine(Petition(m_peer.uid));
			}
			break;

		case UI_EVENT.CLOSE:
			Object.Destroy(m_view.gameObject);
			m_view = null;
			IsDestroyable = true;
			NotifyMenuEvent(Menu.EVENT.CLOSE);
			break;
		}
	}
	/// <summary>
	/// 入力したコードのプレイヤーを探して確認を見せる
	/// </summary>
	private IEnumerator Search(string code)
	{
		m_busy = true;
		RequestData request = new RequestData(RequestData.TYPE.OTHER_USER_FCODE);
		request.SetParam(code);
		// The callback stores the response whatever the error value; the error check after Send
		// decides whether it is used.
		request.SetCallback(new IxtaVel.ReqGetOthersUserData.CompCbFunc((error, res) => m_peer = res));
		yield return StartCoroutine(Send(request));
		m_busy = false;
		// On error the input panel stays open so the code can be edited.
		if (!ShowRequestError()) {
			m_view.HideInput();
			m_view.ShowConfirm(m_peer.user_name, m_peer.level);
		}
	}

	/// <summary>
	/// 確認したプレイヤーにフレンド申請してウィンドウへ戻る
	/// </summary>
	private IEnumerator Petition(uint peer_uid)
	{
		m_busy = true;
		int index = CommunicateManager.StartCreateRequest();
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("peer_uid", peer_uid);
		CommunicateManager.AddRequest(index, IxtaVel.Communicate.PETITION_FRIEND_ENTRY, param);
		// The callback is empty; success is judged only from the error state after Send.
		CommunicateManager.SetCallback(index, new CommunicateManager.PetitionFriendEntryCallback(error => { }));
		yield return StartCoroutine(Send(CommunicateManager.FinishCreateRequest(index, false)));
		m_busy = false;
		if (!ShowRequestError()) {
			// Local friend lists are updated only after the server accepted the petition, then the
			// view goes back to the window.
			CommunityWork.AddFriendEntryList(peer_uid, m_peer.user_name);
			CommunityWork.UpdatePlayerListStatus();
			m_view.HideConfirm();
			m_view.ShowWindow();
			Controller.ShowDialogOK(Dialog.TYPE.NORMAL, TextResource.GetText(TextData.ID.MENU_FRIEND_ENTRY_COMPLETED), null, null);
		}
	}

	/// <summary>
	/// 通信エラーならダイアログを出してtrue。見つからないコードやフレンド申請の断りでは今の画面のまま、
	/// それ以外の致命的なものは再起動
	/// </summary>
	private bool ShowRequestError()
	{
		if (!HttpRequestManager.IsError()) {
			return false;
		}
		uint error = HttpRequestManager.GetErrorCode();
		HttpRequestManager.ClearError();
		// A fatal code is shown as non-fatal when it is ERROR_NO_FCODE or its second byte is 0x23:
		// for example 0x2305 & 0xFF00 gives 0x2300, so that code leaves the screen as it is.
		bool fatal = NetworkManager.IsFatalError(error) && error != (uint)NetCore.HTTP_ERROR.ERROR_NO_FCODE
			&& (error & 0xFF00) != 0x2300;	// ERROR_FRIEND_* などフレンド・ブラックリストの断り
		Controller.ShowErrorDialog((NetCore.HTTP_ERROR)error, fatal, (object sender, UI_EVENT ui_event, object arg) => {
			if (ui_event == UI_EVENT.CLOSE && fatal) {
				RestaurantManager.Instance.Reboot();
			}
		}, null);
		// Returns true whether or not the error was fatal, so callers skip their success path
		// either way.
		return true;
	}
}
