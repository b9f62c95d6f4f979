/*
 * Switches the player view to another tab. It saves the old tab's scroll position, disposes the
 * scroll helper and clears the list, then builds a new helper that starts at the new tab's saved
 * position and fills it through that tab's list method.
 */
using UnityEngine;

public partial class MenuPlayerView
{
	/// <summary>
	/// タブの切り替え：旧タブのスクロール位置を保存し、リストを作り直して新タブの一覧を積む。
	/// 表示中のタブを選んでも何もしない。
	/// </summary>
	private void SetTabFunc(Menu.CATEGORY tab)
	{
		if (m_currentTab == tab) { return; }

		// 旧タブでのリスト位置を保持
		if (m_currentTab != Menu.CATEGORY.NONE && m_helper != null)
		{
			// Saved before m_currentTab changes, so the position is stored for the old tab.
			StoreScrollListPos();
		}

		m_currentTab = tab;

		if (m_helper != null)
		{
			m_helper.Dispose();
			m_helper = null;
		}
		if (m_list != null) m_list.ClearList(true);

		// タブごとの保存位置から始める
		float pos;
		switch (tab)
		{
		case Menu.CATEGORY.PLAYER_BLACK:
			pos = m_bookmark.blacklist_pos;
			break;
		case Menu.CATEGORY.PLAYER_TRACK:
			pos = m_bookmark.tracerlist_pos;
			break;
		default:
			// Every other tab reads its start position from friend_positions, keyed by the tab.
			pos = m_bookmark.friend_positions[tab];
			break;
		}
		m_helper = new ScrollMenuHelper(m_list, pos);

		// 足あとはPlayerInfo、それ以外はPlayerIndexの一覧
		bool is_tracker = (tab == Menu.CATEGORY.PLAYER_TRACK || tab == Menu.CATEGORY.PLAYER_VISIT_TRACKER);
		// Both tracker tabs use the tracker item builder, and every other tab uses the player
		// builder.
		if (is_tracker)
			m_helper.SetDelayCreateItem(CreateTrackerItem);
		else
			m_helper.SetDelayCreateItem(CreatePlayerItem);

		m_tabMenu.SetTitle(tab);

		switch (tab)
		{
		case Menu.CATEGORY.PLAYER_FRIEND:			SetFriendList();		break;
		case Menu.CATEGORY.PLAYER_RECEIVE:			SetRecvList();			break;
		case Menu.CATEGORY.PLAYER_SEND:				SetSendList();			break;
		case Menu.CATEGORY.PLAYER_BLACK:			SetBlackList();			break;
		case Menu.CATEGORY.PLAYER_TRACK:			SetTrackerList();		break;
		case Menu.CATEGORY.PLAYER_VISIT_FRIEND:		SetFriendListVisit();	break;
		case Menu.CATEGORY.PLAYER_VISIT_TRACKER:	SetTrackerList();		break;
		case Menu.CATEGORY.PLAYER_VISIT_RANKER:		SetRankerList();		break;
		// A tab with no list method leaves the item count at zero.
		default:									m_itemNum = 0;			break;
		}
	}
}
