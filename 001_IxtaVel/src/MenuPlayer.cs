/*
 * Shows one player list view whose mode comes from the Show parameter, reloads every community
 * list from the server in turn, and refreshes the view if it is still active. A tap on a player
 * records its ID. In visit mode the menu then reports PLAYER_SELECTED to its caller and hides;
 * otherwise it opens a single child popup for that player. The popup's completion event refreshes
 * the list, and its close destroys the child menu.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// プレイヤー一覧メニュー（フレンド・ブラックリスト・足あと、訪問先の選択）。
/// 訪問先の選択ではプレイヤーを選ぶとPLAYER_SELECTEDを通知して閉じ、
/// それ以外ではそのプレイヤーのポップアップ（MenuPlayerPopup）を子メニューで開く。
/// </summary>
public class MenuPlayer : MenuBase
{
	private MenuPlayerView m_view;
	private MenuPlayerView.TYPE m_type;
	private MenuPlayerPopup m_popup;

	/// <summary>
	/// 最後に選ばれたプレイヤーのID
	/// </summary>
	public uint LastSelectedPlayerID { get; private set; }

	public override void Show(object param)
	{
		base.Show(param);
		// Any param that is not a MenuPlayerView.TYPE, including null, falls back to FRIEND.
		m_type = (param is MenuPlayerView.TYPE) ? (MenuPlayerView.TYPE)param : MenuPlayerView.TYPE.FRIEND;
		if (m_view == null) {
			m_view = Controller.CreateMenuView<MenuPlayerView>(Menu.TYPE.PLAYER, ViewEventHandler, null);
		}
		if (m_view != null) {
			// The view is shown at once with the data already held and is rebuilt again when
			// Reload finishes.
			m_view.Show(m_type, false);
		}
		StartCoroutine(Reload());
	}

	/// <summary>
	/// 一覧をサーバーから読み直して見せ直す（申請・承認待ち・足あと・ランキングは開くたびに変わる）
	/// </summary>
	private IEnumerator Reload()
	{
		yield return StartCoroutine(CommunityWork.RequestLoadFriendList(true));
		yield return StartCoroutine(CommunityWork.RequestLoadFriendPendingList());
		yield return StartCoroutine(CommunityWork.RequestLoadFriendEntryList());
		yield return StartCoroutine(CommunityWork.RequestLoadBlackList());
		yield return StartCoroutine(CommunityWork.RequestLoadTrackerList());
		yield return StartCoroutine(CommunityWork.RequestLoadRankerList());
		CommunityWork.UpdatePlayerListStatus();
		// Skipped if the view was closed or deactivated while the requests were running.
		if (m_view != null && m_view.gameObject.activeSelf) {
			m_view.UpdateList();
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
		// ポップアップが開いていればそちらへ
		if (m_popup != null) {
			// While the popup is open, back goes only to the popup, so the list cannot close
			// underneath it.
			m_popup.OnPushBack();
			return;
		}
		if (m_view != null) {
			m_view.NotifyUIEvent(UI_EVENT.TAP_CLOSE);
		}
	}

	private void ViewEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_CLOSE:
			m_view.Hide();
			break;

		case UI_EVENT.TAP_PLAYER_MENU_ITEM:
			// Stored before notifying, so a caller that reads LastSelectedPlayerID in its
			// PLAYER_SELECTED handler gets this player.
			LastSelectedPlayerID = m_view.LastSelectedPlayerID;
			if (m_type == MenuPlayerView.TYPE.VISIT) {
				NotifyMenuEvent(Menu.EVENT.PLAYER_SELECTED);
				m_view.Hide();
			} else {
				ShowPopup(LastSelectedPlayerID);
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
	/// 選んだプレイヤーのポップアップを開く
	/// </summary>
	private void ShowPopup(uint player_id)
	{
		if (m_popup != null) {
			// Only one popup at a time; taps while one is open are ignored.
			return;
		}
		MenuPlayerPopup.Param param = new MenuPlayerPopup.Param();
		param.player_id = player_id;
		param.player_name = MenuProfileModel.CreateOthers(player_id).Profile.user_name;
		param.player_status = CommunityWork.getPlayerStatus(player_id);
		// Visiting is offered only when the player's status is FRIEND.
		param.visit = (param.player_status == Community.PLAYER_STATUS.FRIEND);
		m_popup = CreateChildMenu<MenuPlayerPopup>(PopupMenuHandler);
		m_popup.Show(param);
	}

	private void PopupMenuHandler(MenuBase sender, Menu.EVENT menu_event, object arg)
	{
		switch (menu_event) {
		case Menu.EVENT.POPUP_REQUEST_COMPLETED:
			// フレンド申請などで一覧が変わった
			if (m_view != null) {
				m_view.UpdateList();
			}
			break;

		case Menu.EVENT.CLOSE:
			DestroyChildMenu(m_popup);
			m_popup = null;
			break;
		}
	}
}
