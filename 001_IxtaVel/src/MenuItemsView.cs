/*
 * Shows the player's inventory as a tabbed, scrollable item list with POTION, ADS and ETC tabs,
 * split into pages of 30 when a tab holds more. Show loads or creates a Bookmark stored in
 * GameWork, resolves the list type and starting tab, then ShowFunc builds the tab menu and SetTab
 * fills the list. Hide writes the tab, scroll position and page back into the bookmark before
 * clearing everything. Each tab or page change disposes the ScrollMenuHelper, clears the list and
 * makes a new helper that is given CreateItem, AllocItem and ReleaseItem as callbacks. Taps on
 * items, tabs and the store button are passed on through NotifyUIEvent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class MenuItemsView : ViewBase {
	// ----------------------------------------------
	#region // properties

	private const int PAGE_BREAK_THRESHORD = 30;
	/// <summary>
	/// Width passed to ShowPageSwitchButton when the page switch button is shown.
	/// </summary>
	private const float FURNITURE_ITEM_WIDTH = 420.0f;

	////////////////////////////////////
	
	[SerializeField]
	private Object m_prefabItem;

	[SerializeField]
	private Object m_prefabTabMenu;

	[SerializeField]
	private GameObject m_anchorTabMenu;

	[SerializeField]
	private Object m_prefabTabMenuWithPageSwitchButton;

	[SerializeField]
	private Object m_prefabTabMenuWithPageSwitchButtonForResetClearCount;

	////////////////////////////////////
	
	private TYPE m_type = TYPE.ALL;
	/// <summary>
	/// Saved view state, kept in GameWork under Menu.TYPE.INVENTORY so it outlives this view's hide
	/// and show.
	/// </summary>
	private Bookmark m_bookmark;

	TabMenuWithPageSwitchButton m_tabMenu;
	UIScrollList m_list;
	ScrollMenuHelper m_helper;

	Menu.CATEGORY m_currentTab;
	int m_itemNum = 0;

	/// <summary>
	/// Pages of the current tab's filtered items, each holding at most PAGE_BREAK_THRESHORD
	/// entries; SetList rebuilds it only when a tab exceeds the threshold, which is also the only
	/// case where the page switch button that leads to the page switch methods is shown.
	/// </summary>
	List<List<Item.ItemInfo>> m_tabPageInfos = null;
	/// <summary>
	/// Page count and current page per tab, indexed by TabToIndex (0 to 2); both arrays are created
	/// once, in ShowFunc.
	/// </summary>
	int[] m_arnAllPageNum;
	int[] m_arnCurrentPageNum;
	bool m_isInitialized = false;
	
	#endregion
	// ----------------------------------------------
	#region // menu-enum structures
	
	private enum TABS {
		POTION,
		ADS,
		ETC,

		NUM
	}

	/// <summary>
	/// Persistent state kept across shows: last list type, last tab, a scroll position per tab and
	/// page, and the last page per tab index.
	/// </summary>
	private class Bookmark {
		public TYPE type;
		public Menu.CATEGORY category = Menu.CATEGORY.ITEM_POTION;
		public Menu.ListPositionsWithPage<Menu.CATEGORY> positions = new Menu.ListPositionsWithPage<Menu.CATEGORY>();

		public Dictionary<int, int> m_dicCurrentPageNums = new Dictionary<int,  int>();

		/// <summary>
		/// Resets only the tab and the scroll positions; type and page numbers are kept.
		/// </summary>
		public void Clear() {
			category = Menu.CATEGORY.ITEM_POTION;
			positions = new Menu.ListPositionsWithPage<Menu.CATEGORY>();
		}
	}

	public enum TYPE {
		ALL, 
		POTION_ONLY,
		PREVIOUS,
		FULL_RECOVER_POTION_ONLY,
	}

	#endregion
	// ----------------------------------------------
	#region // public methods
	
	public TYPE Type {
		get { return m_type; }
	}

	/// <summary>
	/// Maps the three item tabs to slots 0, 1 and 2 of the page arrays and of the bookmark's page
	/// dictionary; any other category logs a warning and gives -1.
	/// </summary>
	private int TabToIndex( Menu.CATEGORY tab )
	{
		switch( tab )
		{
			case Menu.CATEGORY.ITEM_POTION:
				return 0;
			case Menu.CATEGORY.ITEM_ADS:
				return 1;
			case Menu.CATEGORY.ITEM_ETC:
				return 2;
			default:
				DebugUtil.LogWarning( "MenuItemsView: unsupported tab -> " + tab );
				return -1;
		}
	}


	/// <summary>
	/// Id of the last tapped item, set before TAP_ITEM_MENU_ITEM is sent so listeners can read it.
	/// </summary>
	public uint LastSelectedItemID { get; private set; }


	/// <summary>
	/// reset_tab forces the potion tab, and PREVIOUS reuses the type saved in the bookmark on the
	/// last hide.
	/// </summary>
	public void Show(TYPE type, bool reset_tab)
	{
		// load from bookmark
		m_bookmark = GameWork.Bookmark( Menu.TYPE.INVENTORY ) as Bookmark;
		if (m_bookmark == null) {
			m_bookmark = new Bookmark();
			GameWork.SetBookmark( Menu.TYPE.INVENTORY, m_bookmark );
		}

		// select list
		m_type = type;
		if (type == TYPE.PREVIOUS) {
			m_type = m_bookmark.type;
		}
		if (reset_tab) {
			m_bookmark.category = Menu.CATEGORY.ITEM_POTION;
		}
		m_currentTab = m_bookmark.category;
		// Potion-only types show just the potion tab, so a saved ADS or ETC tab is overridden here
		// without changing the bookmark.
		if( m_type == TYPE.POTION_ONLY || m_type == TYPE.FULL_RECOVER_POTION_ONLY ) 
		{
			m_currentTab = Menu.CATEGORY.ITEM_POTION;
		}
		
		// items from here
		ShowFunc();
		
		// background
		SetBaseColor(MenuParams.MenuBaseColorInventory);
	}

	
	public void Hide()
	{
		HideFunc();
		
		// for extra operation
		NotifyUIEvent(UI_EVENT.CLOSE);
	}


	/// <summary>
	/// Does nothing until SetupTabMenu has created the tab menu; Show calls it after ShowFunc, by
	/// which point the menu exists.
	/// </summary>
	private void SetBaseColor(Color color)
	{
		if( m_tabMenu != null )
		{
			m_tabMenu.SetBaseColor(color);
		}
	}


	#endregion


	// ----------------------------------------------
	#region // unity basic

	void Update()
	{
		// update scroll menu helper
		if (m_helper != null) {
			// Gives the current helper its per-frame update; after a hide the helper is null and
			// nothing runs.
			m_helper.Update();
		}
	}

	#endregion
	// ----------------------------------------------
	#region // UI handlings

	void OnSelected( uint item_id )
	{
		Sound.PlaySe( "SE_SYS_TOUCH" );

		LastSelectedItemID = item_id;
		
		NotifyUIEvent(UI_EVENT.TAP_ITEM_MENU_ITEM);
	}
	

	void OnTappedSwitchToStore()
	{
		Sound.PlaySe( "SE_SYS_TOUCH" );
		NotifyUIEvent(UI_EVENT.TAP_SWITCH_TO_STORE);
	}

	#endregion
	// ----------------------------------------------
	#region // show & hide

	protected void ShowFunc()
	{
		// The page arrays are built only on the first show, seeding each tab's current page from
		// the bookmark dictionary (0 when absent); later shows keep the in-memory values.
		if( m_isInitialized == false )
		{
			m_arnAllPageNum = new int[ 3 ];
			m_arnCurrentPageNum = new int[ 3 ];

			for( int i = 0; i < 3; i++ )
			{
				// Page counts start at 1 and are replaced by SetList when a tab is paged.
				m_arnAllPageNum[ i ] = 1;

				int pageNo;

				if( m_bookmark.m_dicCurrentPageNums.TryGetValue( i, out pageNo ))
				{
					m_arnCurrentPageNum[ i ] = pageNo;
				}
				else
				{
					m_arnCurrentPageNum[ i ] = 0;
				}
			}

			m_isInitialized = true;
		}

		gameObject.SetActive(true);
		
		// tab
		SetupTabMenu(TabMenuListener, null);
		
		// body : set list
		Menu.CATEGORY current_tab = m_currentTab;
		// Clearing the tab first makes SetTabFunc pass its same-tab early return and skip its save
		// step, so the list is rebuilt on show.
		m_currentTab = Menu.CATEGORY.NONE;	// set none temporary
		SetTab(current_tab);
	}



	protected void HideFunc()
	{
		// Returns when already hidden, so a second Hide neither saves state again nor clears
		// twice.
		if( gameObject.activeInHierarchy == false )
		{
			return;
		}
		
		
		// Saves type, tab, the scroll position keyed by tab and current page, and the tab's page
		// number, so Show with PREVIOUS and later tab visits can restore them.
		if (m_currentTab != Menu.CATEGORY.NONE && m_helper != null) {
			// save to bookmark
			m_bookmark.type = m_type;
			m_bookmark.category = m_currentTab;
			
			int nIndex = TabToIndex( m_currentTab );
			m_bookmark.positions[ m_currentTab, m_arnCurrentPageNum[ nIndex ] ] = m_helper.LastPos();
			
			// Creates the page dictionary if missing, otherwise inserts or overwrites the entry
			// for this tab index.
			if( m_bookmark.m_dicCurrentPageNums != null )
			{
				if( m_bookmark.m_dicCurrentPageNums.ContainsKey( nIndex ))
				{
					m_bookmark.m_dicCurrentPageNums[ nIndex ] = m_arnCurrentPageNum[ nIndex ];
				}
				else
				{
					m_bookmark.m_dicCurrentPageNums.Add( nIndex, m_arnCurrentPageNum[ nIndex ]);
				}
			}
			else
			{
				m_bookmark.m_dicCurrentPageNums = new Dictionary<int, int>();
				m_bookmark.m_dicCurrentPageNums.Add( nIndex, m_arnCurrentPageNum[ nIndex ]);
			}
		}
		
		if (m_helper != null) {
			m_helper.Dispose();
			m_helper = null;
		}
		if (m_list != null) {
			// The scroll position is clamped to 0..1 before the list is cleared; an overscrolled
			// 1.08, for example, becomes 1.
			float scroll_pos = Mathf.Clamp01(m_list.ScrollPosition);
			m_list.ScrollListTo(scroll_pos);
			m_list.ClearList(true);	// clearing all item => GC fever
		}
		
		gameObject.SetActive(false);
	}


	private void TabMenuListener(object sender, UI_EVENT ui_event, object arg)
	{
		// Tab taps switch the list; every event, tab or not, is then forwarded to this view's
		// listeners.
		switch (ui_event) {
			case UI_EVENT.TAP_TAB_ITEM_POTION:
				SetTab(Menu.CATEGORY.ITEM_POTION);
				break;
			case UI_EVENT.TAP_TAB_ITEM_ADS:
				SetTab(Menu.CATEGORY.ITEM_ADS);
				break;
			case UI_EVENT.TAP_TAB_ITEM_ETC:
				SetTab(Menu.CATEGORY.ITEM_ETC);
				break;
		}
		NotifyUIEvent(ui_event);
	}
	
	private void SetupTabMenu(UIHandler handler, object arg)
	{
		// The tab menu is instantiated only once, so the prefab is chosen by the type at that
		// first call; FULL_RECOVER_POTION_ONLY gets the variant whose two caution texts are filled
		// here.
		if (m_tabMenu == null) {
			// instantiate
			GameObject obj = null;
			
			if( m_type == TYPE.FULL_RECOVER_POTION_ONLY )
			{
				obj = Instantiate(m_prefabTabMenuWithPageSwitchButtonForResetClearCount) as GameObject;

				SpriteText sptxt1 = obj.transform.FindChild("MenuCautionText").GetComponent<SpriteText>();
				SpriteText sptxt2 = obj.transform.FindChild("MenuCautionText2").GetComponent<SpriteText>();

				sptxt1.Text = TextResource.GetText( 786473u );
				sptxt2.Text = TextResource.GetText( 786474u );
			}
			else
			{
				obj = Instantiate(m_prefabTabMenuWithPageSwitchButton) as GameObject;
			}
			
			// Parented to the anchor with an identity local transform so it sits exactly at the
			// anchor.
			obj.transform.parent = m_anchorTabMenu.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;

			if( m_type == TYPE.FULL_RECOVER_POTION_ONLY )
			{
				m_tabMenu = obj.GetComponent<TabMenuWithPageSwitchButton>();
			}
			else
			{
				m_tabMenu = obj.GetComponent<TabMenuWithPageSwitchButton>();
			}

			// The list view belongs to the tab menu; m_list stays null until this runs.
			m_list = m_tabMenu.ScrollList;
		}

		// setup
		m_tabMenu.ClearTabs();

		// ADS and ETC tabs are added only when the type is neither POTION_ONLY nor
		// FULL_RECOVER_POTION_ONLY.
		bool is_add_tab = (m_type != TYPE.POTION_ONLY) && !(m_type == TYPE.FULL_RECOVER_POTION_ONLY);
		bool is_add_page = (m_type != TYPE.POTION_ONLY) && !(m_type == TYPE.FULL_RECOVER_POTION_ONLY);
		
		// Each tab is marked selected when it matches m_currentTab.
		m_tabMenu.AddTab(Menu.CATEGORY.ITEM_POTION, (m_currentTab == Menu.CATEGORY.ITEM_POTION), 2.0f);
		if (is_add_tab) {
			m_tabMenu.AddTab(Menu.CATEGORY.ITEM_ADS, (m_currentTab == Menu.CATEGORY.ITEM_ADS), 2.0f);
		}
		if (is_add_page) {
			m_tabMenu.AddTab(Menu.CATEGORY.ITEM_ETC, (m_currentTab == Menu.CATEGORY.ITEM_ETC), 2.0f);
		}

		m_tabMenu.SetHandler(handler, arg);
	}
	
	
	private void SetTab(Menu.CATEGORY tab)
	{
		SetTabFunc(tab);
		
		// A zero item count shows a text-resource message in place of the list; the full-recover
		// layout passes an extra offset for it.
		if (m_itemNum == 0) {
			if( m_type == TYPE.FULL_RECOVER_POTION_ONLY )
			{
				m_tabMenu.ShowButlerMessage( TextResource.GetText( 7u ), 0.0f, -35.0f );
			}
			else
			{
				m_tabMenu.ShowButlerMessage( TextResource.GetText( 7u ) );
			}
		} else {
			m_tabMenu.HideButlerMessage();
		}
	}
	
	private void SetTabFunc(Menu.CATEGORY tab)
	{
		// Selecting the tab already shown rebuilds nothing.
		if (m_currentTab == tab) { return; }
		
		// save last tab's cursol position
		if (m_currentTab != Menu.CATEGORY.NONE && m_helper != null)
		{
			// Stores the leaving tab's scroll position under its current page, and its page
			// number, before m_currentTab changes.
			int nIndex = TabToIndex( m_currentTab );
			m_bookmark.positions[ m_currentTab, m_arnCurrentPageNum[ nIndex ] ] = m_helper.LastPos();
			
			if( m_bookmark.m_dicCurrentPageNums != null )
			{
				if( m_bookmark.m_dicCurrentPageNums.ContainsKey( nIndex ))
				{
					m_bookmark.m_dicCurrentPageNums[ nIndex ] = m_arnCurrentPageNum[ nIndex ];
				}
				else
				{
					m_bookmark.m_dicCurrentPageNums.Add( nIndex, m_arnCurrentPageNum[ nIndex ]);
				}
			}
			else
			{
				m_bookmark.m_dicCurrentPageNums = new Dictionary<int, int>();
				m_bookmark.m_dicCurrentPageNums.Add( nIndex, m_arnCurrentPageNum[ nIndex ]);
			}
		}
		
		m_currentTab = tab;
		
		// stop all lazy load coroutine
		StopAllCoroutines();
		
		// With pending image loads stopped, the old helper and rows are dropped before a new
		// helper is made.
		if (m_helper != null) {
			m_helper.Dispose();
			m_helper = null;
		}
		if (m_list != null) m_list.ClearList(true);

		// create helper
		m_helper = new ScrollMenuHelper(m_list, m_bookmark.positions[ m_currentTab, m_arnCurrentPageNum[ TabToIndex( m_currentTab ) ]]);
		// The new helper starts at the position saved for this tab and its current page.
		m_helper.SetAllocHandler(AllocItem);
		m_helper.SetReleaseHandler(ReleaseItem);
		m_helper.SetDelayCreateItem(CreateItem);
		
		// set list.
		m_tabMenu.SetTitle( tab );
		// Runs only after the helper is set up, because SetList queues rows through m_helper.
		SetList();
	}


	private void SetList()
	{
		// With no item data at all, the page switch button is hidden and the list stays empty.
		IEnumerable<Item.ItemInfo> items = ItemWork.GetItemInfoList();
		if( items == null || items.Count() <= 0 )
		{
			m_tabMenu.HidePageSwitchButton();
			return;
		}
		
		// Maps the tab to the item genre used as the filter below.
		Item.TAB genre = Item.TAB.NONE;
		switch (m_currentTab) {
			case Menu.CATEGORY.ITEM_POTION:
				genre = Item.TAB.RECOVERY;
				break;
			case Menu.CATEGORY.ITEM_ADS:
				genre = Item.TAB.PUBLICITY;
				break;
			case Menu.CATEGORY.ITEM_ETC:
				genre = Item.TAB.ETC;
				break;
			default:
				DebugUtil.LogWarning("MenuItemsView: unsupported tab -> " + m_currentTab);
				
				m_tabMenu.HidePageSwitchButton();
				return;
		}

		// filter list by request
		IEnumerable<Item.ItemInfo> list;
		// An item is listed when it is in the tab's genre and either its zero_disp_flag is set or
		// the player holds at least one; the full-recover type on the potion tab also requires
		// IsFullRecoverPotion.
		if( m_type == TYPE.FULL_RECOVER_POTION_ONLY && m_currentTab == Menu.CATEGORY.ITEM_POTION )
		{
			list =
				from info in items
				where info.tab == genre
				where info.zero_disp_flag != 0 || ItemWork.GetItemNum( info.id ) != 0
				where ItemWork.IsFullRecoverPotion( info )
				select info;
		}
		else
		{
			list =
				from info in items
				where info.tab == genre
				where info.zero_disp_flag != 0 || ItemWork.GetItemNum( info.id ) != 0
				select info;
		}
		
		// Count enumerates the query; the foreach loops below run it again.
		m_itemNum = list.Count();
		if (m_itemNum <= 0) {
			m_tabMenu.HidePageSwitchButton();
			return;
		}

		// set items
		if (m_itemNum <= PAGE_BREAK_THRESHORD) {
			// Up to the threshold everything goes on one page without page controls.
			m_tabMenu.HidePageSwitchButton();
			
			foreach (Item.ItemInfo info in list) {
				m_helper.DelayAddItem(info);
			}
		}
		else
		{
			// Paged case: the filtered items are cut into chunks of 30 in query order, so 65 items
			// give pages of 30, 30 and 5 and a page count of 3.
			int nIndex = TabToIndex( m_currentTab );

			m_tabMenu.ShowPageSwitchButton( FURNITURE_ITEM_WIDTH, PageSwitchButtonListener );
			
			m_tabPageInfos = new List<List<Item.ItemInfo>>();
			
			List<Item.ItemInfo> tabPageInfos = new List<Item.ItemInfo>();
			
			foreach( Item.ItemInfo info in list )
			{
				// A full page is stored and a new one started with the current item; the partial
				// last page is added after the loop.
				if( tabPageInfos.Count < MenuItemsView.PAGE_BREAK_THRESHORD )
				{
					tabPageInfos.Add( info );
				}
				else
				{
					m_tabPageInfos.Add( tabPageInfos );
					
					tabPageInfos = new List<Item.ItemInfo>();
					
					tabPageInfos.Add( info );
				}
			}
			
			if( tabPageInfos.Count > 0 )
			{
				m_tabPageInfos.Add( tabPageInfos );
			}
			
			m_arnAllPageNum[ nIndex ] = m_tabPageInfos.Count;
			
			// A saved page past the end, say index 4 when only 3 pages remain, falls back to the
			// first page.
			if( m_arnCurrentPageNum[ nIndex ] >= m_tabPageInfos.Count )
			{
				m_arnCurrentPageNum[ nIndex ] = 0;
			}
			
			// The label is one-based: page index 0 of 3 shows 1/3.
			m_tabMenu.SetPageNum( string.Empty + (m_arnCurrentPageNum[ nIndex ] + 1) + "/" + m_arnAllPageNum[ nIndex ]);
			
			foreach (Item.ItemInfo info in m_tabPageInfos[ m_arnCurrentPageNum[ nIndex ]]) {
				m_helper.DelayAddItem(info);
			}
		}
	}

	#endregion
	// ----------------------------------------------
	#region // item management

	private IUIListObject CreateItem(object param)
	{
		// Callback for the helper's delayed creation; a param that is not an ItemInfo or a failed
		// instantiation yields null.
		Item.ItemInfo info = param as Item.ItemInfo;
		if (info == null) { return null; }
		
		GameObject obj = CreateItemsItem( info );
		if (obj == null) { return null; }
		
		return obj.GetComponent(typeof(IUIListObject)) as IUIListObject;
	}
	
	/// <summary>
	/// Builds one row from m_prefabItem: icon loader, tap handler, name, description and owned
	/// count, then removes the new and recommend icons.
	/// </summary>
	private GameObject CreateItemsItem( Item.ItemInfo info )
	{
		// instantiate
		GameObject obj = Instantiate(m_prefabItem, new Vector3(0.0f, 0.0f, -0.01f), Quaternion.identity) as GameObject;		// allow view's offset

		// images
		SimpleSprite sprite = obj.transform.Find("Image").GetComponent<SimpleSprite>();
		
		// Data holds the loader at index 0 and the attacher at index 1, and ReleaseItem and
		// LoadAndAttachImage read them by those positions; the texture is only loaded later, from
		// AllocItem.
		UIListItemContainer item = obj.GetComponentInChildren<UIListItemContainer>();
		item.Data = new object[] {
			new TextureLoader(ResourceMgr, (int)info.tex_id),
			new TextureAttacher(sprite)
		};
		
		// giveId
		UIButton item_btn = obj.transform.FindChild("Base").GetComponent<UIButton>();
		// Reacts only to the pointer event that matches the button's whenToInvoke.
		item_btn.SetInputDelegate((ref POINTER_INFO ptr) => { 
			if (ptr.evt == item_btn.whenToInvoke) OnSelected(info.id);
		});

		// texts
		SpriteTextAdjuster name_tf = obj.transform.FindChild("Name").GetComponent<SpriteTextAdjuster>();
		if (info.name == null) { name_tf.Text = string.Empty; }
		else { name_tf.Text = info.name; }

		SpriteText desc_tf = obj.transform.FindChild("Text").GetComponent<SpriteText>();
		// In full-recover mode on the potion tab the description is left blank.
		if( m_type == TYPE.FULL_RECOVER_POTION_ONLY && m_currentTab == Menu.CATEGORY.ITEM_POTION )
		{
			desc_tf.Text = string.Empty;
		}
		else if (info.description == null) { desc_tf.Text = string.Empty; }
		else { desc_tf.Text = info.description; }

		SpriteText num_tf = obj.transform.FindChild("StackNum").GetComponent<SpriteText>();
		
		// The owned count is read at creation time and inserted into a format text from the text
		// resource.
		uint num = ItemWork.GetItemNum(info.id);
		num_tf.Text = string.Format(TextResource.GetText(8u), num);
		
		// hide new/recommend icon
		GameObject newicon = obj.transform.FindChild("NewIcon").gameObject;
		// Both icons are destroyed immediately, removing them from the row.
		DestroyImmediate( newicon );
		
		GameObject recomicon = obj.transform.FindChild("RecommendIcon").gameObject;
		DestroyImmediate( recomicon );

		return obj;
	}


	private void AllocItem(IUIListObject item)
	{
		// Image loading runs as a coroutine on this view, so StopAllCoroutines on a tab or page
		// change cancels loads not yet finished.
		StartCoroutine( LoadAndAttachImage(item));
	}

	
	private void ReleaseItem(IUIListObject item)
	{
		// Uses the loader and attacher stored in Data by CreateItemsItem; the texture is detached
		// from the sprite before it is unloaded.
		object[] dat = item.Data as object[];
		TextureLoader loader = dat[0] as TextureLoader;
		TextureAttacher attacher = dat[1] as TextureAttacher;
		
		attacher.Detach();
		loader.Unload();
	}

	
	private IEnumerator LoadAndAttachImage(IUIListObject item)
	{
		object[] dat = item.Data as object[];
		TextureLoader loader = dat[0] as TextureLoader;
		TextureAttacher attacher = dat[1] as TextureAttacher;
		
		// request image
		loader.Load();
		
		// wait load
		while (!loader.IsDone) {
			// Polls once per frame until the loader reports done, then attaches the texture at the
			// default icon size.
			yield return 0;
		}
		
		
		attacher.Attach(loader.Tex, UIParams.DefaultIconSize, false);
	}

	#endregion


	/// <summary>
	/// Only TAP_NEXT and TAP_PREV are handled; other events are ignored.
	/// </summary>
	private void PageSwitchButtonListener( UI_EVENT ui_event )
	{
		switch( ui_event )
		{
			case UI_EVENT.TAP_NEXT:
				PageSwitchNext();
				break;
				
			case UI_EVENT.TAP_PREV:
				PageSwitchPrev();
				break;
		}
	}

	
	private void PageSwitchNext()
	{
		// Saves the current page's scroll position, then advances with wrap-around.
		int nIndex = TabToIndex( m_currentTab );

		// save last tab's cursol position
		if (m_currentTab != Menu.CATEGORY.NONE && m_helper != null)
		{
			m_bookmark.positions[ m_currentTab, m_arnCurrentPageNum[ nIndex ] ] = m_helper.LastPos();
			
			if( m_bookmark.m_dicCurrentPageNums != null )
			{
				if( m_bookmark.m_dicCurrentPageNums.ContainsKey( nIndex ))
				{
					m_bookmark.m_dicCurrentPageNums[ nIndex ] = m_arnCurrentPageNum[ nIndex ];
				}
				else
				{
					m_bookmark.m_dicCurrentPageNums.Add( nIndex, m_arnCurrentPageNum[ nIndex ]);
				}
			}
			else
			{
				m_bookmark.m_dicCurrentPageNums = new Dictionary<int, int>();
				m_bookmark.m_dicCurrentPageNums.Add( nIndex, m_arnCurrentPageNum[ nIndex ]);
			}
		}
		
		// With 3 pages, index 2 goes to (2+1)%3 = 0.
		m_arnCurrentPageNum[ nIndex ] = ( m_arnCurrentPageNum[ nIndex ] + 1 ) % m_arnAllPageNum[ nIndex ];
		
		// stop all lazy load coroutine
		StopAllCoroutines();
		
		// Same rebuild as SetTabFunc, but rows come straight from m_tabPageInfos instead of
		// re-running the filter.
		if (m_helper != null) {
			m_helper.Dispose();
			m_helper = null;
		}
		
		if (m_list != null) m_list.ClearList(true);

		// create helper
		m_helper = new ScrollMenuHelper(m_list, m_bookmark.positions[ m_currentTab, m_arnCurrentPageNum[ nIndex ]]);
		// The helper restarts at the position saved for the new page.
		m_helper.SetAllocHandler(AllocItem);
		m_helper.SetReleaseHandler(ReleaseItem);
		m_helper.SetDelayCreateItem(CreateItem);

		m_tabMenu.SetPageNum( string.Empty + ( m_arnCurrentPageNum[ nIndex ] + 1 ) + "/" + m_arnAllPageNum[ nIndex ]);
		
		foreach (Item.ItemInfo info in m_tabPageInfos[ m_arnCurrentPageNum[ nIndex ]]) {
			m_helper.DelayAddItem(info);
		}
	}
	

	/// <summary>
	/// Mirror of PageSwitchNext that steps back one page.
	/// </summary>
	private void PageSwitchPrev()
	{
		int nIndex = TabToIndex( m_currentTab );

		// save last tab's cursol position
		if (m_currentTab != Menu.CATEGORY.NONE && m_helper != null)
		{
			m_bookmark.positions[ m_currentTab, m_arnCurrentPageNum[ nIndex ] ] = m_helper.LastPos();
			
			if( m_bookmark.m_dicCurrentPageNums != null )
			{
				if( m_bookmark.m_dicCurrentPageNums.ContainsKey( nIndex ))
				{
					m_bookmark.m_dicCurrentPageNums[ nIndex ] = m_arnCurrentPageNum[ nIndex ];
				}
				else
				{
					m_bookmark.m_dicCurrentPageNums.Add( nIndex, m_arnCurrentPageNum[ nIndex ]);
				}
			}
			else
			{
				m_bookmark.m_dicCurrentPageNums = new Dictionary<int, int>();
				m_bookmark.m_dicCurrentPageNums.Add( nIndex, m_arnCurrentPageNum[ nIndex ]);
			}
		}
		
		// Adding the page count before the modulo keeps the result non-negative: with 3 pages,
		// index 0 goes to (0-1+3)%3 = 2.
		m_arnCurrentPageNum[ nIndex ] = ( m_arnCurrentPageNum[ nIndex ] - 1 + m_arnAllPageNum[ nIndex ]) % m_arnAllPageNum[ nIndex ];
		
		// stop all lazy load coroutine
		StopAllCoroutines();
		
		if (m_helper != null) {
			m_helper.Dispose();
			m_helper = null;
		}
		
		if (m_list != null) m_list.ClearList(true);

		// create helper
		m_helper = new ScrollMenuHelper(m_list, m_bookmark.positions[ m_currentTab, m_arnCurrentPageNum[ nIndex ]]);
		m_helper.SetAllocHandler(AllocItem);
		m_helper.SetReleaseHandler(ReleaseItem);
		m_helper.SetDelayCreateItem(CreateItem);
		
		m_tabMenu.SetPageNum( string.Empty + ( m_arnCurrentPageNum[ nIndex ] + 1 ) + "/" + m_arnAllPageNum[ nIndex ]);

		foreach (Item.ItemInfo info in m_tabPageInfos[ m_arnCurrentPageNum[ nIndex ]]) {
			m_helper.DelayAddItem(info);
		}
	}
}
