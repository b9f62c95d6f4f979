/*
 * Shows the idol goods the player owns in a tabbed, scrollable list, with one tab per idol plus an
 * ALL tab, in either a layout mode or an exchange mode. ShowTab or ShowBody first fetch or create
 * the shared Bookmark. ShowFunc then builds the tab menu once, and SetTab/SetTabFunc rebuild a
 * ScrollMenuHelper2 for the chosen tab, whose items SetList filters, sorts and, above 30 items,
 * splits into pages. The scroll position for each tab and page, the current page of each tab and
 * the last tab are written back to the Bookmark whenever the tab, page or visibility changes, so
 * reopening the menu restores them. Item images load in coroutines started by the helper's alloc
 * handler and are freed by its release handler.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Relies on members inherited from MenuLayoutViewBase, such as NotifyUIEvent, SortType,
/// ResourceMgr and ShowChangeInfoBtn, for event dispatch, sort state and resources.
/// </summary>
public class MenuIdolGoodsView : MenuLayoutViewBase {
    # region SERIALIZE_FIELDS
    [SerializeField] UnityEngine.Object m_prefabItem;
    [SerializeField] UnityEngine.Object m_prefabTabMenu;
    [SerializeField] UnityEngine.GameObject m_anchorTabMenu;
    /// <summary>
    /// Item prefab passed to every ScrollMenuHelper2 this view creates. It is the only item prefab
    /// the list code here uses.
    /// </summary>
    [SerializeField] protected UnityEngine.GameObject m_prefabItemWithSupportParam;
    /// <summary>
    /// Instantiated once in SetupTabMenu under m_anchorTabMenu. It must carry a
    /// TabMenuWithPageSwitchButton component, because m_tabMenu and m_list are taken from it.
    /// </summary>
    [SerializeField] UnityEngine.Object m_prefabTabMenuWithPageSwitchButton;
    # endregion SERIALIZE_FIELDS

    # region METHODS
    /// <summary>
    /// Converts a tab category into an index for m_arnAllPageNum and m_arnCurrentPageNum, following
    /// the order of TABS. Any other category, including NONE, logs a warning and returns -1.
    /// </summary>
    private int TabToIndex (Menu.CATEGORY tab) {
        switch (tab) {
        case Menu.CATEGORY.IDOL_GOODS_OTOWA: return (int)TABS.OTOWA;
        case Menu.CATEGORY.IDOL_GOODS_KIRISHIMA: return (int)TABS.KIRISHIMA;
        case Menu.CATEGORY.IDOL_GOODS_TSUJI: return (int)TABS.TSUJI;
        case Menu.CATEGORY.IDOL_GOODS_FUWA: return (int)TABS.FUWA;
        case Menu.CATEGORY.IDOL_GOODS_DATE: return (int)TABS.DATE;
        case Menu.CATEGORY.IDOL_GOODS_KANZAKI: return (int)TABS.KANZAKI;
        case Menu.CATEGORY.IDOL_GOODS_ALL: return (int)TABS.ALL;
        default:
            DebugUtil.LogWarning("MenuIdolGoodsView: unsupported tab -> " + tab);
            return -1;
        }
    }

    /// <summary>
    /// Looks up the "Center/Left" object by path on first use and caches its transform. ShowTab
    /// uses it as the base position for the slide-in.
    /// </summary>
    private UnityEngine.Transform Left {
        get {
            if (m_left == null)
                m_left = GameObject.Find("Center/Left").transform;
            return m_left;
        }
    }

    /// <summary>
    /// Caches the UIPanel on this object, which drives every show and hide transition.
    /// </summary>
    private UIPanel Panel {
        get {
            if (m_panel == null)
                m_panel = GetComponent<UIPanel>();
            return m_panel;
        }
    }
    # endregion METHODS

    #region INTERFACE_METHODS
    /// <summary>
    /// Can be called before the tab menu exists. SetTitle then does nothing, and SetupTabMenu
    /// applies the stored type later.
    /// </summary>
    public void SetType (TYPE type) {
        m_type = type;
        SetTitle(type);
    }

    /// <summary>
    /// Picks the title label from the mode. An unknown mode logs an error and falls back to the
    /// layout title.
    /// </summary>
    private void SetTitle (TYPE type) {
        if (m_tabMenu == null)
            return;
        switch (type) {
        case TYPE.LAYOUT:
            m_tabMenu.SetTitleByLabel("IdolGoods");
            break;
        case TYPE.EXCHANGE:
            m_tabMenu.SetTitleByLabel("Exchange");
            break;
        default:
            DebugUtil.LogError("MenuIdolGoodView: unsupported type -> " + type);
            m_tabMenu.SetTitleByLabel("IdolGoods");
            break;
        }
    }

    /// <summary>
    /// The parameterless override always animates the body in rather than showing it instantly.
    /// </summary>
    public override void ShowBody () {
        ShowBody(false);
    }

    /// <summary>
    /// Shows only the tab strip. It restores the list scroll, builds the current tab without
    /// pre-activating a tab button, clears all tab highlights and slides the panel in from behind.
    /// </summary>
    public override void ShowTab () {
        if (m_list != null) {
            // Clamps the stored scroll position into 0..1 before re-applying it, so an
            // overscrolled value never leaves the list out of range.
            float pos = Mathf.Clamp01(m_list.ScrollPosition);
            m_list.ScrollListTo(pos);
        }

        // The Bookmark is kept by GameWork under the idol goods menu type. It must be set here
        // before ShowFunc, which reads its saved page numbers on first use.
        m_bookmark = GameWork.Bookmark(Menu.TYPE.IDOL_GOODS) as Bookmark;
        if (m_bookmark == null) {
            m_bookmark = new Bookmark();
            GameWork.SetBookmark(Menu.TYPE.IDOL_GOODS, m_bookmark);
        }

        // Stays on the tab already shown in this session. On a first show, m_currentTab is NONE
        // and the bookmarked tab is used instead.
        Menu.CATEGORY category = m_currentTab;
        if (category == Menu.CATEGORY.NONE)
            category = m_bookmark.category;

        ShowFunc(category, true);

        // Called after ShowFunc because ShowFunc may activate the current tab when the menu was
        // already set up.
        m_tabMenu.DeactivateAllTabs();

        UnityEngine.Vector3 pos1 = Left.localPosition;
        EZTransition trans1 = Panel.GetTransition(UIPanelManager.SHOW_MODE.BringInBack);
        // Moves the BringInBack animation's first target to m_tab_pos (236) left of the Left
        // anchor, keeping the animation's own z. For example, with Left at x = 100 the target x is
        // -136.
        trans1.animParams[0].vec = new UnityEngine.Vector3(pos1.x - m_tab_pos, pos1.y, trans1.animParams[0].vec.z);
        Panel.StartTransition(UIPanelManager.SHOW_MODE.BringInBack);

        ShowChangeInfoBtn(false);
    }

    /// <summary>
    /// Shows the full list body. When immediately is true, the panel appears with no transition.
    /// </summary>
    public void ShowBody (bool immediately) {
        m_bookmark = GameWork.Bookmark(Menu.TYPE.IDOL_GOODS) as Bookmark;
        if (m_bookmark == null) {
            m_bookmark = new Bookmark();
            GameWork.SetBookmark(Menu.TYPE.IDOL_GOODS, m_bookmark);
        }

        // Uses the same tab choice as ShowTab: the current tab if one is set, otherwise the
        // bookmarked one.
        Menu.CATEGORY category = m_currentTab;
        if (category == Menu.CATEGORY.NONE)
            category = m_bookmark.category;

        // only_tabs is false here, so a first SetupTabMenu marks the chosen tab button active.
        ShowFunc(category, false);

        if (immediately) {
            Panel.BringInImmediate();
        } else {
            Panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }

        ShowChangeInfoBtn(true);
    }

    /// <summary>
    /// Plays the dismiss animation. The delegate added right after it calls HideFunc, which saves
    /// state and deactivates the view.
    /// </summary>
    public override void Hide () {
        Panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        Panel.AddTempTransitionDelegate(
            delegate (UIPanelBase panel, EZTransition transition) {
                this.HideFunc();
            }
        );
    }

    /// <summary>
    /// Skips the dismiss animation. It saves state and deactivates at once through HideFunc.
    /// </summary>
    public void HideImmediately () {
        HideFunc();
    }

    /// <summary>
    /// Rebuilds the current tab from fresh data while keeping its scroll position. The position is
    /// saved first, then m_currentTab is reset to NONE so SetTab sees a change and calls
    /// SetTabFunc, even though the tab is the same.
    /// </summary>
    public void UpdateList () {
        if (m_currentTab != Menu.CATEGORY.NONE && m_helper != null && m_bookmark != null) {
            m_bookmark.category = m_currentTab;
            m_bookmark.positions[m_currentTab, m_arnCurrentPageNum[TabToIndex(m_currentTab)]] = m_helper.LastPos();
        }

        Menu.CATEGORY category = m_currentTab;
        m_currentTab = Menu.CATEGORY.NONE;
        SetTab(category);
    }

    /// <summary>
    /// The helper needs a per-frame tick. Without this, its delayed item creation and scrolling
    /// would not advance.
    /// </summary>
    void Update () {
        if (m_helper != null)
            m_helper.Update();
    }
    #endregion INTERFACE_METHODS

    #region INTONAL_METHODS
    /// <summary>
    /// Plays the touch sound and asks listeners to open the sort selection view. This view does not
    /// open it itself.
    /// </summary>
    protected void OnTappedIdolGoodsSort()
    {
        Sound.PlaySe("SE_SYS_TOUCH");
        NotifyUIEvent(UI_EVENT.TAP_OPEN_IDOL_GOODS_SORT_SELECT);
    }

    /// <summary>
    /// Maps each sort type to the PackedSprite animation name that the sort button plays. An
    /// unknown type logs an error and uses "Default".
    /// </summary>
    protected string GetSortAnimName (MenuLayoutSortSelectView.SORT_TYPE eType)
    {
        switch (eType) {
            case MenuLayoutSortSelectView.SORT_TYPE.DEFAULT:            return "Default";
            case MenuLayoutSortSelectView.SORT_TYPE.POSSESION_NUM:      return "PossesionNum";
            case MenuLayoutSortSelectView.SORT_TYPE.GET_TIME:           return "New";
            case MenuLayoutSortSelectView.SORT_TYPE.RARITY:             return "Rarelity";
            case MenuLayoutSortSelectView.SORT_TYPE.GENRE:              return "Genre";
            default:
                    DebugUtil.LogError("Unknown Sort Type");
                    return "Default";
        }
    }

    /// <summary>
    /// Taps on goods that are not owned exchange-stamp goods are ignored with no sound. Otherwise
    /// the ID is stored before listeners are notified, so they can read LastSelectedFurnitureID.
    /// </summary>
    void OnSelected (int furniture_id) {
        if (!IsOwnedIdolGoods(furniture_id))
            return;
        LastSelectedFurnitureID = furniture_id;
        NotifyUIEvent(UI_EVENT.TAP_TAB_IDOL_GOODS_MENU_ITEM);
        Sound.PlaySe("SE_SYS_TOUCH");
    }

    /// <summary>
    /// Expects a child named "BtnSort" with a PackedSprite. Its animation shows the current
    /// SortType.
    /// </summary>
    protected void ButtonSetting ()
    {
        PackedSprite SortButton     = transform.FindChild("BtnSort").gameObject.GetComponent<PackedSprite>();
        SortButton.PlayAnim(GetSortAnimName(SortType));
    }

    /// <summary>
    /// Rereads the saved sort choice, updates the button and rebuilds the current tab. ResetTab
    /// rebuilds even though the tab is unchanged.
    /// </summary>
    public override void ChangeSortType ()
    {
        SortType = (MenuLayoutSortSelectView.SORT_TYPE)UserData.GetIdolGoodsSortType();
        ButtonSetting();
        ResetTab();
    }

    /// <summary>
    /// Runs its one-time setup on the first call. The page arrays get one slot per TABS entry, with
    /// the page total set to 1 and the current page restored from the bookmark. m_bookmark must
    /// already be set.
    /// </summary>
    void ShowFunc (Menu.CATEGORY tab, bool only_tabs) {
        if (!m_isInitialized) {
            m_arnAllPageNum     = new int[(int)TABS.NUM];
            m_arnCurrentPageNum = new int[(int)TABS.NUM];
            for (int i = 0; i < (int)TABS.NUM; i++) {
                // Starting every page total at 1 keeps the modulo in PageSwitchNext and
                // PageSwitchPrev from dividing by zero.
                m_arnAllPageNum[i] = 1;
                int nCurrentPageNum = 0;
                if (m_bookmark.m_dicCurrentPageNums.TryGetValue(i, out nCurrentPageNum)) {
                    m_arnCurrentPageNum[i] = nCurrentPageNum;
                } else {
                    m_arnCurrentPageNum[i] = 0;
                }
            }
            SortType = (MenuLayoutSortSelectView.SORT_TYPE)UserData.GetIdolGoodsSortType();
            ButtonSetting();
            m_isInitialized = true;
        }
        // The tab buttons are added only once. Later shows just activate the chosen tab button.
        if (!m_isSetup) {
            SetupTabMenu(only_tabs, tab, this.TabMenuListener, null);
        } else {
            m_tabMenu.ActivateTab(tab);
        }

        // Activated before SetTab, so coroutines started while the list is filled can run.
        gameObject.SetActive(true);
        SetTab(tab);
    }

    /// <summary>
    /// Returns at once if the view is already inactive, so a second hide neither saves state again
    /// nor sends CLOSE twice.
    /// </summary>
    public void HideFunc () {
        if (!gameObject.activeInHierarchy)
            return;

        // Saves the tab, the scroll position under (tab, current page) and the tab's current page
        // number. This lets the next ShowFunc and SetTabFunc restore them.
        if (m_currentTab != Menu.CATEGORY.NONE && m_helper != null && m_bookmark != null) {
            m_bookmark.category = m_currentTab;

            int nPageIndex = TabToIndex(m_currentTab);
            m_bookmark.positions[m_currentTab, m_arnCurrentPageNum[nPageIndex]] = m_helper.LastPos();

            // Updates an existing page entry, or creates the dictionary and adds one. Calling Add
            // alone would throw once the key exists.
            if (m_bookmark.m_dicCurrentPageNums != null && m_bookmark.m_dicCurrentPageNums.ContainsKey(nPageIndex)) {
                m_bookmark.m_dicCurrentPageNums[nPageIndex] = m_arnCurrentPageNum[nPageIndex];
            } else {
                if (m_bookmark.m_dicCurrentPageNums == null) {
                    m_bookmark.m_dicCurrentPageNums = new Dictionary<int, int>();
                }
                m_bookmark.m_dicCurrentPageNums.Add(nPageIndex, m_arnCurrentPageNum[nPageIndex]);
            }
        }

        // The helper is disposed only after its last position has been read above.
        if (m_helper != null) {
            m_helper.Dispose();
            m_helper = null;
        }

        gameObject.SetActive(false);
        NotifyUIEvent(UI_EVENT.CLOSE);
    }

    /// <summary>
    /// Switches the list for the seven tab events. It then forwards every event it receives, tab or
    /// not, to this view's own listeners.
    /// </summary>
    void TabMenuListener (System.Object sender, UI_EVENT ui_event, System.Object arg) {
        switch (ui_event) {
        case UI_EVENT.TAP_TAB_IDOL_GOODS_OTOWA:   SetTab(Menu.CATEGORY.IDOL_GOODS_OTOWA); break;
        case UI_EVENT.TAP_TAB_IDOL_GOODS_KIRISHIMA:  SetTab(Menu.CATEGORY.IDOL_GOODS_KIRISHIMA); break;
        case UI_EVENT.TAP_TAB_IDOL_GOODS_TSUJI:  SetTab(Menu.CATEGORY.IDOL_GOODS_TSUJI); break;
        case UI_EVENT.TAP_TAB_IDOL_GOODS_FUWA:  SetTab(Menu.CATEGORY.IDOL_GOODS_FUWA); break;
        case UI_EVENT.TAP_TAB_IDOL_GOODS_DATE:  SetTab(Menu.CATEGORY.IDOL_GOODS_DATE); break;
        case UI_EVENT.TAP_TAB_IDOL_GOODS_KANZAKI:  SetTab(Menu.CATEGORY.IDOL_GOODS_KANZAKI); break;
        case UI_EVENT.TAP_TAB_IDOL_GOODS_ALL:  SetTab(Menu.CATEGORY.IDOL_GOODS_ALL); break;
        default: break;
        }
        NotifyUIEvent(ui_event);
    }

    /// <summary>
    /// The tab menu is instantiated and parented to the anchor only the first time, with identity
    /// local transform. This view's own x is set to m_init_pos (-795) at that moment.
    /// </summary>
    void SetupTabMenu (bool only_tabs, Menu.CATEGORY tab, UIHandler handler, System.Object arg) {
        if (m_tabMenu == null) {
            var tabMenu = Instantiate(m_prefabTabMenuWithPageSwitchButton) as GameObject;
            tabMenu.transform.parent = m_anchorTabMenu.transform;
            tabMenu.transform.localPosition = UnityEngine.Vector3.zero;
            tabMenu.transform.localRotation = UnityEngine.Quaternion.identity;
            tabMenu.transform.localScale = UnityEngine.Vector3.one;
            m_tabMenu = tabMenu.GetComponent<TabMenuWithPageSwitchButton>();
            m_list = m_tabMenu.ScrollList;

            transform.localPosition = new UnityEngine.Vector3(m_init_pos, transform.localPosition.y, transform.localPosition.z);
        }

        SetTitle(m_type);

        // Adds the seven tabs in TABS order. When only_tabs is true, none is created active.
        m_tabMenu.AddTab(Menu.CATEGORY.IDOL_GOODS_OTOWA,  !only_tabs && tab == Menu.CATEGORY.IDOL_GOODS_OTOWA,  2f);
        m_tabMenu.AddTab(Menu.CATEGORY.IDOL_GOODS_KIRISHIMA, !only_tabs && tab == Menu.CATEGORY.IDOL_GOODS_KIRISHIMA, 2f);
        m_tabMenu.AddTab(Menu.CATEGORY.IDOL_GOODS_TSUJI, !only_tabs && tab == Menu.CATEGORY.IDOL_GOODS_TSUJI, 2f);
        m_tabMenu.AddTab(Menu.CATEGORY.IDOL_GOODS_FUWA, !only_tabs && tab == Menu.CATEGORY.IDOL_GOODS_FUWA, 2f);
        m_tabMenu.AddTab(Menu.CATEGORY.IDOL_GOODS_DATE, !only_tabs && tab == Menu.CATEGORY.IDOL_GOODS_DATE, 2f);
        m_tabMenu.AddTab(Menu.CATEGORY.IDOL_GOODS_KANZAKI, !only_tabs && tab == Menu.CATEGORY.IDOL_GOODS_KANZAKI, 2f);
        m_tabMenu.AddTab(Menu.CATEGORY.IDOL_GOODS_ALL, !only_tabs && tab == Menu.CATEGORY.IDOL_GOODS_ALL, 2f);

        // Once m_isSetup is true, ShowFunc never calls this again, so the tabs are never added
        // twice.
        m_tabMenu.SetHandler(handler, arg);
        m_isSetup = true;
    }

    /// <summary>
    /// Forces a rebuild of the current tab. Unlike SetTab, it does not refresh the empty-list
    /// message.
    /// </summary>
    void ResetTab () {
        SetTabFunc(m_currentTab);
    }

    /// <summary>
    /// Switching to the tab already shown does not rebuild the list while it still exists. The
    /// empty-list message is still refreshed from the last count.
    /// </summary>
    void SetTab (Menu.CATEGORY tab) {
        // A missing helper also forces a rebuild, for example after HideFunc disposed it while
        // m_currentTab kept its value.
        if (m_currentTab != tab || m_helper == null)
            SetTabFunc(tab);

        if (m_itemNum == 0) {
            m_tabMenu.ShowButlerMessage(TextResource.GetText(7u));
        } else {
            m_tabMenu.HideButlerMessage();
        }
    }

    /// <summary>
    /// Saves the outgoing tab's scroll position and page before switching. It then rebuilds the
    /// helper at the new tab's saved position for its current page, and fills it through SetList.
    /// </summary>
    void SetTabFunc (Menu.CATEGORY tab) {
        if (m_currentTab != Menu.CATEGORY.NONE && m_helper != null) {
            int nPageIndex = TabToIndex(m_currentTab);
            m_bookmark.positions[m_currentTab, m_arnCurrentPageNum[nPageIndex]] = m_helper.LastPos();

            if (m_bookmark.m_dicCurrentPageNums != null && m_bookmark.m_dicCurrentPageNums.ContainsKey(nPageIndex)) {
                m_bookmark.m_dicCurrentPageNums[nPageIndex] = m_arnCurrentPageNum[nPageIndex];
            } else {
                if (m_bookmark.m_dicCurrentPageNums == null) {
                    m_bookmark.m_dicCurrentPageNums = new Dictionary<int, int>();
                }
                m_bookmark.m_dicCurrentPageNums.Add(nPageIndex, m_arnCurrentPageNum[nPageIndex]);
            }
        }

        m_currentTab = tab;

        // Stops any image loads still running for the old items before their helper is disposed.
        StopAllCoroutines();

        if (m_helper != null) {
            m_helper.Dispose();
            m_helper = null;
        }

        // The new helper starts at the bookmarked position for (tab, current page) and is given
        // the page size of 8 and the item width of 420.
        m_helper = new ScrollMenuHelper2(
            m_prefabItemWithSupportParam,
            MenuItemCache.KEY.IDOL_GOODS,
            m_list,
            m_bookmark.positions[m_currentTab, m_arnCurrentPageNum[TabToIndex(m_currentTab)]],
            ITEM_NUM_IN_PAGE,
            FURNITURE_ITEM_WIDTH,
            156f);
        // These handlers tie the helper to this view. AllocItem loads an image, ReleaseItem frees
        // it, and CreateItem fills an item from its FurnitureInfo.
        m_helper.SetAllocHandler(this.AllocItem);
        m_helper.SetReleaseHandler(this.ReleaseItem);
        m_helper.SetDelayCreateItem(this.CreateItem);

        SetList();
    }

    /// <summary>
    /// With no furniture list, or no owned goods in the tab, the page buttons are hidden and the
    /// list stays empty.
    /// </summary>
    void SetList () {
        Restaurant.FurnitureInfo[] infos = RestaurantWork.Instance.GetFurnitureInfoList();
        if (infos == null) {
            m_tabMenu.HidePageSwitchButton();
            return;
        }

        // An item is kept only when its idol flags belong to the current tab and it is an owned
        // exchange-stamp good.
        var infos_in_tab = infos.Where(info => this.IsInTab(info.idol_element, this.m_currentTab)).Where(info => IsOwnedIdolGoods(info.id));

        m_itemNum = infos_in_tab.Count();
        if (m_itemNum <= 0) {
            m_tabMenu.HidePageSwitchButton();
            return;
        }

        // OrderBy is a stable sort, so items the comparer ranks equal keep their order from the
        // furniture list.
        switch (SortType) {
            // ソート順「デフォルト」
            case MenuLayoutSortSelectView.SORT_TYPE.DEFAULT:
                infos_in_tab = infos_in_tab.OrderBy((info) => info, new CompareByDefault());
                break;
            // ソート順「入手順」
            case MenuLayoutSortSelectView.SORT_TYPE.GET_TIME:
                infos_in_tab = infos_in_tab.OrderBy((info) => info, new CompareByGetTime());
                break;
            // ソート順「所持数順」
            case MenuLayoutSortSelectView.SORT_TYPE.POSSESION_NUM:
                infos_in_tab = infos_in_tab.OrderBy((info) => info, new CompareByPossesionNum());
                break;
            // ソート順「レアリティ順」
            case MenuLayoutSortSelectView.SORT_TYPE.RARITY:
                infos_in_tab = infos_in_tab.OrderBy((info) => info, new IdolGoodsCompareByRarity());
                break;
            // ソート順「ジャンル順」
            case MenuLayoutSortSelectView.SORT_TYPE.GENRE:
                infos_in_tab = infos_in_tab.OrderBy((info) => info, new CompareByGenre());
                break;
            default:
                DebugUtil.LogWarning("Unknown Sort Type");
                infos_in_tab = infos_in_tab.OrderBy((info) => info, new CompareByDefault());
                break;
        }
        // Up to PAGE_BREAK_THRESHORD (30) items are shown on one page with no page buttons. Larger
        // sets are split into pages of 30.
        if (m_itemNum <= PAGE_BREAK_THRESHORD) {
            m_tabMenu.HidePageSwitchButton();
            foreach (var info in infos_in_tab) {
                m_helper.DelayAddItem(info, FURNITURE_ITEM_WIDTH, 156f);
            }
            m_helper.RepositionItems();
        } else {
            int nPageIndex = TabToIndex(m_currentTab);
            m_tabMenu.ShowPageSwitchButton(FURNITURE_ITEM_WIDTH, PageSwitchButtonListener);
            m_tabPageInfos = new List<List<Restaurant.FurnitureInfo>>();
            List<Restaurant.FurnitureInfo> lsitTabPageInfos = new List<Restaurant.FurnitureInfo>();
            // Fills pages of 30 in sorted order. For example, 65 items give pages of 30, 30 and 5,
            // and the label reads "1/3".
            foreach (var info in infos_in_tab) {
                if (lsitTabPageInfos.Count < PAGE_BREAK_THRESHORD) {
                    lsitTabPageInfos.Add(info);
                } else {
                    m_tabPageInfos.Add(lsitTabPageInfos);
                    lsitTabPageInfos = new List<Restaurant.FurnitureInfo>();
                    lsitTabPageInfos.Add(info);
                }
            }
            if (lsitTabPageInfos.Count > 0) {
                m_tabPageInfos.Add(lsitTabPageInfos);
            }
            m_arnAllPageNum[nPageIndex] = m_tabPageInfos.Count;
            // A page number saved when the tab had more items may now be past the end, so it falls
            // back to the first page.
            if (m_arnCurrentPageNum[nPageIndex] >= m_tabPageInfos.Count) {
                m_arnCurrentPageNum[nPageIndex] = 0;
            }

            m_tabMenu.SetPageNum(string.Empty + (m_arnCurrentPageNum[nPageIndex] + 1) + "/" + m_arnAllPageNum[nPageIndex]);

            foreach (var info in m_tabPageInfos[m_arnCurrentPageNum[nPageIndex]]) {
                m_helper.DelayAddItem(info, FURNITURE_ITEM_WIDTH, 156f);
            }
            m_helper.RepositionItems();
        }
    }


    /// <summary>
    /// Idol tabs match only goods whose flags equal exactly that idol's single bit. ALL takes goods
    /// with no bit or with two or more, so a good with one idol bit never appears under ALL.
    /// </summary>
    bool IsInTab (int idol_element, Menu.CATEGORY tab) {
        switch (tab) {
        case Menu.CATEGORY.IDOL_GOODS_OTOWA:    return BitEqual(idol_element, (int)IDOL_ATTRIBUTE.OTOWA);
        case Menu.CATEGORY.IDOL_GOODS_KIRISHIMA:   return BitEqual(idol_element, (int)IDOL_ATTRIBUTE.KIRISHIMA);
        case Menu.CATEGORY.IDOL_GOODS_TSUJI:   return BitEqual(idol_element, (int)IDOL_ATTRIBUTE.TSUJI);
        case Menu.CATEGORY.IDOL_GOODS_FUWA:   return BitEqual(idol_element, (int)IDOL_ATTRIBUTE.FUWA);
        case Menu.CATEGORY.IDOL_GOODS_DATE:   return BitEqual(idol_element, (int)IDOL_ATTRIBUTE.DATE);
        case Menu.CATEGORY.IDOL_GOODS_KANZAKI:   return BitEqual(idol_element, (int)IDOL_ATTRIBUTE.KANZAKI);
        case Menu.CATEGORY.IDOL_GOODS_ALL: {
            int bit_count = BitCount(idol_element);
            return (bit_count == 0 || bit_count > 1);
        }
        default:
            DebugUtil.LogWarning("MenuIdolGoodsView: unsupported tab -> " + tab);
            return false;
        }
    }

    /// <summary>
    /// Returns true only when bit_flag has exactly the one bit at position shift set. For example,
    /// shift 2 matches 4 but not 5 or 6.
    /// </summary>
    bool BitEqual (int bit_flag, int shift) {
        int comp = 1 << shift;
        return bit_flag == comp;
    }

    /// <summary>
    /// Counts set bits by summing neighbouring 1-, 2-, 4-, 8- and 16-bit groups in parallel. For
    /// example, 11 (binary 1011) becomes 0110 after the first step (pair sums 1 and 2) and then
    /// 0011, which is 3.
    /// </summary>
    int BitCount (int bit_flag) {
        int x = bit_flag;
        x = (x & 0x55555555) + ((x >> 1) & 0x55555555);
        x = (x & 0x33333333) + ((x >> 2) & 0x33333333);
        x = (x & 0x0F0F0F0F) + ((x >> 4) & 0x0F0F0F0F);
        x = (x & 0x00FF00FF) + ((x >> 8) & 0x00FF00FF);
        // Running the 8-bit step a second time leaves the value as it is, because each 16-bit half
        // already holds a count no larger than 16.
        x = (x & 0x00FF00FF) + ((x >> 8) & 0x00FF00FF);
        x = (x & 0x0000FFFF) + ((x >> 16) & 0x0000FFFF);
        return x;
    }

    /// <summary>
    /// A good counts as owned only when at least one is held and its exchange type is
    /// EXCHANGE_STAMP.
    /// </summary>
    static bool IsOwnedIdolGoods (int furniture_id) {
        Restaurant.FurnitureData data = RestaurantWork.Instance.GetFurnitureData(furniture_id);
        Restaurant.FurnitureInfo info = RestaurantWork.Instance.GetFurnitureInfo(furniture_id);
        return (data.num >  0 && info.exchange_type == Restaurant.FURNITURE_EXCHANGE_TYPE.EXCHANGE_STAMP);
    }

    /// <summary>
    /// Tells whether unit_num more copies can be exchanged. Infinite goods qualify only while none
    /// are placed. Others need spare copies, meaning held minus placed, of at least unit_num.
    /// </summary>
    static bool IsExchangeable (int furniture_id, int unit_num) {
        Restaurant.FurnitureData data = RestaurantWork.Instance.GetFurnitureData(furniture_id);
        Restaurant.FurnitureInfo info = RestaurantWork.Instance.GetFurnitureInfo(furniture_id);
        var num_equipped = RestaurantManager.Instance.GetNumFurniture(furniture_id);

        // A unit count of 0 is never exchangeable.
        if (unit_num == 0) {
            return false;
        }

        if( info.infinity ) {
            return num_equipped <= 0;
        }

        // For example, 5 held and 2 placed leave 3 spare, so unit_num 3 passes and unit_num 4
        // fails.
        if( data.num > num_equipped ) {
            var num_additional = (int)data.num - (int)num_equipped;
            return num_additional >= unit_num;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Delayed creation callback for the helper. A param that is not a FurnitureInfo yields null
    /// and the item is left untouched.
    /// </summary>
    IUIListObject CreateItem( object param, IUIListObject item ) {
        var info = param as Restaurant.FurnitureInfo;

        if(info == null) {
            return null;
        }

        SetupIdolGoodsItem(info, item);
        return item;
    }

    void SetupIdolGoodsItem( Restaurant.FurnitureInfo info, IUIListObject item ) {
        // A small negative z places the item just in front of its parent.
        item.transform.localPosition = new Vector3(0f, 0f, -0.01f);
        item.transform.localRotation = Quaternion.identity;

        var value = item.gameObject.GetComponentInChildren<IdolGoodsInfo>();
        var container = item.gameObject.GetComponentInChildren<UIListItemContainer>();

        // The loader is stored at index 0 and the attacher at index 1. AllocItem's coroutine and
        // ReleaseItem read them back by these positions.
        container.Data = new object[] {
            new TextureLoader(ResourceMgr, info.ui_tex_id),
            new TextureAttacher(value.Image)
        };


        Restaurant.FurnitureData data_furniture = RestaurantWork.Instance.GetFurnitureData(info.id);

        var param = new IdolGoodsInfo.Param();

        // The closure captures this item's ID, so tapping it reports that good to OnSelected.
        param.handler   = (obj) => OnSelected(info.id);
        param.name      = TextResource.GetFurnitureName(info.id);
        param.text      = TextResource.GetFurnitureDescription(info.id);
        param.num       = (int)data_furniture.num;
        param.num_visible   = true;
        param.rarity    = RestaurantWork.Instance.GetRarity((int)Live.TYPE.IDOL_GOODS, info.id);
        param.rate      = (int)RestaurantWork.Instance.GetExchangeCost(param.rarity);
        // The exchange cost is shown only in exchange mode.
        param.rate_visible  = (m_type == TYPE.EXCHANGE);
        param.unit_num   = (int)RestaurantWork.Instance.GetExchangeRate(param.rarity);
        param.idol_flag = info.idol_element;
        param.m_arnIdolSupportPointInfo = info.m_arnSupportParams;
        param.m_delIsShowSupportInfo = this.IsShowSupportInfo;


        // In exchange mode, goods that IsExchangeable rejects are masked. In layout mode, nothing
        // is masked.
        if( m_type == TYPE.EXCHANGE ) {
            param.mask = !IsExchangeable(info.id, param.unit_num);
        } else {
            param.mask = false;
        }

        value.Set(param);
    }

    /// <summary>
    /// Image loading runs as a coroutine on this view. StopAllCoroutines in SetTabFunc and the page
    /// switches therefore cancels loads that are still pending.
    /// </summary>
    void AllocItem( IUIListObject item ) {
        StartCoroutine(LoadAndAttachImage(item));
    }

    /// <summary>
    /// Detaches the texture before unloading it, so the item does not keep showing a texture that
    /// has been released.
    /// </summary>
    void ReleaseItem( IUIListObject item ) {
        var dat = item.Data as object[];
        var loader = dat[0] as TextureLoader;
        var attacher = dat[1] as TextureAttacher;

        attacher.Detach();
        loader.Unload();
    }

    /// <summary>
    /// Starts the load, checks once per frame until it is done, then attaches the texture at the
    /// default icon size.
    /// </summary>
    IEnumerator LoadAndAttachImage( IUIListObject item ) {
        var dat = item.Data as object[];
        var loader = dat[0] as TextureLoader;
        var attacher = dat[1] as TextureAttacher;

        loader.Load();
        while( !loader.IsDone )
            yield return 0;

        attacher.Attach(loader.Tex, UIParams.DefaultIconSize, false);
    }

    /// <summary>
    /// Only the next and previous events are handled. Any other event is ignored.
    /// </summary>
    void PageSwitchButtonListener (UI_EVENT ui_event) {
        switch (ui_event) {
        case UI_EVENT.TAP_NEXT:
            PageSwitchNext();
            break;
        case UI_EVENT.TAP_PREV:
            PageSwitchPrev();
            break;
        }
    }

    /// <summary>
    /// Saves the current page's scroll position and page number, moves to the next page and wraps
    /// from the last page back to the first. For example, page index 2 of 3 becomes (2 + 1) % 3 =
    /// 0. The page is then rebuilt from m_tabPageInfos.
    /// </summary>
    void PageSwitchNext () {
        int nPageIndex = TabToIndex(m_currentTab);
        if (m_currentTab != Menu.CATEGORY.NONE && m_helper != null) {
            m_bookmark.positions[m_currentTab, m_arnCurrentPageNum[nPageIndex]] = m_helper.LastPos();
            if (m_bookmark.m_dicCurrentPageNums != null && m_bookmark.m_dicCurrentPageNums.ContainsKey(nPageIndex)) {
                m_bookmark.m_dicCurrentPageNums[nPageIndex] = m_arnCurrentPageNum[nPageIndex];
            } else {
                if (m_bookmark.m_dicCurrentPageNums == null) {
                    m_bookmark.m_dicCurrentPageNums = new Dictionary<int, int>();
                }
                m_bookmark.m_dicCurrentPageNums.Add(nPageIndex, m_arnCurrentPageNum[nPageIndex]);
            }
        }

        // Depends on m_tabPageInfos and m_arnAllPageNum from the last SetList of this tab. The
        // buttons that call this are shown only when that SetList split the goods into pages.
        m_arnCurrentPageNum[nPageIndex] = (m_arnCurrentPageNum[nPageIndex] + 1) % m_arnAllPageNum[nPageIndex];

        StopAllCoroutines();

        if (m_helper != null) {
            m_helper.Dispose();
            m_helper = null;
        }

        // Same helper setup as SetTabFunc, but restored at the new page's saved position.
        m_helper = new ScrollMenuHelper2(
            m_prefabItemWithSupportParam,
            MenuItemCache.KEY.IDOL_GOODS,
            m_list,
            m_bookmark.positions[m_currentTab, m_arnCurrentPageNum[nPageIndex]],
            ITEM_NUM_IN_PAGE,
            FURNITURE_ITEM_WIDTH,
            156f);
        m_helper.SetAllocHandler(this.AllocItem);
        m_helper.SetReleaseHandler(this.ReleaseItem);
        m_helper.SetDelayCreateItem(this.CreateItem);

        m_tabMenu.SetPageNum(string.Empty + (m_arnCurrentPageNum[nPageIndex] + 1) + "/" + m_arnAllPageNum[nPageIndex]);

        foreach (var info in m_tabPageInfos[m_arnCurrentPageNum[nPageIndex]]) {
            m_helper.DelayAddItem(info, FURNITURE_ITEM_WIDTH, 156f);
        }
        m_helper.RepositionItems();
    }

    /// <summary>
    /// Mirror of PageSwitchNext that steps back one page and wraps from the first page to the last.
    /// </summary>
    void PageSwitchPrev () {
        int nPageIndex = TabToIndex(m_currentTab);
        if (m_currentTab != Menu.CATEGORY.NONE && m_helper != null) {
            m_bookmark.positions[m_currentTab, m_arnCurrentPageNum[nPageIndex]] = m_helper.LastPos();
            if (m_bookmark.m_dicCurrentPageNums != null && m_bookmark.m_dicCurrentPageNums.ContainsKey(nPageIndex)) {
                m_bookmark.m_dicCurrentPageNums[nPageIndex] = m_arnCurrentPageNum[nPageIndex];
            } else {
                if (m_bookmark.m_dicCurrentPageNums == null) {
                    m_bookmark.m_dicCurrentPageNums = new Dictionary<int, int>();
                }
                m_bookmark.m_dicCurrentPageNums.Add(nPageIndex, m_arnCurrentPageNum[nPageIndex]);
            }
        }

        // Adding the page total before the modulo keeps the index from going negative. For
        // example, page 0 of 3 becomes (0 - 1 + 3) % 3 = 2.
        m_arnCurrentPageNum[nPageIndex] = (m_arnCurrentPageNum[nPageIndex] - 1 + m_arnAllPageNum[nPageIndex]) % m_arnAllPageNum[nPageIndex];

        this.StopAllCoroutines();

        if (m_helper != null) {
            m_helper.Dispose();
            m_helper = null;
        }

        m_helper = new ScrollMenuHelper2(
            m_prefabItemWithSupportParam,
            MenuItemCache.KEY.IDOL_GOODS,
            m_list,
            m_bookmark.positions[m_currentTab, m_arnCurrentPageNum[nPageIndex]],
            ITEM_NUM_IN_PAGE,
            FURNITURE_ITEM_WIDTH,
            156f);
        m_helper.SetAllocHandler(this.AllocItem);
        m_helper.SetReleaseHandler(this.ReleaseItem);
        m_helper.SetDelayCreateItem(this.CreateItem);

        m_tabMenu.SetPageNum(string.Empty + (m_arnCurrentPageNum[nPageIndex] + 1) + "/" + m_arnAllPageNum[nPageIndex]);

        foreach (var info in m_tabPageInfos[m_arnCurrentPageNum[nPageIndex]]) {
            m_helper.DelayAddItem(info, FURNITURE_ITEM_WIDTH, 156f);
        }
        m_helper.RepositionItems();
    }
    #endregion INTONAL_METHODS

    # region FIELDS
    /// <summary>
    /// Page size passed to each ScrollMenuHelper2.
    /// </summary>
    const int ITEM_NUM_IN_PAGE = 8;
    const float FURNITURE_ITEM_WIDTH = 420f;
    /// <summary>
    /// Most items one page holds. SetList also uses it as the size above which the list is split
    /// into pages.
    /// </summary>
    const int PAGE_BREAK_THRESHORD = 30;

    /// <summary>
    /// Local x set on this view when the tab menu is first created.
    /// </summary>
    private readonly float m_init_pos = -795f;
    /// <summary>
    /// How far left of the Left anchor the panel's back transition starts, as used in ShowTab.
    /// </summary>
    private readonly float m_tab_pos = 236f;

    /// <summary>
    /// Index order of the per-tab page arrays. NUM (7) is their length, not a tab.
    /// </summary>
    enum TABS {
        OTOWA = 0,
        KIRISHIMA = 1,
        TSUJI = 2,
        FUWA = 3,
        DATE = 4,
        KANZAKI = 5,
        ALL = 6,
        NUM = 7,
    }


    TabMenuWithPageSwitchButton  m_tabMenu;
    UIScrollList    m_list;
    UIPanel         m_panel;

    TYPE m_type;

    bool m_isSetup = false;
    ScrollMenuHelper2 m_helper = null;
    UnityEngine.Transform m_left = null;
    int m_itemNum = 0;
    Menu.CATEGORY m_currentTab = Menu.CATEGORY.NONE;
    /// <summary>
    /// Pages built by the last paginated SetList for the current tab. The page switch methods read
    /// them.
    /// </summary>
    List<List<Restaurant.FurnitureInfo>> m_tabPageInfos = null;
    /// <summary>
    /// Page count and current page for each tab, indexed by TABS. They are created once in
    /// ShowFunc.
    /// </summary>
    int[] m_arnAllPageNum = null;
    int[] m_arnCurrentPageNum = null;
    bool m_isInitialized = false;
    

    Bookmark m_bookmark = null;

    public enum TYPE {
        LAYOUT,
        EXCHANGE,
    }

    /// <summary>
    /// State kept by GameWork across shows: the last tab (OTOWA by default), the scroll position
    /// for each tab and page, and the current page for each TABS index.
    /// </summary>
    class Bookmark {
        public Menu.CATEGORY category = Menu.CATEGORY.IDOL_GOODS_OTOWA;
        public Menu.ListPositionsWithPage<Menu.CATEGORY> positions = new Menu.ListPositionsWithPage<Menu.CATEGORY>();
        public Dictionary<int, int> m_dicCurrentPageNums = new Dictionary<int, int>();
    }

    /// <summary>
    /// Orders goods from highest to lowest rarity. Equal rarity returns 0, so the stable OrderBy
    /// keeps their earlier order.
    /// </summary>
    protected class IdolGoodsCompareByRarity : IComparer<Restaurant.FurnitureInfo>
    {
        public virtual int Compare ( Restaurant.FurnitureInfo infoA, Restaurant.FurnitureInfo infoB )
        {
            int rarityA = RestaurantWork.Instance.GetRarity((int)Live.TYPE.IDOL_GOODS, infoA.id);
            int rarityB = RestaurantWork.Instance.GetRarity((int)Live.TYPE.IDOL_GOODS, infoB.id);

            if (rarityA > rarityB)
                return -1;
            else if(rarityA < rarityB)
                return 1;
            else
                return 0;
        }
    }
    # endregion FIELDS
}
