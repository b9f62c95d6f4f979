/*
 * Shows a scrollable list of challenge quests under normal, limited and history tabs, and
 * remembers the chosen tab and a scroll position per category in a Bookmark kept through GameWork.
 * Show loads or creates that bookmark, builds the tab menu, then fills the list. Each tab switch
 * saves the old scroll position, disposes the ScrollMenuHelper2 and builds a new one fed with
 * quest items. Those items are set up lazily through CreateItem, and their icons are loaded in
 * AllocItem and freed in ReleaseItem. Hide writes the bookmark back, and taps raise UI events
 * through NotifyUIEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;

public class MenuBossListView : ViewBase
{
	#region Variables

	/// <summary>
	/// Width and height handed to TabMenuView.Show when the tab menu is built.
	/// </summary>
	const float MENU_WIDTH = 512f;
	const float MENU_HEIGHT = 700f;
	/// <summary>
	/// Icons are scaled to this height and keep their aspect ratio, as LoadAndAttachImage computes.
	/// </summary>
	const float ICON_HEIGHT = 72f;
	/// <summary>
	/// Page size, item width and item height given to every ScrollMenuHelper2; items themselves are
	/// added with a height of 156.
	/// </summary>
	const int ITEM_NUM_IN_PAGE = 6;
	const float ITEM_W = 420f;
	const float ITEM_H = 136f;
	/// <summary>
	/// Extra spacing passed to AddTab when the history tab is appended.
	/// </summary>
	const float HISTORY_TAB_SPACE = 48f;
	/// <summary>
	/// Only this many leading history entries are read; zero or unknown IDs among them are skipped,
	/// so fewer items can appear.
	/// </summary>
	const int HISTORY_MAX_NUM = 10;

	[SerializeField]
	UnityEngine.Object m_prefabListItem = null;
	[SerializeField]
	UnityEngine.Object m_prefabTabMenu = null;
	[SerializeField]
	UnityEngine.Object m_prefabLimitCounter = null;
	[SerializeField]
	UnityEngine.Object m_prefabNotificationMark = null;

	/// <summary>
	/// Holds the saved state; it is written back to GameWork only in Hide.
	/// </summary>
	Bookmark m_bookmark;
	/// <summary>
	/// Category whose list is currently shown; NONE prevents scroll positions from being saved.
	/// </summary>
	Menu.CATEGORY m_category;

	TabMenuView m_tabMenu;
	UIScrollList m_list;

	/// <summary>
	/// Rebuilt on every tab switch and null after Hide; Update, Hide and SetTabFunc all check for
	/// null.
	/// </summary>
	ScrollMenuHelper2 m_helper;

	readonly Vector3 MARK_POS = new Vector3(-160f, 37f, -0.01f);

	/// <summary>
	/// Subtracted from retry_wait * 60 to get the restart countdown shown on items.
	/// </summary>
	uint m_timeFromDownload = 0;

	/// <summary>
	/// Footer-button mark, created on the first SetNotificationMark call.
	/// </summary>
	NotificationMark m_nqMark;
	#endregion

	/// <summary>
	/// Saved state of this menu: the last category and a scroll position for each category.
	/// </summary>
	public class Bookmark
	{
		public Menu.CATEGORY cagegory;
		public Menu.ListPositions<Menu.CATEGORY> positions = new Menu.ListPositions<Menu.CATEGORY>();
	}
	#region MonoBehaviour Methods

	/// <summary>
	/// Forwards the per-frame update to the list helper while one exists.
	/// </summary>
	void Update()
	{
		if (m_helper != null) {
			m_helper.Update();
		}
	}

	#endregion

	/// <summary>
	/// SetupTabMenu must run before SetTab, because SetTab uses m_tabMenu and m_list. With reset,
	/// the saved positions are cleared and the normal tab is forced.
	/// </summary>
	public void Show(bool reset, uint timeFromDownload)
	{
		m_timeFromDownload = timeFromDownload;

		// A missing entry, or one of another type, gives null through the as cast and falls back
		// to a fresh bookmark on the normal tab.
		m_bookmark = GameWork.Bookmark (Menu.TYPE.BOSS_LIST) as Bookmark;
		if (m_bookmark == null) {
			m_bookmark = new Bookmark ();
			m_bookmark.cagegory = Menu.CATEGORY.CQ_NORMAL;
		}
		m_category = m_bookmark.cagegory;
		if(reset)
		{
			m_bookmark.positions.Clear();
			m_category = Menu.CATEGORY.CQ_NORMAL;
		}

		SetupTabMenu(m_category);
		SetTab(m_category);

		// フッタのボタンにイベント登録
		Transform footer = transform.FindChild("ToBossBtn");

		if( footer != null )
		{
			UIButton btn = footer.GetComponent<UIButton>();
			// Filtering on whenToInvoke lets only that one pointer phase trigger the footer
			// action.
			btn.SetInputDelegate( (ref POINTER_INFO ptr) => {
				
				if( ptr.evt == btn.whenToInvoke )
					OnTappedToQuestList();
				
			});
		}
	}

	/// <summary>
	/// Returns early when already inactive, so a second Hide neither saves again nor sends a second
	/// CLOSE.
	/// </summary>
	public void Hide()
	{
		if( !gameObject.activeInHierarchy )
			return;

		if ( m_category != Menu.CATEGORY.NONE && m_helper != null )
		{
			m_bookmark.cagegory = m_category;
			m_bookmark.positions[ m_category ] = m_helper.LastPos();
			
			// The history scroll position is always stored as 0, so history reopens at the top.
			m_bookmark.positions[Menu.CATEGORY.CQ_HISTORY] = 0.0f;
			
			GameWork.SetBookmark( Menu.TYPE.BOSS_LIST, m_bookmark );
		}

		if ( m_helper != null )
		{
			m_helper.Dispose();
			m_helper = null;
		}
		
		gameObject.SetActive( false );

		NotifyUIEvent( UI_EVENT.CLOSE );
	}



	/// <summary>
	/// Set by OnSelectedQuest just before TAP_BOSS_LIST_ITEM is sent, so listeners can read it
	/// during that event.
	/// </summary>
	public uint LastSelectedID { get; private set; }

	// 選択したクエストが挑戦中か
	public bool TryNow { get; private set; }

	#region Tab Functions
	/// <summary>
	/// Normal and limited are the tabs passed to Show; history is appended afterwards and starts
	/// selected only when category is history. Each tab's mark is lit when that tab has a quest
	/// with order_cnt 0.
	/// </summary>
	void SetupTabMenu( Menu.CATEGORY category )
	{
		// Instantiate prefab
		GameObject goTabMenu = Instantiate( m_prefabTabMenu, Vector3.zero, Quaternion.identity ) as GameObject;
		
		GameObjectUtil.Attatch( goTabMenu, transform.FindChild("AnchorTabMenu").gameObject, true );

		Menu.CATEGORY[] tabs = { Menu.CATEGORY.CQ_NORMAL, Menu.CATEGORY.CQ_LIMITED, };

		m_tabMenu = goTabMenu.GetComponent<TabMenuView>();
		
		m_tabMenu.Show( category, tabs, TabMenuListener, MENU_WIDTH, MENU_HEIGHT, null, ModMenuBtn.BUTTON_TYPE.CLOSE, null );

		m_tabMenu.AddTab( Menu.CATEGORY.CQ_HISTORY, category == Menu.CATEGORY.CQ_HISTORY, HISTORY_TAB_SPACE );

		m_tabMenu.SetBaseColor(MenuParams.MenuBaseColorChallengeQuest);

		m_tabMenu.SetNotificationMark(Menu.CATEGORY.CQ_NORMAL, NewOneExistsInTab(Stage.STAGE_QUEST_TAB_TYPE.STAGE_QUEST_TAB_USUALLY));
		m_tabMenu.SetNotificationMark(Menu.CATEGORY.CQ_LIMITED, NewOneExistsInTab(Stage.STAGE_QUEST_TAB_TYPE.STAGE_QUEST_TAB_LIMIT));

		SetNotificationMark(RestaurantWork.Instance.HasNewInNormalQuest());


		// SetTab depends on this list reference being set here first.
		m_list = m_tabMenu.ScrollList;
	}


	/// <summary>
	/// Creates the footer mark lazily on the first call, then only toggles its visibility.
	/// </summary>
	public void SetNotificationMark(bool flag)
	{
		if(m_nqMark == null)
		{
			Transform toQuestList = transform.FindChild("ToBossBtn");

			m_nqMark = CreateNotificationMark(toQuestList.gameObject);
		}

		m_nqMark.SetVisible(flag);
	}

	/// <summary>
	/// The mark is instantiated at MARK_POS under the given object and starts hidden.
	/// </summary>
	NotificationMark CreateNotificationMark(GameObject to)
	{

		GameObject go = Instantiate( m_prefabNotificationMark, MARK_POS, Quaternion.identity ) as GameObject;

		GameObjectUtil.Attatch( go, to, true );

		NotificationMark mark = go.GetComponentInChildren<NotificationMark>();
		mark.SetVisible(false);

		return mark;
	}


	/// <summary>
	/// True when any quest in the given tab has order_cnt 0.
	/// </summary>
	public bool NewOneExistsInTab(Stage.STAGE_QUEST_TAB_TYPE tab)
	{
		IEnumerable<Stage.StageQuestInfo> quests = Stage.Manager.Instance.GetQuestList( info => {
		
			return ( info.order_cnt == 0 && info.tab_type == tab );
		} );

		return (quests.Count() > 0);
	}


	/// <summary>
	/// Any event, switching or not, is forwarded afterwards.
	/// </summary>
	void TabMenuListener( UI_EVENT ui_event )
	{
		switch( ui_event )
		{
		case UI_EVENT.TAP_TAB_CQ_NORMAL:
			SetTab( Menu.CATEGORY.CQ_NORMAL );
			break;
		case UI_EVENT.TAP_TAB_CQ_LIMITED:
			SetTab( Menu.CATEGORY.CQ_LIMITED );
			break;
		case UI_EVENT.TAP_TAB_CQ_HISTORY:
			SetTab( Menu.CATEGORY.CQ_HISTORY );
			break;
		}
		
		// send notify to application layer.
		NotifyUIEvent( ui_event );
	}

	/// <summary>
	/// An empty list shows a butler message instead. The text key depends on m_category, which
	/// SetTabFunc has just set to category.
	/// </summary>
	void SetTab( Menu.CATEGORY category )
	{
		int num = SetTabFunc( category );

		if ( num == 0 )
		{
			uint key = 524289u;
			if( m_category == Menu.CATEGORY.CQ_HISTORY )
				key = 7u;

			m_tabMenu.ShowButlerMessage( TextResource.GetText(key) );
		}
		else
		{
			m_tabMenu.HideButlerMessage();
		}
	}
	
	/// <summary>
	/// Order matters: the old category's position is saved before m_category is overwritten, and
	/// then the old helper is disposed. Returns how many items were queued.
	/// </summary>
	int SetTabFunc( Menu.CATEGORY category )
	{
		if ( m_category != Menu.CATEGORY.NONE && m_helper != null )
		{
			m_bookmark.positions[m_category] = m_helper.LastPos();
		}
		m_category = category;

		m_tabMenu.SetTitle( category );

		if ( m_helper != null )
		{
			m_helper.Dispose();
			m_helper = null;
		}

		float scrollPos = m_bookmark.positions[category];

		// 表示中のアイテム数
		int numItems = 0;

		m_helper = new ScrollMenuHelper2(	m_prefabListItem, 
		                                 					MenuItemCache.KEY.QUEST_LIST_CHALLENGE, 
		                                 					m_list, 
		                                 					scrollPos, 
		                                 					ITEM_NUM_IN_PAGE, 
		                                 					ITEM_W, 
		                                 					ITEM_H );
		m_helper.SetDelayCreateItem( CreateItem );
		m_helper.SetAllocHandler( AllocItem );
		m_helper.SetReleaseHandler( ReleaseItem );

		// History items keep the stored order of the history list.
		if (m_category == Menu.CATEGORY.CQ_HISTORY) {
			RestaurantLocalSaveData localSaveData = RestaurantWork.Instance.LocalSaveData;
			List<uint> questHistoryIDs = localSaveData.m_cq_history;
		
			int num = Mathf.Min (HISTORY_MAX_NUM, questHistoryIDs.Count);
			for (int i = 0; i < num; i++) {
				uint id = questHistoryIDs [i];
				if (id == 0) {
					continue;
				}
				Stage.StageQuestInfo questInfo = RestaurantManager.Instance.StageManager.GetQuestInfo (id);
				if (questInfo == null) {
					continue;
				}
				m_helper.DelayAddItem (questInfo, ITEM_W, 156f);
				++numItems;
			}
			
		} else {
			
			Stage.STAGE_QUEST_TAB_TYPE tab_type = MenuCategoryToStageTabType(category);
			
			IEnumerable<Stage.StageQuestInfo> quests = RestaurantManager.Instance.StageManager.GetQuestList( q => q.tab_type == tab_type);
			
			// Sorts by level descending, then quest_id ascending; for example level 5 comes before
			// level 3, and at equal level id 10 comes before id 12.
			Comparison <Stage.StageQuestInfo> sortByLevelAndQuestID = 
				( x, y ) => {
				
					if( x.level > y.level )
						return -1;
					
					if( x.level < y.level )
						return 1;
					
					if( x.quest_id > y.quest_id )
						return 1;
					
					if( x.quest_id < y.quest_id )
						return -1;
					
					return 0;
				};
			
			var questList = new List<Stage.StageQuestInfo> (quests);
			questList.Sort (sortByLevelAndQuestID);
			
			// The four filters are evaluated lazily over the sorted list, so each group keeps that
			// order. They are disjoint and cover every quest, so each quest is added exactly once.
			IEnumerable<Stage.StageQuestInfo> exec_flg 				= questList.Where ( info => info.exec_flg == true);
			// The four groups are added in this order, so in-progress quests come first, then
			// unplayed quests with order_cnt 0, then unplayed quests with a nonzero order_cnt,
			// then cleared ones, whatever their order_cnt.
			IEnumerable<Stage.StageQuestInfo> canAdvance_Unplayed 	= questList.Where ( info => info.exec_flg == false)
																			.Where ( info => info.clear_cnt == 0)
																			.Where ( info => info.order_cnt == 0);
			
			IEnumerable<Stage.StageQuestInfo> cannotAdvance_Unplayed = questList.Where ( info => info.exec_flg == false)
																			.Where ( info => info.clear_cnt == 0)
																			.Where ( info => info.order_cnt != 0);
			
			IEnumerable<Stage.StageQuestInfo> played 				= questList.Where ( info => info.exec_flg == false)
																			.Where ( info => info.clear_cnt != 0);
			
			// プレイ中クエストを上位に表示
			Action<IEnumerable<Stage.StageQuestInfo>> addItemToHelper = (infos) => {
				
				// numItems is captured by the lambda, so these increments reach the value returned
				// below.
				foreach( var info in infos )
				{
					m_helper.DelayAddItem( info, ITEM_W, 156f );
					++numItems;
				}
				
			};
			
			addItemToHelper(exec_flg);
			addItemToHelper(canAdvance_Unplayed);
			addItemToHelper(cannotAdvance_Unplayed);
			addItemToHelper(played);
		}

		// Called once, after all items are queued.
		m_helper.RepositionItems();

		return numItems;
	}
	
	/// <summary>
	/// Maps only normal and limited; any other category logs an error and yields
	/// STAGE_QUEST_TAB_NONE.
	/// </summary>
	Stage.STAGE_QUEST_TAB_TYPE MenuCategoryToStageTabType(Menu.CATEGORY category)
	{
		
		Stage.STAGE_QUEST_TAB_TYPE type = Stage.STAGE_QUEST_TAB_TYPE.STAGE_QUEST_TAB_NONE;
		
		switch( category )
		{
			
		case Menu.CATEGORY.CQ_NORMAL:
			type = Stage.STAGE_QUEST_TAB_TYPE.STAGE_QUEST_TAB_USUALLY;
			break;
			
		case Menu.CATEGORY.CQ_LIMITED:	
			type = Stage.STAGE_QUEST_TAB_TYPE.STAGE_QUEST_TAB_LIMIT;
			break;
			
		default:
			DebugUtil.LogError("Invalid category: "  + category);
			break;
		}
		
		return type;		
	}
	
	#endregion Tab Functions
	#region List Functions
	
	#region List Item Obj
	/// <summary>
	/// Delay-create callback; param is the StageQuestInfo given to DelayAddItem.
	/// </summary>
	IUIListObject CreateItem( object param, IUIListObject item )
	{
		SetupListItem( (Stage.StageQuestInfo)param, item );
		return item;
	}

	void SetupListItem( Stage.StageQuestInfo info, IUIListObject item )
	{
		//NOTE: 位置調整
		item.transform.localPosition = new Vector3( 0f, 0f, -0.01f );
		item.transform.localRotation = Quaternion.identity;

		// ボタンを取得
		UIButton btn = item.transform.GetComponentInChildren<UIButton>();

		SpriteTextAdjuster nameLabel = item.transform.FindChild("Name").GetComponent<SpriteTextAdjuster>();
		PackedSprite message0 = item.transform.FindChild("Msg0").GetComponent<PackedSprite>();
		PackedSprite message1 = item.transform.FindChild("Msg1").GetComponent<PackedSprite>();
		PackedSprite guage = item.transform.FindChild("Bar").GetComponent<PackedSprite>();
		PackedSprite baseGuage = item.transform.FindChild("BarBase").GetComponent<PackedSprite>();
		UINumber progress = item.transform.FindChild("Progress").GetComponent<UINumber>();
		PackedSprite percentage = item.transform.FindChild("Percentage").GetComponent<PackedSprite>();
		SimpleSprite icon = item.transform.FindChild("Icon").GetComponent<SimpleSprite>();
		
		UIListItemContainer item_cont = item.gameObject.GetComponentInChildren<UIListItemContainer>();
		// Element 0 must be the loader and element 1 the attacher; AllocItem and ReleaseItem read
		// them by these indexes.
		item_cont.Data = new object[]{ 
			new TextureLoader( ResourceMgr, (int)info.icon_id ),
			new TextureAttacher( icon ),
		};

		nameLabel.Text = TextResource.GetBossQuestName((int)info.quest_id);

		// Only an in-progress quest takes the manager's progress; others show 0. The number shown
		// goes through CalcPercentage and is capped at 100, while the gauge scale uses the raw
		// value.
		float percent = 0f;
		
		if( info.exec_flg )
			percent = Stage.Manager.Instance.GetProgressPercent();

		int iPercent = 0;
		
		iPercent = Mathf.Min(100, QuestWork.CalcPercentage( percent ));
		
		guage.transform.localScale = new Vector3(percent, 1f, 1f);
		
		progress.Value = iPercent;
		
		// 表示するアイコンの決定 ================================================
		
		// Newアイコン
		// 挑戦回数が0で挑戦可能ならば表示
		bool b_NewIcon = false;
		// すでに挑戦済み
		bool b_Clear = false;
		// 挑戦中
		bool b_TryingIcon = false;
		// リトライのための待機時間表示
		bool b_Restart = false;
		//残り時間表示
		bool b_Remain = false;

		// Precedence: trying hides New and Clear, and New hides Clear. For example, order_cnt 0,
		// clear_cnt 2 and not executing shows New only.
		if ( info.order_cnt == 0 )
			b_NewIcon = true;
		
		if ( info.clear_cnt > 0 )
			b_Clear = true;
		
		if ( info.exec_flg )
			b_TryingIcon = true;

		// Restart needs a quest that is not executing and Remain needs one that is, so at most one
		// is true, matching the else-if below.
		if ( info.retry_wait > 0 && !info.exec_flg )
			b_Restart = true;

		if ( info.time_limit > 0 && info.exec_flg )
			b_Remain = true;
	
		// 「挑戦中」の場合はclear状態を表示しない
		if ( b_TryingIcon || b_NewIcon )
			b_Clear = false;

		// 「挑戦中」の場合は「Newを表示しない
		if ( b_TryingIcon )
			b_NewIcon = false;
		
		GameObjectUtil.SetFakeVisible( item.transform.FindChild("NewIcon").gameObject, b_NewIcon );
		GameObjectUtil.SetFakeVisible( item.transform.FindChild("ClearIcon").gameObject, b_Clear );
		GameObjectUtil.SetFakeVisible( item.transform.FindChild("TryingIcon").gameObject, b_TryingIcon );

		// The closure captures this item's info, so a tap reports its quest_id and exec_flg.
		btn.SetInputDelegate( (ref POINTER_INFO ptr) => {            
			if ( ptr.evt == btn.whenToInvoke )
				OnSelectedQuest(info.quest_id, info.exec_flg);            
		});

		bool char_text = false;
		uint time_left = 0;
		
		if ( b_Restart )
		{
			message0.PlayAnim( "Restart" );
			// Places message1 directly to the right of message0, using message0's width.
			message1.transform.localPosition = new Vector3(
				message0.transform.localPosition.x + message0.width,
				message0.transform.localPosition.y,
				message0.transform.localPosition.z );
			char_text = true;
			
			// Clamped to avoid unsigned wraparound. With retry_wait 5 the wait is 300: after 120
			// elapsed it shows 180, after 400 it shows 0.
			time_left = ( ( info.retry_wait * 60) < m_timeFromDownload ) ? 0 : 
				( info.retry_wait * 60) - m_timeFromDownload;
			
			GameObjectUtil.SetFakeVisible( message0.gameObject, true );
			GameObjectUtil.SetFakeVisible( message1.gameObject, true );
		}
		else if ( b_Remain )
		{
			message0.PlayAnim( "Remain" );
			char_text = true;
			
			// 挑戦中のクエスト挑戦可能までの残り時間
			time_left = (uint)Stage.Manager.Instance.GetQuestRemainTime();
			
			GameObjectUtil.SetFakeVisible( message0.gameObject, true );
			GameObjectUtil.SetFakeVisible( message1.gameObject, false );
		}
		else 
		{
			GameObjectUtil.SetFakeVisible( message0.gameObject, false );
			GameObjectUtil.SetFakeVisible( message1.gameObject, false );
		}
		
		
		// Created once per item object and found by name when the object is set up again.
		string limitCounter = "LimitCounter";
		
		Transform counterTr = item.transform.FindChild(limitCounter);
		
		if (counterTr == null) {
			GameObject o = (GameObject)Instantiate(m_prefabLimitCounter);
			
			o.name = limitCounter;
			GameObjectUtil.Attatch(o, item.gameObject, true);
			
			counterTr = o.transform;
		}
		
		LimitCounter counter = counterTr.GetComponent<LimitCounter>();
		
		// Centred on the gauge from the base gauge's x position. With a gauge width of 200 and a
		// counter width of 80, the offset is 60.
		if (char_text) {
			Vector3 pos = baseGuage.transform.localPosition;
			
			counter.SetCount (time_left);
			counterTr.localPosition = new Vector3 (
				pos.x + (float)( guage.width - counter.Width) * 0.5f, 
				pos.y, 
				-0.05f );
		}
		
		GameObjectUtil.SetFakeVisible ( counter.gameObject, char_text );
		
		// 挑戦中かどうか
		if (!info.exec_flg) {
			GameObjectUtil.SetFakeVisible ( guage.gameObject, info.exec_flg );
		}
		// Base gauge, progress number and percent sign are shown exactly when the quest is
		// executing.
		GameObjectUtil.SetFakeVisible ( baseGuage.gameObject, info.exec_flg );
		GameObjectUtil.SetFakeVisible ( progress.gameObject, info.exec_flg );
		GameObjectUtil.SetFakeVisible ( percentage.gameObject, info.exec_flg );

	}
	#endregion List Item Obj
	
	/// <summary>
	/// Starts the icon load for an item that the helper allocates.
	/// </summary>
	void AllocItem( IUIListObject item )
	{
		StartCoroutine( LoadAndAttachImage( item ) );
	}
		
	/// <summary>
	/// Detaches the texture before unloading its loader.
	/// </summary>
	void ReleaseItem( IUIListObject item )
	{
		object[] o = item.Data as object[];
		TextureLoader l = o[0] as TextureLoader;
		TextureAttacher a = o[1] as TextureAttacher;
		
		a.Detach();
		l.Unload();
	}
	
	/// <summary>
	/// Waits frame by frame only when Load returns true. A 144x96 texture gives a ratio of 0.75 and
	/// a size of 108x72; a null texture is attached with size zero.
	/// </summary>
	IEnumerator LoadAndAttachImage( IUIListObject item )
	{
		object[] d = item.Data as object[];
		
		TextureLoader l = d[0] as TextureLoader;
		TextureAttacher a = d[1] as TextureAttacher;
		
		if ( l.Load() )
		{
			while( !l.IsDone ) yield return 0;
		}
		
		Texture2D tex = l.Tex;
		float tex_w = 0f;
		float tex_h = 0f;
		
		if ( tex != null )
		{
			float ratio = ICON_HEIGHT / tex.height;
			tex_w = tex.width * ratio;
			tex_h = ICON_HEIGHT;
		}
				
		a.Attach( tex, new Vector2( tex_w, tex_h ), false );
	}
	#endregion list functions

	/// <summary>
	/// questId 0 is ignored, with no sound or event.
	/// </summary>
	void OnSelectedQuest( uint questId, bool tryNow )
	{
		if ( questId == 0 )
			return;
		
		Sound.PlaySe( "SE_SYS_TOUCH", 0.0f );
		
		LastSelectedID = questId;
		TryNow = tryNow;
		NotifyUIEvent( UI_EVENT.TAP_BOSS_LIST_ITEM );
	}

	/// <summary>
	/// Footer button tap: plays the touch sound and sends TAP_TO_QUEST_LIST.
	/// </summary>
	void OnTappedToQuestList()
	{
		Sound.PlaySe( "SE_SYS_TOUCH", 0.0f );
		
		NotifyUIEvent( UI_EVENT.TAP_TO_QUEST_LIST );
	}



}
