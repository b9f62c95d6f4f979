/*
 * Shows lists of other players in a scroll list under a tab menu: friends, received and sent
 * friend requests, the blacklist, footprints, and visit-time friend, tracker and ranker lists.
 * Show picks the starting tab from a Bookmark kept in GameWork under Menu.TYPE.PLAYER, builds the
 * tabs, then applies that tab through SetTab. The list fill methods queue players on m_helper, and
 * CreatePlayerItem and CreateTrackerItem turn each queued object into a row. Tapping a row records
 * LastSelectedPlayerID and raises TAP_PLAYER_MENU_ITEM. Hide and UpdateList save the scroll
 * position into the Bookmark before the list is cleared or refilled.
 */
using UnityEngine;
using System.Linq;
using Community;

public partial class MenuPlayerView : ViewBase
{
	const float LIST_HEIGHT = 560.0f;
	const float LIST_POS = -5.0f;
	const float BAR_HEIGHT = 540.0f;
	const float BAR_POS = 0.0f;
	const int FRIEND_NUM_DISP_MAX = 9999;

	[SerializeField] UnityEngine.Object m_prefabPlayerItem = null;		// プレイヤー選択アイテム
	[SerializeField] UnityEngine.Object m_prefabTabMenu = null;			// Tab&メッセージ表示
	
	readonly Vector3 FRIEND_NUM_DISP_POS = new Vector3( 184f, 294f, -0.02f );

	/// <summary>
	/// Set just before TAP_PLAYER_MENU_ITEM is raised, so listeners handling that event can read
	/// which player was tapped.
	/// </summary>
	public uint LastSelectedPlayerID { get; private set; }

	private TabMenu m_tabMenu;
	private UIScrollList m_list;
	private Bookmark m_bookmark;
	private ModSkewedFraction m_modFriendNum;

	/// <summary>
	/// SetupTabMenu adds three tabs each for FRIEND and VISIT; BLACK and TRACK get no tabs and show
	/// a single list.
	/// </summary>
	public enum TYPE {
		FRIEND,
		BLACK,
		TRACK,
		VISIT,
	}
	private TYPE m_type;
	private ScrollMenuHelper m_helper;
	private Menu.CATEGORY m_currentTab;
	public Menu.CATEGORY CurrentTab { get { return m_currentTab; } }
	/// <summary>
	/// Number of rows queued by the latest SetPlayerList or SetTrackerList call; zero makes SetTab
	/// show the empty-list message.
	/// </summary>
	private int m_itemNum = 0;

	void Awake()
	{
		m_currentTab = Menu.CATEGORY.NONE;
	}

	void Update()
	{
		// m_helper is advanced once per frame here and is null after Hide.
		if (m_helper != null)
			m_helper.Update();
	}

	public void Show( TYPE type, bool reset )
	{
		// Because the Bookmark is kept in GameWork, the tab and scroll positions survive this view
		// being hidden and shown again; it is created once, on first use.
		m_bookmark = GameWork.Bookmark(Menu.TYPE.PLAYER) as Bookmark;
		if ( m_bookmark == null ) {
			m_bookmark = new Bookmark();
			GameWork.SetBookmark( Menu.TYPE.PLAYER, m_bookmark );
		}
		
		gameObject.SetActive(true);

		// reset only returns the friend tab to PLAYER_FRIEND; saved scroll positions are kept.
		if (reset)
			m_bookmark.friend_tab = Menu.CATEGORY.PLAYER_FRIEND;

		switch (type)
		{
		case TYPE.FRIEND:
			m_currentTab = m_bookmark.friend_tab;
			break;
		case TYPE.VISIT:
			m_currentTab = Menu.CATEGORY.PLAYER_VISIT_FRIEND;
			break;
		case TYPE.BLACK:
			m_currentTab = Menu.CATEGORY.PLAYER_BLACK;
			break;
		case TYPE.TRACK:
			m_currentTab = Menu.CATEGORY.PLAYER_TRACK;
			break;
		}
		
		// SetupTabMenu runs after m_currentTab holds the target, because it uses m_currentTab to
		// mark the selected tab. m_currentTab is then set to NONE and the saved target is applied
		// through SetTab.
		SetupTabMenu(type);
		var current = m_currentTab;
		m_currentTab = Menu.CATEGORY.NONE;
		SetTab(current);
	}

	public void Hide()
	{
		if ( !gameObject.activeInHierarchy ) {
			return;
		}
		
		StoreScrollListPos();
		if (m_list != null)
			m_list.ClearList( true );
		
		if (m_helper != null)
		{
			m_helper.Dispose();
			m_helper = null;
		}
		
		gameObject.SetActive( false );
		NotifyUIEvent( UI_EVENT.CLOSE );
	}

	private void StoreScrollListPos()
	{
		if (m_list == null || m_helper == null)
			return;
		
		// The position is clamped to 0..1 and the list is scrolled there before m_helper.LastPos()
		// is stored; for example, an overscrolled 1.2 becomes 1.
		var pos = Mathf.Clamp01(m_list.ScrollPosition);
		m_list.ScrollListTo(pos);
		// FRIEND and VISIT share friend_positions keyed by tab, which is skipped while the tab is
		// NONE; BLACK and TRACK each keep a single position. The tab itself is remembered only for
		// FRIEND.
		switch (m_type)
		{
		case TYPE.FRIEND:
		case TYPE.VISIT:
			if (m_currentTab != Menu.CATEGORY.NONE)
				m_bookmark.friend_positions[m_currentTab] = m_helper.LastPos();
			break;
		case TYPE.BLACK:
			m_bookmark.blacklist_pos = m_helper.LastPos();
			break;
		case TYPE.TRACK:
			m_bookmark.tracerlist_pos = m_helper.LastPos();
			break;
		}
		if (m_type == TYPE.FRIEND)
			m_bookmark.friend_tab = m_currentTab;
	}

	void SetupTabMenu( TYPE type )
	{
		// The tab menu and its scroll list are created once and reused; later calls only clear and
		// re-add tabs.
		if ( m_tabMenu == null ) {
			GameObject tab			= Instantiate( m_prefabTabMenu, Vector3.zero, Quaternion.identity ) as GameObject;
			GameObjectUtil.Attatch( tab, gameObject, true );
			m_tabMenu				= tab.GetComponent<TabMenu>();
			m_list					= m_tabMenu.ScrollList;
		}

		m_tabMenu.ClearTabs();

		switch (type)
		{
			case TYPE.FRIEND:
				// Each AddTab marks its tab as selected when it equals m_currentTab.
				m_tabMenu.AddTab( Menu.CATEGORY.PLAYER_FRIEND,  m_currentTab == Menu.CATEGORY.PLAYER_FRIEND,  2.0f );
				m_tabMenu.AddTab( Menu.CATEGORY.PLAYER_RECEIVE, m_currentTab == Menu.CATEGORY.PLAYER_RECEIVE, 2.0f );
				m_tabMenu.AddTab( Menu.CATEGORY.PLAYER_SEND,    m_currentTab == Menu.CATEGORY.PLAYER_SEND,    2.0f );

				// 「フレンド申請受取」タブに未読マーク表示
				// 新しいアイテムがあるかどうか
				m_tabMenu.SetNotificationMark( Menu.CATEGORY.PLAYER_RECEIVE, RestaurantWork.Instance.HasNewInFriends() );
				break;
			case TYPE.VISIT:
				m_tabMenu.AddTab( Menu.CATEGORY.PLAYER_VISIT_FRIEND,  m_currentTab == Menu.CATEGORY.PLAYER_VISIT_FRIEND,  2.0f );
				m_tabMenu.AddTab( Menu.CATEGORY.PLAYER_VISIT_TRACKER, m_currentTab == Menu.CATEGORY.PLAYER_VISIT_TRACKER, 2.0f );
				m_tabMenu.AddTab( Menu.CATEGORY.PLAYER_VISIT_RANKER,  m_currentTab == Menu.CATEGORY.PLAYER_VISIT_RANKER,  2.0f );
				break;
		}
		m_tabMenu.SetHandler( TabMenuHandler );
		// SetTab and StoreScrollListPos branch on m_type, which is recorded here.
		m_type					= type;
	}

	void SetTab( Menu.CATEGORY tab )
	{
		SetTabFunc(tab);

		// m_itemNum is read right after SetTabFunc. When it is zero, the butler message for the
		// type and tab explains the empty list; TXT_UI_BLACK_LISTNULL is used when no case
		// matches.
		if (m_itemNum == 0)
		{
			var message = TextRes.TEXT_ID.TXT_UI_BLACK_LISTNULL;
			switch (m_type)
			{
			case TYPE.FRIEND:
				switch (tab)
				{
				case Menu.CATEGORY.PLAYER_FRIEND:
					message = TextRes.TEXT_ID.TXT_UI_FRIEND_LISTNULL;
					break;
				case Menu.CATEGORY.PLAYER_RECEIVE:
					message = TextRes.TEXT_ID.TXT_UI_FRIENDRECIEVE_LISTNULL;
					break;
				case Menu.CATEGORY.PLAYER_SEND:
					message = TextRes.TEXT_ID.TXT_UI_FRIENDREQUEST_LISTNULL;
					break;
				}
				break;
			case TYPE.BLACK:
				message = TextRes.TEXT_ID.TXT_UI_BLACK_LISTNULL;
				break;
			case TYPE.TRACK:
				message = TextRes.TEXT_ID.TXT_UI_FOOTMARK_LISTNULL;
				break;
			case TYPE.VISIT:
				switch (tab)
				{
				case Menu.CATEGORY.PLAYER_VISIT_FRIEND:
					message = TextRes.TEXT_ID.TXT_UI_FRIEND_LISTNULL;
					break;
				case Menu.CATEGORY.PLAYER_VISIT_TRACKER:
					message = TextRes.TEXT_ID.TXT_UI_FOOTMARK_LISTNULL;
					break;
				case Menu.CATEGORY.PLAYER_VISIT_RANKER:
					message = TextRes.TEXT_ID.TXT_UI_RANKING_LISTNULL;
					break;
				}
				break;
			}
			m_tabMenu.ShowButlerMessage(TextResource.GetText((uint)message));
		}
		else
			m_tabMenu.HideButlerMessage();
	}

	void TabMenuHandler( object sender, UI_EVENT ui_event, object arg )
	{
		switch( ui_event ) {
		case UI_EVENT.TAP_TAB_PLAYER_FRIEND:
			SetTab( Menu.CATEGORY.PLAYER_FRIEND );
			break;
		case UI_EVENT.TAP_TAB_PLAYER_RECEIVE:
			SetTab( Menu.CATEGORY.PLAYER_RECEIVE );
			break;
		case UI_EVENT.TAP_TAB_PLAYER_SEND:
			SetTab( Menu.CATEGORY.PLAYER_SEND );
			break;
		case UI_EVENT.TAP_TAB_VISIT_FRIEND:
			SetTab( Menu.CATEGORY.PLAYER_VISIT_FRIEND );
			break;
		case UI_EVENT.TAP_TAB_VISIT_TRACKER:
			SetTab( Menu.CATEGORY.PLAYER_VISIT_TRACKER );
			break;
		case UI_EVENT.TAP_TAB_VISIT_RANKER:
			SetTab( Menu.CATEGORY.PLAYER_VISIT_RANKER );
			break;
		}
		// Every event, whether a tab tap or not, is passed on to this view's listeners after any
		// tab switch.
		NotifyUIEvent( ui_event );
	}

	void SetFriendList()
	{
		//フレンド一覧
		SetPlayerList( CommunityWork.FriendList );
	}

	/// <summary>
	/// Removes the player whose id equals RestaurantManager's VisitingShopPlayerId from the friend
	/// list.
	/// </summary>
	void SetFriendListVisit()
	{
		//フレンドから自分を抜いた一覧
		SetPlayerList( CommunityWork.FriendList
					, player => player.id == RestaurantManager.Instance.VisitingShopPlayerId );
	}

	void SetRecvList()
	{
		//フレンド申請が来た人の一覧
		SetPlayerList( CommunityWork.FriendPendingList );
	}

	void SetSendList()
	{
		//フレンド申請した人の一覧
		SetPlayerList( CommunityWork.FriendEntryList );
	}

	void SetBlackList()
	{
		//ブラックリストの一覧
		SetPlayerList( CommunityWork.BlackList );
	}

	void SetTrackerList()
	{
		//足あと一覧
		SetTrackerList( CommunityWork.TrackerList );
	}

	/// <summary>
	/// Removes the local user's own id from the ranker list.
	/// </summary>
	void SetRankerList()
	{
		//ランキング一覧
		SetPlayerList( CommunityWork.RankerList
					, player => player.id == UserData.GetUserID() );
	}

	// プレイヤー情報リストからリスト上にアイテムを作成する処理
	// 取得したプレイヤー情報からアイテムに表示する情報をセットの上、追加する
	// @param		player_list プレイヤー情報のリスト
	void SetPlayerList( Community.PlayerIndex[] player_list
					  , System.Predicate<Community.PlayerIndex> eliminate = null )
	{
		// Reset first, so a null or empty list leaves the count at zero. For example, five players
		// with one removed by eliminate queues four rows and sets m_itemNum to 4.
		m_itemNum = 0;
		if ( player_list == null || player_list.Count() == 0 )
			return;
		int count = 0;
		foreach( Community.PlayerIndex player in player_list )
		{
			if (eliminate != null && eliminate(player))
				continue;
			// No row is built here; the player is handed to m_helper through DelayAddItem.
			m_helper.DelayAddItem(player);
			count++;
		}
		m_itemNum = count;
	}

	void SetTrackerList( Community.PlayerInfo[] player_list )
	{
		m_itemNum = 0;
		if ( player_list == null || player_list.Count() == 0 )
			return;

		foreach( Community.PlayerInfo player in player_list )
			m_helper.DelayAddItem(player);
		// No filter applies, so the count equals the array length.
		m_itemNum = player_list.Count();
	}

	private IUIListObject CreatePlayerItem(object param)
	{
		// param is an object handed to DelayAddItem; anything that is not a PlayerIndex yields
		// null and no row. Tracker rows go through CreateTrackerItem, which takes a PlayerInfo
		// instead.
		var player = param as Community.PlayerIndex;
		if (player == null) { return null; }
		
		var obj = CreateListItem( 
			player.name, 
			player.id, 
			CommunityWork.getPlayerStatus(player.id) );
		return obj != null ? obj.GetComponent(typeof(IUIListObject)) as IUIListObject : null;
	}

	private IUIListObject CreateTrackerItem(object param)
	{
		var player = param as Community.PlayerInfo;
		if (player == null) { return null; }

		var obj = CreateListItem( 
			player.name, 
			player.id, 
			CommunityWork.getPlayerStatus(player.id) );
		return obj != null ? obj.GetComponent(typeof(IUIListObject)) as IUIListObject : null;
	}

	GameObject CreateListItem( string player_name, uint player_id, Community.PLAYER_STATUS player_status )
	{
		// Each row is spawned at z -0.01 and fills its name, button and icons from the prefab's
		// child objects.
		GameObject item = Instantiate( m_prefabPlayerItem, new Vector3( 0f, 0f, -0.01f ), Quaternion.identity ) as GameObject;
		SpriteText name = item.transform.FindChild("Name").GetComponent<SpriteText>();
		UIButton btn = item.transform.GetComponentInChildren<UIButton>();
		PackedSprite icon_friend = item.transform.FindChild("Icon").GetComponentInChildren<PackedSprite>();	// フレンドアイコンを保持・管理
		PackedSprite icon_finished = item.transform.FindChild("Finished").GetComponentInChildren<PackedSprite>();  // フレンドが食事済みの場合に欄外に表示するアイコンを保持・管理

		name.Text = player_name;

		btn.SetInputDelegate( delegate( ref POINTER_INFO ptr ) {
			// The tap counts only on the event type that the button's whenToInvoke names.
			if ( ptr.evt == btn.whenToInvoke ) {
				Sound.PlaySe("SE_SYS_TOUCH");
				LastSelectedPlayerID = player_id;
				NotifyUIEvent( UI_EVENT.TAP_PLAYER_MENU_ITEM );
			}
		} );

		// FRIEND shows the Friend icon and keeps the Finished icon only while RecoveredForMeal is
		// true; BLACK shows the Black icon without Finished; any other status removes both icons.
		switch (player_status)
		{
			case Community.PLAYER_STATUS.FRIEND:
				icon_friend.PlayAnim("Friend");
				if (!CommunityWork.RecoveredForMeal(player_id))
					DestroyImmediate(icon_finished);
				break;

			case Community.PLAYER_STATUS.BLACK:
				icon_friend.PlayAnim("Black");
				DestroyImmediate(icon_finished);
				break;

			default:
				DestroyImmediate(icon_friend);
				DestroyImmediate(icon_finished);
				break;
		}

		return item;
	}

	/**
	* to list update
	*/
	public void UpdateList()
	{
		// Saves the scroll position first, then re-applies the current tab with the same
		// NONE-then-SetTab sequence as Show, so the list is filled again.
		StoreScrollListPos();
		var current = m_currentTab;
		m_currentTab = Menu.CATEGORY.NONE;
		SetTab( current );
		
		if (m_tabMenu != null
			&& m_type == TYPE.FRIEND)
		{
			// 「フレンド申請受取」タブに未読マーク表示
			// 新しいアイテムがあるかどうかチェック
			m_tabMenu.SetNotificationMark( Menu.CATEGORY.PLAYER_RECEIVE,
											RestaurantWork.Instance.HasNewInFriends() );
		}
	}

	/// <summary>
	/// State stored in GameWork: the last friend tab, a scroll position per tab, and one position
	/// each for the blacklist and tracker list. Clear resets the friend tab and positions but
	/// leaves blacklist_pos and tracerlist_pos unchanged.
	/// </summary>
	private class Bookmark
	{
		public Menu.CATEGORY friend_tab = Menu.CATEGORY.PLAYER_FRIEND;
		public Menu.ListPositions<Menu.CATEGORY> friend_positions = new Menu.ListPositions<Menu.CATEGORY>();
		public float blacklist_pos = 0;
		public float tracerlist_pos = 0;

		public void Clear()
		{
			friend_tab = Menu.CATEGORY.PLAYER_FRIEND;
			friend_positions = new Menu.ListPositions<Menu.CATEGORY>();
		}
	}
}
