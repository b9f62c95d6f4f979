/*
 * Drives the furniture layout menu, a tabbed and scrollable list of furniture grouped into seven
 * layout tabs. ShowBody or ShowTab restores the last tab from a Bookmark kept in GameWork, then
 * SetTab and SetTabFunc rebuild a ScrollMenuHelper2 and call SetList. SetList filters, sorts and,
 * above a threshold, splits the furniture into pages. CreateItem and SetupFurnitureItem fill each
 * row lazily, and AllocItem and ReleaseItem load and free its texture. Scroll positions and page
 * numbers are saved into the bookmark before every rebuild and on hide, so reopening the menu
 * returns to the same tab, page and position.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Restaurant;
using Quest;
using Stage;

/// <summary>
/// Holds per-tab paging state in arrays indexed by TabToIndex, and one live ScrollMenuHelper2 that
/// is disposed and recreated on every tab change, page change or sort change.
/// </summary>
public class MenuLayoutView : MenuLayoutViewBase
{
	//--------------------------
	// Define.
	//--------------------------
	private const int ITEM_NUM_IN_PAGE = 8;	// 1ページ内のアイテム数
	private const float ITEM_W = 420f;		// アイテムのうしろに生成されるイメージの、横幅
	private const float ITEM_H = 136f;		// アイテムのうしろに生成されるイメージの、縦幅
	/// <summary>
	/// Largest number of furniture items shown without paging, and also the size of each page of
	/// owned items once paging is used.
	/// </summary>
	private const int PAGE_BREAK_THRESHORD = 30;
	private const float FURNITURE_ITEM_WIDTH = 420f;

	//--------------------------
	// Public properties.
	//--------------------------
	[SerializeField] private Object m_prefabItem = null;
	[SerializeField] private Object m_prefabMsg = null;
	[SerializeField] private Object m_prefabTabMenu = null;
	[SerializeField] private GameObject m_anchorTabMenu = null;
	// BaseInfoＸSupportInfoで一つのアイテムになっているPrefab
	[SerializeField] protected GameObject m_prefabItemWithSupportParam = null;
	// タブメニューのPrefab（ページ切り替えボタンあり）
	[SerializeField] private Object m_prefabTabMenuWithPageSwitchButton = null;

	//--------------------------
	// Private properties.
	//--------------------------
	private TabMenuWithPageSwitchButton m_tabMenu = null;
	/// <summary>
	/// Scroll list owned by the tab menu, fetched once when the tab menu prefab is instantiated.
	/// </summary>
	private UIScrollList m_list = null;
	private UIPanel m_panel = null;
	private bool m_isSetup = false;
	/// <summary>
	/// Rebuilt for every tab, page or sort change; Update drives it each frame and LastPos supplies
	/// the position saved into the bookmark.
	/// </summary>
	private ScrollMenuHelper2 m_helper = null;
	private Transform m_left = null;

	/// <summary>
	/// X position that SetupTabMenu moves this view to when the tab menu is first created.
	/// </summary>
	private readonly float m_init_pos = -795f;
	/// <summary>
	/// Distance subtracted from the Left anchor's x in ShowTab to build the BringInBack transition
	/// target.
	/// </summary>
	private readonly float m_tab_pos = 236f;
	/// <summary>
	/// Total shown in the current tab (owned, next-level locked and quest locked); zero makes
	/// SetTab show the butler message.
	/// </summary>
	int m_itemNum;
	/// <summary>
	/// NONE means no tab is built yet, which makes ShowBody and ShowTab fall back to the bookmark's
	/// category and makes SetTabFunc skip saving a position.
	/// </summary>
	private Menu.CATEGORY m_currentTab = Menu.CATEGORY.NONE;

	/// <summary>
	/// Pages produced by SetList in paged mode; PageSwitchNext and PageSwitchPrev read them back
	/// without filtering again.
	/// </summary>
	List<List<FurnitureInfo>> m_tabPageInfos;
	/// <summary>
	/// Page count per tab, indexed by TABS; starts at 1 and is updated only when SetList pages a
	/// tab.
	/// </summary>
	int[] m_arnAllPageNum;
	/// <summary>
	/// Zero-based current page per tab, indexed by TABS; seeded from the bookmark once and written
	/// back to it before each rebuild.
	/// </summary>
	int[] m_arnCurrentPageNum;

	/// <summary>
	/// Set by the first ShowFunc call so page arrays, sort type and sort button are set up only
	/// once per instance.
	/// </summary>
	private bool m_isInitialized = false;

	private Bookmark m_bookmark = null;
	/// <summary>
	/// Open-condition balloon under a locked item's mask; at most one exists because
	/// ShowOpenRequirement hides the old one first.
	/// </summary>
	private GameObject m_msgObj = null;
	/// <summary>
	/// Furniture id to quest name for locked items in the current tab, rebuilt by SetList and read
	/// by ShowOpenRequirement.
	/// </summary>
	private Dictionary<int, string> m_unavailableFurnitureToQuestNameTbl = null;

	/// <summary>
	/// Array slots for the layout tabs; NUM is the array length, so a new tab needs a value here
	/// and a case in TabToIndex.
	/// </summary>
	private enum TABS
	{
		CHAIR = 0,
		TABLE,
		SINK,
		COUNTER,
		WALL,
		FLOOR,
		OBJECT,
		NUM,
	}
	/// <summary>
	/// Maps a layout category to its TABS slot; any other category logs a warning and returns -1,
	/// which would be an invalid array index for the callers.
	/// </summary>
	private int TabToIndex(Menu.CATEGORY tab)
	{
		switch (tab) {
		case Menu.CATEGORY.LAYOUT_CHAIR:   return (int)TABS.CHAIR;
		case Menu.CATEGORY.LAYOUT_TABLE:   return (int)TABS.TABLE;
		case Menu.CATEGORY.LAYOUT_SINK:    return (int)TABS.SINK;
		case Menu.CATEGORY.LAYOUT_COUNTER: return (int)TABS.COUNTER;
		case Menu.CATEGORY.LAYOUT_WALL:    return (int)TABS.WALL;
		case Menu.CATEGORY.LAYOUT_FLOOR:   return (int)TABS.FLOOR;
		case Menu.CATEGORY.LAYOUT_OBJECT:  return (int)TABS.OBJECT;
		default:
			DebugUtil.LogWarning("MenuLayoutView: unsupported tab -> " + tab);
		return -1;
		}
	}

	/// <summary>
	/// Finds the "Center/Left" object by path on first use and caches it; if it is missing, Find
	/// returns null and the transform access throws.
	/// </summary>
	private Transform Left
	{
		get
		{
			if (m_left == null)
			{
				m_left = GameObject.Find("Center/Left").transform;
			}
			return m_left;
		}
	}

	/// <summary>
	/// Caches the UIPanel on this object on first access.
	/// </summary>
	private UIPanel Panel
	{
		get
		{
			if (m_panel == null)
			{
				m_panel = GetComponent<UIPanel>();
			}
			return m_panel;
		}
	}

	//通常表示
	public override void ShowBody()
	{
		// The bookmark lives in GameWork under the layout menu type so it outlives this view; a
		// new one is created and stored the first time.
		m_bookmark = GameWork.Bookmark(Menu.TYPE.LAYOUT) as Bookmark;
		if (m_bookmark == null)
		{
			m_bookmark = new Bookmark();
			GameWork.SetBookmark(Menu.TYPE.LAYOUT, m_bookmark);
		}

		// A tab still set from an earlier show wins over the bookmark, which is used only when no
		// tab is active.
		Menu.CATEGORY tab = m_currentTab;
		if (tab == Menu.CATEGORY.NONE) tab = m_bookmark.category;
		ShowFunc(tab, false);

		// The forward transition starts after ShowFunc has activated the object and built the
		// list.
		Panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		ShowChangeInfoBtn(true);	
	}

	//家具カードバックへ戻る
	public override void ShowTab()
	{
		//現在表示しているアイテムの位置を覚えておく
		if (m_list != null)
		{
			//onLowThresholdにて位置が調整されて0に戻るため、位置を取得して、その場所に再設定しておく。
			float scrollPos = Mathf.Clamp01(m_list.ScrollPosition);
			// Writing the clamped position back keeps the list from snapping to the start when it
			// is shown again.
			m_list.ScrollListTo(scrollPos);
		}

		// Same bookmark lookup as ShowBody, since ShowTab can run without ShowBody having been
		// called first.
		m_bookmark = GameWork.Bookmark(Menu.TYPE.LAYOUT) as Bookmark;
		if (m_bookmark == null)
		{
			m_bookmark = new Bookmark();
			GameWork.SetBookmark(Menu.TYPE.LAYOUT, m_bookmark);
		}
		
		Menu.CATEGORY tab = m_currentTab;
		if (tab == Menu.CATEGORY.NONE) tab = m_bookmark.category;
		ShowFunc(tab, true);

		// ShowFunc may have activated the tab, so all tabs are deactivated for this tabs-only
		// return.
		m_tabMenu.DeactivateAllTabs();

		// The BringInBack target is derived from the Left anchor; for example, Left at x 100 gives
		// a target x of 100 - 236 = -136, keeping the y and the transition's own z.
		Vector3 pos = Left.localPosition;
		EZTransition trans = Panel.GetTransition(UIPanelManager.SHOW_MODE.BringInBack);
		trans.animParams[0].vec = new Vector3(pos.x - m_tab_pos, pos.y, trans.animParams[0].vec.z);
		Panel.StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
		// The info-change button is hidden only after the transition has finished.
		Panel.AddTempTransitionDelegate((panel, transition) =>
		{
			ShowChangeInfoBtn(false);
		});
	}

	/// <summary>
	/// HideFunc runs only after the dismiss transition, so the panel stays active while it animates
	/// out.
	/// </summary>
	public override void Hide()
	{
		Panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		Panel.AddTempTransitionDelegate((panel, transition) =>
		{
			HideFunc();
		});
	}

	//--------------------------
	// Monobehaviour methods.
	//--------------------------
	private void Update()
	{
		// The helper has no update of its own, so this view drives it each frame while one exists.
		if (m_helper != null)
		{
			m_helper.Update();
		}
	}

	//--------------------------
	// Private methods.
	//--------------------------
	protected void OnTappedLayoutSort()
	{
		//ネットワーク依存のあるTAP音は、オンタッチ時に鳴動
		Sound.PlaySe("SE_SYS_TOUCH", 0f);
		// The sort selection view is opened by whoever listens to this event, not by this class.
		NotifyUIEvent(UI_EVENT.TAP_OPEN_LAYOUT_SORT_SELECT);
	}

	/// <summary>
	/// Gives the animation name the sort button plays for a sort type; an unknown type logs an
	/// error and falls back to "Default".
	/// </summary>
	protected string GetSortAnimName(MenuLayoutSortSelectView.SORT_TYPE eType)
	{
		switch (eType)
		{
		case MenuLayoutSortSelectView.SORT_TYPE.DEFAULT:
			return "Default";
		case MenuLayoutSortSelectView.SORT_TYPE.POSSESION_NUM:
			return "PossesionNum";
		case MenuLayoutSortSelectView.SORT_TYPE.GET_TIME:
			return "New";
		case MenuLayoutSortSelectView.SORT_TYPE.RICH:
			return "Rich";
		case MenuLayoutSortSelectView.SORT_TYPE.GENRE:
			return "Genre";
		default:
			DebugUtil.LogError("Unknown Sort Type");
			break;
		}

		return "Default";
	}

	/// <summary>
	/// Taps on furniture that is neither available nor owned are ignored, so locked items can only
	/// open their requirement balloon.
	/// </summary>
	private void OnSelected(int furniture_id)
	{
		FurnitureData data = RestaurantWork.Instance.GetFurnitureData(furniture_id);
		if (!IsAvailableOrOwned(data)) return;

		// The id is stored before the event is sent, so listeners can read which furniture was
		// picked.
		LastSelectedFurnitureID = furniture_id;
		NotifyUIEvent(UI_EVENT.TAP_LAYOUT_MENU_ITEM);

		//ネットワーク依存のあるTAP音は、オンタッチ時に鳴動
		Sound.PlaySe("SE_SYS_TOUCH", 0f);
	}

	/// <summary>
	/// Needs a child named "BtnSort" with a PackedSprite; its animation shows the current SortType.
	/// </summary>
	protected void ButtonSetting()
	{
		PackedSprite btn_sort = transform.FindChild("BtnSort").gameObject.GetComponent<PackedSprite>();
		btn_sort.PlayAnim(GetSortAnimName(SortType));
	}

	/// <summary>
	/// Reloads the sort type from user data and rebuilds the current tab, so the new order shows at
	/// once even when the tab does not change.
	/// </summary>
	public override void ChangeSortType()
	{
		SortType = (MenuLayoutSortSelectView.SORT_TYPE)UserData.GetLayoutSortType();
		ButtonSetting();

		ResetTab();
	}

	/// <summary>
	/// Shared by ShowBody (only_tabs false) and ShowTab (only_tabs true); it does one-time setup,
	/// makes sure the tab menu exists, refreshes notification marks and then shows the tab.
	/// </summary>
	private void ShowFunc(Menu.CATEGORY tab, bool only_tabs)
	{
		if (!m_isInitialized)
		{
			// Every tab starts as a single page; the current page comes from the bookmark when one
			// was saved, otherwise page 0.
			m_arnAllPageNum     = new int[(int)TABS.NUM];
			m_arnCurrentPageNum = new int[(int)TABS.NUM];
			for (int i = 0; i < (int)TABS.NUM; ++i)
			{
				m_arnAllPageNum[i]     = 1;

				// m_dicCurrentPageNumsがEnterのたびに空になることへの対策
				int cur_page_num = 0;
				if (m_bookmark.m_dicCurrentPageNums.TryGetValue(i, out cur_page_num))
				{
					m_arnCurrentPageNum[i] = cur_page_num;
				}
				else
				{
					m_arnCurrentPageNum[i] = 0;
				}
			}

			// 表示ソートの初期化
			SortType = (MenuLayoutSortSelectView.SORT_TYPE)UserData.GetLayoutSortType();
			ButtonSetting();

			m_isInitialized = true;
		}

		// The tab menu is created on the first show only; later shows just activate the requested
		// tab.
		if (!m_isSetup)
		{
			SetupTabMenu(only_tabs, tab, TabMenuListener, null);
		}
		else
		{
			m_tabMenu.ActivateTab(tab);
		}

		// サーバー未送信・ローカルDBのクエスト進行データを見て、家具作成クエストに入ってたら作成・強化品を表示する
		m_tabMenu.SetNotificationMark(Menu.CATEGORY.LAYOUT_SINK, QuestWork.QuestWhiteStoveAcccepted());
		// The notification marks depend on quest state and are refreshed on each show.
		m_tabMenu.SetNotificationMark(Menu.CATEGORY.LAYOUT_COUNTER, QuestWork.QuestWhiteCabinetAcccepted());

		// The reference is dropped without destroying the object; the balloon is a child of a list
		// item.
		m_msgObj = null;

		gameObject.SetActive(true);

		// The object is activated before SetTab so the coroutines started while building items can
		// run.
		SetTab(tab);
	}

	/// <summary>
	/// Saves the current tab, page and scroll position into the bookmark, disposes the helper and
	/// deactivates the view; it does nothing if the view is already inactive.
	/// </summary>
	public void HideFunc()
	{
		if (!gameObject.activeInHierarchy) return;

		// ブックマークを閉じる
		if (m_currentTab != Menu.CATEGORY.NONE)
		{
			if (m_helper != null && m_bookmark != null)
			{
				// The position is stored under both tab and page, so each page of a tab remembers
				// its own scroll position.
				m_bookmark.category = m_currentTab;

				int nCurrentPageNumIdx = TabToIndex(m_currentTab);
				m_bookmark.positions[m_currentTab, m_arnCurrentPageNum[nCurrentPageNumIdx]] = m_helper.LastPos();
				if (m_bookmark.m_dicCurrentPageNums != null && m_bookmark.m_dicCurrentPageNums.ContainsKey(nCurrentPageNumIdx))
				{
					m_bookmark.m_dicCurrentPageNums[nCurrentPageNumIdx] = m_arnCurrentPageNum[nCurrentPageNumIdx];
				}
				else
				{
					if (m_bookmark.m_dicCurrentPageNums == null) m_bookmark.m_dicCurrentPageNums = new Dictionary<int, int>();
					m_bookmark.m_dicCurrentPageNums.Add(nCurrentPageNumIdx, m_arnCurrentPageNum[nCurrentPageNumIdx]);
				}
			}
		}

		// Disposing the helper here means the next show always builds a new one.
		if (m_helper != null)
		{
			m_helper.Dispose();
			m_helper = null;
		}
		// Resetting to NONE makes the next ShowBody or ShowTab take the tab from the bookmark
		// saved above.
		m_currentTab = Menu.CATEGORY.NONE;
		
		gameObject.SetActive(false);

		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	/// <summary>
	/// Each layout tab event switches to that tab; every event, handled or not, is then passed on
	/// to this view's listeners.
	/// </summary>
	private void TabMenuListener(System.Object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event)
		{
		case UI_EVENT.TAP_TAB_LAYOUT_CHAIR:
			SetTab(Menu.CATEGORY.LAYOUT_CHAIR);
			break;
		case UI_EVENT.TAP_TAB_LAYOUT_TABLE:
			SetTab(Menu.CATEGORY.LAYOUT_TABLE);
			break;
		case UI_EVENT.TAP_TAB_LAYOUT_SINK:
			SetTab(Menu.CATEGORY.LAYOUT_SINK);
			break;
		case UI_EVENT.TAP_TAB_LAYOUT_COUNTER:
			SetTab(Menu.CATEGORY.LAYOUT_COUNTER);
			break;
		case UI_EVENT.TAP_TAB_LAYOUT_WALL:
			SetTab(Menu.CATEGORY.LAYOUT_WALL);
			break;
		case UI_EVENT.TAP_TAB_LAYOUT_FLOOR:
			SetTab(Menu.CATEGORY.LAYOUT_FLOOR);
			break;
		case UI_EVENT.TAP_TAB_LAYOUT_OBJECT:
			SetTab(Menu.CATEGORY.LAYOUT_OBJECT);
			break;
		default:
			break;
		}

		NotifyUIEvent(ui_event);
	}

	/// <param name="only_tabs">タブとオブジェクトを配置とリスト作成を行うかどうか</param>
	private void SetupTabMenu(bool only_tabs, Menu.CATEGORY tab, UIHandler handler, object arg)
	{
		// The tab menu prefab is instantiated once under the anchor with an identity local
		// transform, and its scroll list becomes m_list.
		if (m_tabMenu == null)
		{
			GameObject obj = Instantiate(m_prefabTabMenuWithPageSwitchButton) as GameObject;
			obj.transform.parent = m_anchorTabMenu.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;
			
			m_tabMenu = obj.GetComponent<TabMenuWithPageSwitchButton>();
			m_list = m_tabMenu.ScrollList;

			// Any scrolling closes an open requirement balloon, so it does not stay on screen
			// while rows move.
			m_list.SetScrollingDelegate(() =>
			{
				HideOpenRequirement();
			});

			// 初期状態では画面の外に出しておく
			var localPosition = transform.localPosition;
			transform.localPosition = new Vector3(m_init_pos, localPosition.y, localPosition.z);
		}
		
		// A tab is added as selected only when it is the requested tab and only_tabs is false, so
		// a tabs-only setup adds every tab unselected.
		m_tabMenu.AddTab(Menu.CATEGORY.LAYOUT_CHAIR, !only_tabs && tab == Menu.CATEGORY.LAYOUT_CHAIR, 2f);
		m_tabMenu.AddTab(Menu.CATEGORY.LAYOUT_TABLE, !only_tabs && tab == Menu.CATEGORY.LAYOUT_TABLE, 2f);
		m_tabMenu.AddTab(Menu.CATEGORY.LAYOUT_SINK, !only_tabs && tab == Menu.CATEGORY.LAYOUT_SINK, 2f);
		m_tabMenu.AddTab(Menu.CATEGORY.LAYOUT_COUNTER, !only_tabs && tab == Menu.CATEGORY.LAYOUT_COUNTER, 2f);
		m_tabMenu.AddTab(Menu.CATEGORY.LAYOUT_WALL, !only_tabs && tab == Menu.CATEGORY.LAYOUT_WALL, 2f);
		m_tabMenu.AddTab(Menu.CATEGORY.LAYOUT_FLOOR, !only_tabs && tab == Menu.CATEGORY.LAYOUT_FLOOR, 2f);
		m_tabMenu.AddTab(Menu.CATEGORY.LAYOUT_OBJECT, !only_tabs && tab == Menu.CATEGORY.LAYOUT_OBJECT, 2f);

		m_tabMenu.SetHandler(handler, arg);

		// Set last, so a later ShowFunc uses ActivateTab instead of adding the tabs again.
		m_isSetup = true;
	}

	/// <summary>
	/// Rebuilds the current tab directly, skipping SetTab's same-tab check; used after a sort
	/// change or info-view toggle.
	/// </summary>
	private void ResetTab()
	{
		SetTabFunc(m_currentTab);
	}

	/// <summary>
	/// Re-selecting the current tab keeps its list as it is; the balloon is still closed and the
	/// butler message refreshed.
	/// </summary>
	private void SetTab(Menu.CATEGORY tab)
	{
		// 同じタブが渡された場合はタブ切り替え処理を行わない
		if (m_currentTab != tab)
		{
		    SetTabFunc(tab);
		}
		
		HideOpenRequirement();

		// m_itemNum is set by SetList, so on the same-tab path the count from the last rebuild is
		// used.
		if (m_itemNum == 0)
		{
			m_tabMenu.ShowButlerMessage(TextResource.GetText(458755));
		}
		else
		{
			m_tabMenu.HideButlerMessage();
		}
	}

	/// <summary>
	/// Saves the old tab's position and page, then builds a new helper for the new tab and fills it
	/// through SetList.
	/// </summary>
	private void SetTabFunc(Menu.CATEGORY tab)
	{
		// 存在しているリストの現在位置とページを記憶
		if (m_currentTab != Menu.CATEGORY.NONE)
		{
			if (m_helper != null)
			{
				int nCurrentPageNumIdx = TabToIndex(m_currentTab);
				m_bookmark.positions[m_currentTab, m_arnCurrentPageNum[nCurrentPageNumIdx]] = m_helper.LastPos();
				if (m_bookmark.m_dicCurrentPageNums != null && m_bookmark.m_dicCurrentPageNums.ContainsKey(nCurrentPageNumIdx))
				{
					m_bookmark.m_dicCurrentPageNums[nCurrentPageNumIdx] = m_arnCurrentPageNum[nCurrentPageNumIdx];
				}
				else
				{
					if (m_bookmark.m_dicCurrentPageNums == null) m_bookmark.m_dicCurrentPageNums = new Dictionary<int, int>();
					m_bookmark.m_dicCurrentPageNums.Add(nCurrentPageNumIdx, m_arnCurrentPageNum[nCurrentPageNumIdx]);
				}
			}
		}

		// 表示するタブを更新
		m_currentTab = tab;

		// Stops pending texture loads for the old rows before the helper holding them is disposed.
		StopAllCoroutines();
		if (m_helper != null) { m_helper.Dispose(); m_helper = null; }

		// タブ以外の初期化
		m_tabMenu.SetTitle(tab);

		// スクロールリストを初期化
		Menu.ListPositionsWithPage<Menu.CATEGORY> positions = m_bookmark.positions;

		// The helper starts at the bookmarked position for this tab's current page.
		m_helper = new ScrollMenuHelper2(
			m_prefabItemWithSupportParam,
			MenuItemCache.KEY.LAYOUT,
			m_list,
			positions[m_currentTab, m_arnCurrentPageNum[TabToIndex(m_currentTab)]],
			ITEM_NUM_IN_PAGE,
			ITEM_W,
			ITEM_H);

		// Alloc and release handlers load and free each row's texture; the delayed-create handler
		// fills rows from FurnitureInfo.
		m_helper.SetAllocHandler(AllocItem);
		m_helper.SetReleaseHandler(ReleaseItem);
		m_helper.SetDelayCreateItem(CreateItem);

		// SetList must come after the handlers are registered, since it adds the items the helper
		// will create.
		SetList();
	}

	/// <summary>
	/// Splits the furniture into owned or available items, next-level locked items and quest-locked
	/// items, counts them, sorts the owned group and adds items one page at a time.
	/// </summary>
	private void SetList()
	{
		FurnitureInfo[] furnitureInfos = RestaurantWork.Instance.GetFurnitureInfoList();
		// With no furniture data the page buttons are hidden and m_itemNum keeps its previous
		// value.
		if (furnitureInfos == null)
		{
			m_tabMenu.HidePageSwitchButton();
			return;
		}
		// Furniture Open クエストで作成不可の家具情報を作る
		m_unavailableFurnitureToQuestNameTbl = CreateUnavailableOrOwnedFurnitureToQuestNameTbl(m_currentTab);

		// Stamp-exchange furniture is left out of every group.
		var availableOwnedFurnitureInfos = furnitureInfos.Where(info  =>  info.exchange_type != FURNITURE_EXCHANGE_TYPE.EXCHANGE_STAMP &&
																		   IsInTab(info.category, m_currentTab) &&
																		   IsAvailableOrOwned(info.id));
		var availableUnownedFurnitureInfos = furnitureInfos.Where(info  =>  info.exchange_type != FURNITURE_EXCHANGE_TYPE.EXCHANGE_STAMP &&
																			IsInTab(info.category, m_currentTab) &&
																			!IsAvailableOrOwned(info.id));
		// Locked items needing a higher level, ordered so the first one gives the nearest level to
		// unlock.
		var lockedUnownedFurnitureInfos = availableUnownedFurnitureInfos
											.Where(info => info.limit_level > UserData.GetLevel())
											.OrderBy(info => info.limit_level);
		// Only the nearest level's items are shown; at level 10 with items locked at 12, 12 and
		// 15, next_limit_level is 12 and two items are listed.
		var next_limit_level = 0;
		if (lockedUnownedFurnitureInfos.Count() > 0)
		{
			next_limit_level = lockedUnownedFurnitureInfos.ElementAt(0).limit_level;
		}
		// With no level-locked items next_limit_level stays 0, and no item in this empty group can
		// match it.
		var willBeAvailableNextFurnitureInfos = lockedUnownedFurnitureInfos
													.Where(info => info.limit_level == next_limit_level);
		// Locked items that a quest not yet completed would unlock, whatever their level.
		var questLockedFurnitureInfos = availableUnownedFurnitureInfos
											.Where(info => m_unavailableFurnitureToQuestNameTbl.ContainsKey(info.id));
		
		// 集計して表示
		m_itemNum = availableOwnedFurnitureInfos.Count() +
					willBeAvailableNextFurnitureInfos.Count() +
					questLockedFurnitureInfos.Count();

		// 家具リストが空の場合はボタン非表示
		if (m_itemNum <= 0)
		{
			// An empty tab shows no page buttons and adds no items; SetTab then shows the butler
			// message.
			m_tabMenu.HidePageSwitchButton();
			return;
		}
		// sort
		switch (SortType)
		{
		// Only the owned or available group is sorted; locked items keep the data order or the
		// level order above.
		case MenuLayoutSortSelectView.SORT_TYPE.DEFAULT:
			availableOwnedFurnitureInfos = availableOwnedFurnitureInfos
											.OrderBy(info => info, new CompareByDefault());
			break;
		case MenuLayoutSortSelectView.SORT_TYPE.GET_TIME:
			availableOwnedFurnitureInfos = availableOwnedFurnitureInfos
											.OrderBy(info => info, new CompareByGetTime());
			break;
		case MenuLayoutSortSelectView.SORT_TYPE.POSSESION_NUM:
			availableOwnedFurnitureInfos = availableOwnedFurnitureInfos
											.OrderBy(info => info, new CompareByPossesionNum());
			break;
		case MenuLayoutSortSelectView.SORT_TYPE.RICH:
			availableOwnedFurnitureInfos = availableOwnedFurnitureInfos
											.OrderBy(info => info, new LayoutCompareByRich());
			break;
		case MenuLayoutSortSelectView.SORT_TYPE.GENRE:
			availableOwnedFurnitureInfos = availableOwnedFurnitureInfos
											.OrderBy(info => info, new CompareByGenre());
			break;
		default:
			DebugUtil.LogWarning("Unknown Sort Type");
			availableOwnedFurnitureInfos = availableOwnedFurnitureInfos
											.OrderBy(info => info, new CompareByDefault());
			break;
		}

		// 家具が少ない時はページを切り替えて閲覧する必要がない
		if (m_itemNum <= PAGE_BREAK_THRESHORD)
		{
			// Up to the threshold, all groups go into one list: owned first, then next-level
			// locked, then quest locked.
			m_tabMenu.HidePageSwitchButton();

			// 作成可能な家具をList用オブジェクトに追加
			foreach (FurnitureInfo info in availableOwnedFurnitureInfos)
			{
				// The height passed here is a literal 156 rather than ITEM_H.
				m_helper.DelayAddItem(info, ITEM_W, 156f);
			}
			// 作成不可な家具をList用オブジェクトに追加
			foreach (FurnitureInfo info in willBeAvailableNextFurnitureInfos)
			{
				m_helper.DelayAddItem(info, ITEM_W, 156f);
			}
			foreach (FurnitureInfo info in questLockedFurnitureInfos)
			{
				m_helper.DelayAddItem(info, ITEM_W, 156f);
			}

			m_helper.RepositionItems();
		}
		else
		{
			// Above the threshold, owned items are split into pages of 30 and all locked items go
			// on their own last page; 40 owned, 3 level-locked and 2 quest-locked give pages of
			// 30, 10 and 5, shown as "1/3".
			int nCurrentPageNumIdx = TabToIndex(m_currentTab);
			m_tabMenu.ShowPageSwitchButton(ITEM_W, PageSwitchButtonListener);

			// Pages are built from the ordered groups, so the page switch methods can show a page
			// without filtering again.
			m_tabPageInfos = new List<List<FurnitureInfo>>();
			List<FurnitureInfo> newPage = new List<FurnitureInfo>();
			foreach (FurnitureInfo info in availableOwnedFurnitureInfos)
			{
				if (newPage.Count < PAGE_BREAK_THRESHORD)
				{
					newPage.Add(info);
				}
				else
				{
					m_tabPageInfos.Add(newPage);
					newPage = new List<FurnitureInfo>();
					newPage.Add(info);
				}
			}
			if (newPage.Count > 0)
			{
				m_tabPageInfos.Add(newPage);
			}

			// Locked items start a new page even when the last owned page has room.
			newPage = new List<FurnitureInfo>();
			foreach (FurnitureInfo info in willBeAvailableNextFurnitureInfos)
			{
				newPage.Add(info);
			}
			foreach (FurnitureInfo info in questLockedFurnitureInfos)
			{
				newPage.Add(info);
			}
			if (newPage.Count > 0)
			{
				m_tabPageInfos.Add(newPage);
			}

			// The page count is stored for the modulo arithmetic in PageSwitchNext and
			// PageSwitchPrev.
			m_arnAllPageNum[nCurrentPageNumIdx] = m_tabPageInfos.Count;
			// A saved page beyond the new page count, for example after items were removed, resets
			// to the first page.
			if (m_arnCurrentPageNum[nCurrentPageNumIdx] >= m_tabPageInfos.Count)
			{
				m_arnCurrentPageNum[nCurrentPageNumIdx] = 0;
			}
			// ページ切り替えボタンのテキストを切り替え
			m_tabMenu.SetPageNum(string.Empty + (m_arnCurrentPageNum[nCurrentPageNumIdx] + 1) + "/" + m_arnAllPageNum[nCurrentPageNumIdx]);

			// Only the current page's items are added to the helper.
			foreach (FurnitureInfo info in m_tabPageInfos[m_arnCurrentPageNum[nCurrentPageNumIdx]])
			{
				m_helper.DelayAddItem(info, ITEM_W, 156f);
			}
			m_helper.RepositionItems();
		}
	}

	/// <summary>
	/// Maps a layout tab to the furniture categories it lists; the sink tab takes the counter
	/// category, the counter tab takes the cart category and the object tab takes both floor items
	/// and tapestries.
	/// </summary>
	private bool IsInTab(FURNITURE_CATEGORY category, Menu.CATEGORY tab)
	{
		switch(tab)
		{
		case Menu.CATEGORY.LAYOUT_CHAIR:   return category == FURNITURE_CATEGORY.CATEGORY_CHAIR;
		case Menu.CATEGORY.LAYOUT_TABLE:   return category == FURNITURE_CATEGORY.CATEGORY_TABLE;
		case Menu.CATEGORY.LAYOUT_SINK:    return category == FURNITURE_CATEGORY.CATEGORY_COUNTER;
		case Menu.CATEGORY.LAYOUT_COUNTER: return category == FURNITURE_CATEGORY.CATEGORY_CART;
		case Menu.CATEGORY.LAYOUT_WALL:    return category == FURNITURE_CATEGORY.CATEGORY_WALL;
		case Menu.CATEGORY.LAYOUT_FLOOR:   return category == FURNITURE_CATEGORY.CATEGORY_FLOOR;
		case Menu.CATEGORY.LAYOUT_OBJECT:  return category == FURNITURE_CATEGORY.CATEGORY_FLOOR_ITEM || category == FURNITURE_CATEGORY.CATEGORY_TAPESTRY;
		default:
			DebugUtil.LogWarning("MenuLayoutView: unsupported tab -> " + tab);
		break;
		}
		return false;
	}

	// 指定の家具ID が、作成可能か、既に一つ以上所持しているかを判定
	private static bool IsAvailableOrOwned(int furniture_id)
	{
		// Looks up the furniture's data by id; the overload below reads the flags.
		FurnitureData data = RestaurantWork.Instance.GetFurnitureData(furniture_id);
		return IsAvailableOrOwned(data);
	}
	// 指定の家具データ が、作成可能か、既に一つ以上所持しているかを判定
	private static bool IsAvailableOrOwned(FurnitureData data)
	{
		// True when the furniture can be made or at least one is held, that is, a nonzero num.
		return data.available || data.num != 0;
	}

	/// <summary>
	/// Delayed-create callback; a parameter that is not a FurnitureInfo gives null and the row is
	/// left unfilled.
	/// </summary>
	private IUIListObject CreateItem(object param, IUIListObject item)
	{
		FurnitureInfo info = param as FurnitureInfo;
		if (info == null) return null;

		SetupFurnitureItem(info, item);

		return item;
	}
	
	/// <summary>
	/// Fills one row from a FurnitureInfo: texture loader, tap handlers, name, description, count,
	/// marks, lock mask, cost, cart size, support values, and which of the base or support panels
	/// is active.
	/// </summary>
	private void SetupFurnitureItem(FurnitureInfo info_arg, IUIListObject item)
	{
		// Resets the row's local transform, since rows can come reused from the item cache.
		item.transform.localPosition = new Vector3(0, 0, -0.01f);
		item.transform.localRotation = Quaternion.identity;

		SimpleSprite image = item.transform.Find("Image").GetComponent<SimpleSprite>();

		// テクスチャ読み込み設定
		UIListItemContainer container = item.gameObject.GetComponentInChildren<UIListItemContainer>();
		// The loader and attacher pair is the data that LoadAndAttachImage and ReleaseItem later
		// read as an array, loader at index 0 and attacher at index 1.
		container.Data = new object[]
		{
			new TextureLoader(ResourceMgr, info_arg.ui_tex_id),
			new TextureAttacher(image),
		};

		var baseInfo = item.transform.FindChild("BaseInfo").gameObject;
		var supportInfo = item.transform.FindChild("SupportInfo").gameObject;
		baseInfo.SetActive(true);
		supportInfo.SetActive(true);

		var furniture_data = RestaurantWork.Instance.GetFurnitureData(info_arg.id);
		var furniture_btn = baseInfo.transform.FindChild("Base").GetComponent<UIButton>();
		// Both the base and the support panels select the furniture, and OnSelected ignores locked
		// items.
		furniture_btn.SetInputDelegate((ref POINTER_INFO ptr) =>
		{
			if (ptr.evt == furniture_btn.whenToInvoke)
			{
				OnSelected(info_arg.id);
			}
		});

		var support_btn = supportInfo.transform.FindChild("Base").GetComponent<UIButton>();
		support_btn.SetInputDelegate((ref POINTER_INFO ptr) =>
		{
			if (ptr.evt == furniture_btn.whenToInvoke)
			{
				OnSelected(info_arg.id);
			}
		});

		//Name
		SpriteTextAdjuster name = item.transform.FindChild("Name").GetComponent<SpriteTextAdjuster>();
		name.Text = TextResource.GetFurnitureName(info_arg.id);

		//Desc
		SpriteText desc = baseInfo.transform.FindChild("Text").GetComponent<SpriteText>();
		desc.Text = TextResource.GetFurnitureDescription(info_arg.id);

		//StackNum
		SpriteText stack_num = item.transform.FindChild("StackNum").GetComponent<SpriteText>();
		// A count of 65535 shows text 9; any other count is formatted into text 8.
		if (furniture_data.num == 65535)
		{
			stack_num.Text = TextResource.GetText(9);
		}
		else
		{
			stack_num.Text = string.Format(TextResource.GetText(8), furniture_data.num);
		}

		//NEWマーク
		GameObjectUtil.SetFakeVisible(item.transform.FindChild("NewIcon").gameObject, info_arg.new_flg);

		//おすすめマーク
		var popularFurnitures = RestaurantWork.Instance.PopularFurnitures;
		// The recommend mark shows only when the popular list exists and contains this id.
		bool recommend = popularFurnitures != null && popularFurnitures.Contains(info_arg.id);
		GameObjectUtil.SetFakeVisible(item.transform.FindChild("RecommendIcon").gameObject, recommend);

		//アンロック条件
		bool locked = furniture_data == null || !IsAvailableOrOwned(furniture_data);
		// Locked rows show the mask, and tapping it toggles the open-condition balloon; unlocked
		// rows hide the mask and clear its delegate, since a cached row may still hold an old one.
		var btn_mask = item.transform.FindChild("LockMask").GetComponent<UIButton>();
		
		// The local copy is what the mask's tap handler captures.
		FurnitureInfo tmp_info = info_arg;
		if (locked)
		{
			btn_mask.SetInputDelegate((ref POINTER_INFO ptr) =>
			{
				if (ptr.evt == btn_mask.whenToInvoke)
				{
					ToggleOpenRequirement(btn_mask.gameObject, tmp_info);
					Sound.PlaySe("SE_HEAD_UP", 0f);
				}
			});
			GameObjectUtil.SetFakeVisible(btn_mask.gameObject, true);
		}
		else
		{
			btn_mask.SetInputDelegate(null);
			GameObjectUtil.SetFakeVisible(btn_mask.gameObject, false);
		}

		// コスト
		var cost_icon = baseInfo.transform.FindChild("Price/CoinIcon").GetComponent<CoinIcon>();
		var cost_num = baseInfo.transform.FindChild("Price/Num").GetComponent<UINumber>();
		var cost_text = baseInfo.transform.FindChild("Price/Text").GetComponent<SpriteText>();

		// Default floors and walls show no cost at all.
		bool is_default_floor_or_wall = (info_arg.category == FURNITURE_CATEGORY.CATEGORY_FLOOR && info_arg.IsDefaultFloor) ||
										(info_arg.category == FURNITURE_CATEGORY.CATEGORY_WALL && info_arg.IsDefaultWall);
		
		if (is_default_floor_or_wall)
		{
			GameObjectUtil.SetFakeVisible(cost_icon.gameObject, false);
			GameObjectUtil.SetFakeVisible(cost_num.gameObject, false);
			GameObjectUtil.SetFakeVisible(cost_text.gameObject, false);
		}
		else
		{
			bool visible = false;
			// Rich and both-type furniture show the rich price, point furniture shows the point
			// price, and none-type furniture shows no price.
			switch (info_arg.business)
			{
			case FURNITURE_BUSINESS_TYPE.BUSINESS_RICH:
			case FURNITURE_BUSINESS_TYPE.BUSINESS_BOTH:
				visible = true;
				cost_icon.SetKind(CoinIcon.KIND.RICH);
				cost_num.Value = info_arg.rich;
				break;

			case FURNITURE_BUSINESS_TYPE.BUSINESS_POINT:
				visible = true;
				cost_icon.SetKind(CoinIcon.KIND.JEWEL);
				cost_num.Value = info_arg.m_point;
				break;

			case FURNITURE_BUSINESS_TYPE.BUSINESS_NONE:
				/* 家具はコストがかかるものばかりでないので、これは有りえるケース */
				break;

			default:
				DebugUtil.LogError("MenuLayoutView.SetupLayoutItem: unsupported business type -> " + info_arg.business);
				break;
			}

			GameObjectUtil.SetFakeVisible(cost_icon.gameObject, visible);
			GameObjectUtil.SetFakeVisible(cost_num.gameObject, visible);
			GameObjectUtil.SetFakeVisible(cost_text.gameObject, visible);

			if (visible)
			{
				float offset = 2f;
				// The icon sits left of the number by the number's width plus 2; a number at x 100
				// with width 40 puts the icon at x 58.
				cost_icon.transform.localPosition = new Vector3(cost_num.transform.localPosition.x - cost_num.Width - offset, cost_icon.transform.localPosition.y, cost_icon.transform.localPosition.z);
				// The cost label is placed left of the icon the same way; it shows text 458767
				// when num is 65535, or text 458766 when the item is owned but not available, and
				// is hidden otherwise.
				if (furniture_data != null && furniture_data.num == 65535)
				{
					cost_text.Text = TextResource.GetText(458767);
					cost_text.transform.localPosition = new Vector3(cost_icon.transform.localPosition.x - cost_icon.width - offset, cost_text.transform.localPosition.y, cost_text.transform.localPosition.z);
				}
				else if (furniture_data != null && IsAvailableOrOwned(furniture_data) && !furniture_data.available)
				{
					cost_text.Text = TextResource.GetText(458766);
					cost_text.transform.localPosition = new Vector3(cost_icon.transform.localPosition.x - cost_icon.width - offset, cost_text.transform.localPosition.y, cost_text.transform.localPosition.z);
				}
				else
				{
					GameObjectUtil.SetFakeVisible(cost_text.gameObject, false);
				}
			}
		}

		// The notification mark shows on furniture 1008 while one quest check is true and on 1006
		// while the other is true, matching the tab marks set in ShowFunc.
		var notification_mark = item.transform.FindChild("NotificationMark").GetComponent<PackedSprite>();
		// サーバー未送信・ローカルDBのクエスト進行データを見て、家具作成クエストに入ってたら作成・強化品を表示する
		if (QuestWork.QuestWhiteStoveAcccepted() && info_arg.id == 1008 || QuestWork.QuestWhiteCabinetAcccepted() && info_arg.id == 1006)
		{
			GameObjectUtil.SetFakeVisible(notification_mark.gameObject, true);
		}
		else
		{
			GameObjectUtil.SetFakeVisible(notification_mark.gameObject, false);
		}

		bool show_cart_size_notification = false;
		var cart_size_number = item.transform.FindChild("CartSize").GetComponent<UINumber>();
		var cart_size_hukidashi = baseInfo.transform.FindChild("CartSizeNotification").GetComponent<UIFramedText>();
		// The cart size number and balloon show only for carts whose cart_size is above their
		// BasisCartSize.
		if (info_arg.category == FURNITURE_CATEGORY.CATEGORY_CART)
		{
			if (info_arg.cart_size > info_arg.BasisCartSize)
			{
				cart_size_number.Value = info_arg.cart_size;
				cart_size_hukidashi.Text = "最大" + info_arg.cart_size + "個配膳可";
				show_cart_size_notification = true;
			}
		}

		GameObjectUtil.SetFakeVisible(cart_size_number.gameObject, show_cart_size_notification);
		GameObjectUtil.SetFakeVisible(cart_size_hukidashi.gameObject, show_cart_size_notification);

		// Support info 表示
		UINumber param_0 = supportInfo.transform.FindChild("Param1").GetComponent<UINumber>();
		// The support panel reads indexes 0 to 5, so m_arnSupportParams must hold at least six
		// values.
		param_0.Value = info_arg.m_arnSupportParams[0];
			
		UINumber param_1 = supportInfo.transform.FindChild("Param2").GetComponent<UINumber>();
		param_1.Value = info_arg.m_arnSupportParams[1];

		UINumber param_2 = supportInfo.transform.FindChild("Param3").GetComponent<UINumber>();
		param_2.Value = info_arg.m_arnSupportParams[2];


		UINumber param_3 = supportInfo.transform.FindChild("Param4").GetComponent<UINumber>();
		param_3.Value = info_arg.m_arnSupportParams[3];

		UINumber param_4 = supportInfo.transform.FindChild("Param5").GetComponent<UINumber>();
		param_4.Value = info_arg.m_arnSupportParams[4];

		UINumber param_5 = supportInfo.transform.FindChild("Param6").GetComponent<UINumber>();
		param_5.Value = info_arg.m_arnSupportParams[5];


		// ベース情報・サポート情報(値・文字)の表示切り替えを担当する
		FurnitureItemInfoMonitor furnitureItemInfoMonitor = item.transform.FindChild("Monitor").GetComponent<FurnitureItemInfoMonitor>();
		// The monitor's delegate lets it follow the base or support view choice after the row is
		// built.
		furnitureItemInfoMonitor.SetVisibleDelegate(IsShowSupportInfo);

		// The flag set by OnTappedShowSupportInfo and OnTappedShowBaseInfo decides which panel is
		// active when the row is first built.
		if (m_isShowSupportInfo)
		{
			baseInfo.SetActive(false);
			supportInfo.SetActive(true);
		}
		else
		{
			baseInfo.SetActive(true);
			supportInfo.SetActive(false);
		}
	}

	/// <summary>
	/// Tapping the same mask again closes its balloon instead of opening a second one.
	/// </summary>
	private void ToggleOpenRequirement(GameObject prnt, FurnitureInfo info)
	{
		// A mask with more than one child is taken to have the balloon attached.
		if (prnt.transform.GetChildCount() > 1)
		{
			HideOpenRequirement();
			return;
		}
		ShowOpenRequirement(prnt, info);
	}

	//クエストクリア条件
	private void ShowOpenRequirement(GameObject prnt, FurnitureInfo info_arg)
	{
		// Closing any earlier balloon first keeps at most one on screen.
		HideOpenRequirement();
		//If hasn't fulfilled for decoration create open condition balloon
		m_msgObj = Instantiate(m_prefabMsg) as GameObject;
		m_msgObj.name = "Pop";
		// The balloon is attached under the tapped mask and moved 0.2 toward the camera in z so it
		// draws over the row.
		GameObjectUtil.Attatch(m_msgObj, prnt);
		Vector3 pos = m_msgObj.transform.localPosition;
		pos.z -= 0.2f;
		m_msgObj.transform.localPosition = pos;

		SpriteText text = m_msgObj.GetComponentInChildren<SpriteText>();

		// A level lock is shown before a quest lock, so an item under both shows only the level.
		if (info_arg.limit_level > UserData.GetLevel())
		{
			text.Text = string.Format(TextResource.GetText(458754), info_arg.limit_level);
		}
		else if (m_unavailableFurnitureToQuestNameTbl.ContainsKey(info_arg.id))
		{
			var quest_name = m_unavailableFurnitureToQuestNameTbl[info_arg.id];
			text.Text = string.Format(TextResource.GetText(458753), quest_name);
		}
		else
		{
			// ここに来た場合は想定外のパターンの可能性
			DebugUtil.LogError("MenuLayoutView: Furniture Open Condition Error.");
			text.Text = string.Empty;
		}
	}

	/// <summary>
	/// Destroys the open balloon, if any; safe to call repeatedly because the reference is cleared.
	/// </summary>
	private void HideOpenRequirement()
	{
		if (m_msgObj != null) Destroy(m_msgObj);
		m_msgObj = null;
	}

	/// <summary>
	/// Texture loading runs as a coroutine on this view, so StopAllCoroutines in the rebuild paths
	/// cancels loads that are still pending.
	/// </summary>
	private void AllocItem(IUIListObject item)
	{
		StartCoroutine(LoadAndAttachImage(item));
	}

	/// <summary>
	/// Detaches the texture before unloading it, reading the same two-element data array that
	/// SetupFurnitureItem attached.
	/// </summary>
	private void ReleaseItem(IUIListObject item)
	{
		object[] dat = item.Data as object[];
		TextureLoader loader = dat[0] as TextureLoader;
		TextureAttacher attacher = dat[1] as TextureAttacher;

		attacher.Detach();
		loader.Unload();
	}

	/// <summary>
	/// Starts the load, waits one frame at a time until it is done, then attaches the texture at
	/// the default icon size.
	/// </summary>
	private IEnumerator LoadAndAttachImage(IUIListObject item)
	{
		object[] dat = item.Data as object[];
		TextureLoader loader = dat[0] as TextureLoader;
		TextureAttacher attacher = dat[1] as TextureAttacher;

		loader.Load();

		while (!loader.IsDone) yield return 0;

		attacher.Attach(loader.Tex, UIParams.DefaultIconSize);
	}
	
	/**
	 * 作成不可能かつ作成するとクエストが完了する家具idとそのクエスト名の辞書を生成する
	 */
	private Dictionary<int, string> CreateUnavailableOrOwnedFurnitureToQuestNameTbl(Menu.CATEGORY tab)
	{
		// Builds the table SetList uses for the quest-locked group and ShowOpenRequirement uses
		// for the balloon text.
		var tbl = new Dictionary<int, string>();
		//指定IDの家具が存在するかを調べる処理をラッピングするだけの関数
		var willAvailableFurniture = new System.Predicate<int>
		(
			id =>
			{
				// Only ids whose info exists with a nonzero id, whose category is in the given tab
				// and which are neither available nor owned count as quest locked.
				var furnitureData = RestaurantWork.Instance.GetFurnitureData(id);
				var furnitureInfo = RestaurantWork.Instance.GetFurnitureInfo(id);
				return
					furnitureInfo != null &&
					furnitureInfo.id != 0 &&
					IsInTab(furnitureInfo.category, tab) &&
					furnitureData != null &&
					!IsAvailableOrOwned(furnitureData);
			}
		);
		//「オープンクエスト」と「ストーリークエスト」の完了報酬となる家具リストを取得し、
		//上記のリストと列挙させてすべてが一致する家具idについて、Dictionary化する。
		QuestWork.TraverseList
		(
			q =>
			{
				//完了済クエストは無視
				if (q.status == Status.Complete || q.status == Status.CompletedStart) return;
				// Only FurnitureOpen rewards are looked at; other reward types are skipped.
				foreach (var reward in q.reward_list)
				{
					if (reward.reward_type == RewardType.FurnitureOpen)
					{
						var id = reward.reward;
						// The first quest found for an id keeps its name, and open quests are read
						// before stage quests, so an open quest's name wins over a stage quest's
						// name.
						if (willAvailableFurniture(id) && !tbl.ContainsKey(id))
						{
							tbl.Add(id, TextResource.GetQuestName(q.id));
						}
					}
				}
			}
		);
		// Stage quests that are cleared or have no first-clear rewards are skipped; the rest add
		// their furniture-open rewards under the boss quest name.
		QuestWork.TraverseStageList
		(
			q => {
				//完了済クエストは無視
				if (q.clear_flg || q.first_reward_data == null) return;
				foreach (var reward in q.first_reward_data)
				{
					if (reward.reward == STAGE_QUEST_REWARD.STAGE_QUEST_REWARD_FURNITURE_OPEN)
					{
						var id = (int)reward.id;
						if (willAvailableFurniture(id) && !tbl.ContainsKey(id))
						{
							tbl.Add(id, TextResource.GetBossQuestName((int)q.quest_id));
						}
					}
				}
			}
		);
		// An empty table means no locked item in this tab waits on a quest.
		return tbl;
	}

	/// <summary>
	/// Only next and previous events change the page; any other event is ignored.
	/// </summary>
	private void PageSwitchButtonListener(UI_EVENT ui_event)
	{
		switch (ui_event)
		{
		case UI_EVENT.TAP_NEXT:
			PageSwitchNext();
			break;
		case UI_EVENT.TAP_PREV:
			PageSwitchPrev();
			break;
		}
	}

	/// <summary>
	/// Saves the current page's scroll position, moves to the next page with wrap-around, and
	/// rebuilds the helper from the pages stored by SetList.
	/// </summary>
	private void PageSwitchNext()
	{
		int nCurrentPageNumIdx = TabToIndex(m_currentTab);

		// 存在しているリストの現在位置とページを記憶
		if (m_currentTab != Menu.CATEGORY.NONE)
		{
			if (m_helper != null)
			{
				// Saved under the page being left, so coming back to it restores where the user
				// was.
				m_bookmark.positions[m_currentTab, m_arnCurrentPageNum[nCurrentPageNumIdx]] = m_helper.LastPos();
				if (m_bookmark.m_dicCurrentPageNums != null && m_bookmark.m_dicCurrentPageNums.ContainsKey(nCurrentPageNumIdx))
				{
					m_bookmark.m_dicCurrentPageNums[nCurrentPageNumIdx] = m_arnCurrentPageNum[nCurrentPageNumIdx];
				}
				else
				{
					if (m_bookmark.m_dicCurrentPageNums == null) m_bookmark.m_dicCurrentPageNums = new Dictionary<int, int>();
					m_bookmark.m_dicCurrentPageNums.Add(nCurrentPageNumIdx, m_arnCurrentPageNum[nCurrentPageNumIdx]);
				}
			}
		}

		// 表示ページ番号を更新
		m_arnCurrentPageNum[nCurrentPageNumIdx] = (m_arnCurrentPageNum[nCurrentPageNumIdx] + 1) % m_arnAllPageNum[nCurrentPageNumIdx];

		// The page index has already moved forward with wrap-around, so with 3 pages, page 2 goes
		// to (2 + 1) % 3 = 0.
		StopAllCoroutines();
		if (m_helper != null) { m_helper.Dispose(); m_helper = null; }

		// スクロールリストを初期化
		Menu.ListPositionsWithPage<Menu.CATEGORY> positions = m_bookmark.positions;
		m_helper = new ScrollMenuHelper2(
			m_prefabItemWithSupportParam,
			MenuItemCache.KEY.LAYOUT,
			m_list,
			positions[m_currentTab, m_arnCurrentPageNum[nCurrentPageNumIdx]],
			ITEM_NUM_IN_PAGE,
			ITEM_W,
			ITEM_H);

		m_helper.SetAllocHandler(AllocItem);
		m_helper.SetReleaseHandler(ReleaseItem);
		m_helper.SetDelayCreateItem(CreateItem);

		// ページ切り替えボタンのテキストを切り替え
		m_tabMenu.SetPageNum(string.Empty + (m_arnCurrentPageNum[nCurrentPageNumIdx] + 1) + "/" + m_arnAllPageNum[nCurrentPageNumIdx]);

		// Items come from m_tabPageInfos as built by SetList, so changes to furniture data show
		// only after the tab is rebuilt.
		foreach (FurnitureInfo info in m_tabPageInfos[m_arnCurrentPageNum[nCurrentPageNumIdx]])
		{
			m_helper.DelayAddItem(info, ITEM_W, 156f);
		}
		m_helper.RepositionItems();
	}
	
	/// <summary>
	/// Same steps as PageSwitchNext, but steps back one page with wrap-around.
	/// </summary>
	private void PageSwitchPrev()
	{
		int nCurrentPageNumIdx = TabToIndex(m_currentTab);
		
		// 存在しているリストの現在位置とページを記憶
		if (m_currentTab != Menu.CATEGORY.NONE)
		{
			if (m_helper != null)
			{
				m_bookmark.positions[m_currentTab, m_arnCurrentPageNum[nCurrentPageNumIdx]] = m_helper.LastPos();
				if (m_bookmark.m_dicCurrentPageNums != null && m_bookmark.m_dicCurrentPageNums.ContainsKey(nCurrentPageNumIdx))
				{
					m_bookmark.m_dicCurrentPageNums[nCurrentPageNumIdx] = m_arnCurrentPageNum[nCurrentPageNumIdx];
				}
				else
				{
					if (m_bookmark.m_dicCurrentPageNums == null) m_bookmark.m_dicCurrentPageNums = new Dictionary<int, int>();
					m_bookmark.m_dicCurrentPageNums.Add(nCurrentPageNumIdx, m_arnCurrentPageNum[nCurrentPageNumIdx]);
				}
			}
		}

		// 表示ページ番号を更新
		m_arnCurrentPageNum[nCurrentPageNumIdx] = (m_arnCurrentPageNum[nCurrentPageNumIdx] - 1 + m_arnAllPageNum[nCurrentPageNumIdx]) % m_arnAllPageNum[nCurrentPageNumIdx];

		// Adding the page count before the modulo keeps the index from going negative, so page 0
		// of 3 goes to (0 - 1 + 3) % 3 = 2.
		StopAllCoroutines();
		if (m_helper != null) { m_helper.Dispose(); m_helper = null; }

		// スクロールリストを初期化
		Menu.ListPositionsWithPage<Menu.CATEGORY> positions = m_bookmark.positions;
		m_helper = new ScrollMenuHelper2(
			m_prefabItemWithSupportParam,
			MenuItemCache.KEY.LAYOUT,
			m_list,
			positions[m_currentTab, m_arnCurrentPageNum[nCurrentPageNumIdx]],
			ITEM_NUM_IN_PAGE,
			ITEM_W,
			ITEM_H);

		m_helper.SetAllocHandler(AllocItem);
		m_helper.SetReleaseHandler(ReleaseItem);
		m_helper.SetDelayCreateItem(CreateItem);

		// ページ切り替えボタンのテキストを切り替え
		m_tabMenu.SetPageNum(string.Empty + (m_arnCurrentPageNum[nCurrentPageNumIdx] + 1) + "/" + m_arnAllPageNum[nCurrentPageNumIdx]);

		foreach (FurnitureInfo info in m_tabPageInfos[m_arnCurrentPageNum[nCurrentPageNumIdx]])
		{
			m_helper.DelayAddItem(info, ITEM_W, 156f);
		}
		m_helper.RepositionItems();
	}

	/// <summary>
	/// Rebuilds the tab so every row is set up again with the support panel active.
	/// </summary>
	public void OnTappedShowSupportInfo()
	{
		m_isShowSupportInfo = true;
		Sound.PlaySe("SE_SYS_TOUCH", 0f);

		ResetTab();
	}

	/// <summary>
	/// Rebuilds the tab so every row is set up again with the base panel active.
	/// </summary>
	public void OnTappedShowBaseInfo()
	{
		m_isShowSupportInfo = false;
		Sound.PlaySe("SE_SYS_TOUCH", 0f);

		ResetTab();
	}

	//--------------------------
	// Bookmark.
	//--------------------------
	private class Bookmark
	{
		/// <summary>
		/// Starts on the chair tab with no saved positions or pages; kept in GameWork so it lives
		/// across hide and show.
		/// </summary>
		public Menu.CATEGORY category = Menu.CATEGORY.LAYOUT_CHAIR;
		public Menu.ListPositionsWithPage<Menu.CATEGORY> positions = new Menu.ListPositionsWithPage<Menu.CATEGORY>();
		public Dictionary<int, int> m_dicCurrentPageNums = new Dictionary<int, int>();
	}

	/// <summary>
	/// Orders furniture by point price high to low, then by rich price high to low; for example A
	/// (point 5, rich 0) comes before B (point 0, rich 900), and equal pairs compare as 0.
	/// </summary>
	protected class LayoutCompareByRich : IComparer<FurnitureInfo>
	{
		public virtual int Compare(FurnitureInfo infoA, FurnitureInfo infoB)
		{
			int rich0 = infoA.rich;
			int rich1 = infoB.rich;
			int point0 = infoA.m_point;
			int point1 = infoB.m_point;

			if( point0 > point1) return -1;
			if (point0 < point1) return 1;
			if (rich0 > rich1) return -1;
			if (rich0 < rich1) return 1;

			return 0;
		}
	}
}
