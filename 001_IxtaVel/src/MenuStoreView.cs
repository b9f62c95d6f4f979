/*
 * Shows the shop as a tab menu with three tabs, each listing the shop items whose genre matches
 * that tab. Show restores the last tab from a Bookmark stored in GameWork under Menu.TYPE.STORE.
 * SetTab then rebuilds the scroll list through a ScrollMenuHelper: CreateItem is registered to
 * build rows from the queued items, and AllocItem and ReleaseItem load and free each row's
 * thumbnail. Each tab's scroll position is saved into the bookmark when switching tabs or hiding,
 * so a tab resumes where it was left. Tapping a row records LastSelectedShopItemID and raises
 * TAP_STORE_MENU_ITEM; rows not on sale get a lock overlay that toggles a balloon explaining why.
 */
using UnityEngine;
using PublicInfo = ShopItem;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MenuStoreView : ViewBase
{
	/// <summary>
	/// Stored in GameWork rather than in this view, so the chosen tab and the per-tab scroll
	/// positions outlive a hide and show. Clear returns it to the potion tab with no saved
	/// positions.
	/// </summary>
	private class Bookmark
	{
		public Menu.CATEGORY category = Menu.CATEGORY.ITEM_POTION;
		public Menu.ListPositions<Menu.CATEGORY> positions = new Menu.ListPositions<Menu.CATEGORY>();

		public void Clear()
		{
			category = Menu.CATEGORY.ITEM_POTION;
			positions = new Menu.ListPositions<Menu.CATEGORY>();
		}
	}

	// テキストID.
	const uint TEXT_ID_SHOP_NO_SALE_TIME	= 393217u;
	const uint TEXT_ID_SHOP_NO_STOCK		= 393218u;
	const uint TEXT_ID_SHOP_NO_LIMIT		= 393219u;

	/// <summary>
	/// Set before the UI event is raised, so listeners of TAP_STORE_MENU_ITEM can read which item
	/// was tapped.
	/// </summary>
	public uint LastSelectedShopItemID { get; private set; }
	
	[SerializeField] Object m_prefabItem = null;
    [SerializeField] Object m_prefabMsg  = null;
    [SerializeField] Object m_prefabTabMenu = null;
    [SerializeField] Object m_prefabLock = null;

    [SerializeField] GameObject m_anchorTabMenu = null;

	Bookmark m_bookmark = null;
	TabMenu m_tabMenu = null;
	UIScrollList m_list = null;
	ScrollMenuHelper m_helper = null;
	GameObject m_msgObj = null;
	/// <summary>
	/// NONE means no tab list is built; it keeps HideFunc and SetTabFunc from saving a position for
	/// a tab that doesn't exist.
	/// </summary>
	Menu.CATEGORY m_currentTab = Menu.CATEGORY.NONE;
	/// <summary>
	/// Item count of the current tab, written by SetList and read by SetTab to decide whether the
	/// butler message is shown.
	/// </summary>
	int m_itemNum = 0;

	#region Public methods

	public void Show(bool reset_tab)
	{
		// A missing entry, or one that isn't a Bookmark, is replaced by a fresh Bookmark that is
		// stored back under the same key.
		m_bookmark = GameWork.Bookmark(Menu.TYPE.STORE) as Bookmark;
		if (m_bookmark == null) {
			m_bookmark = new Bookmark();
			GameWork.SetBookmark(Menu.TYPE.STORE, m_bookmark);
		}
		if (reset_tab) {
			m_bookmark.category = Menu.CATEGORY.ITEM_POTION;
		}
		// When reset_tab is false, the tab open at the last hide is restored.
		m_currentTab = m_bookmark.category;

		ShowFunc();
		// ShowFunc creates the tab menu on first use, so it normally exists by this point.
		if (m_tabMenu != null) {
			m_tabMenu.SetBaseColor(MenuParams.MenuBaseColorStore);
		}
	}

	public void Hide()
	{
		HideFunc();
		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	#endregion

	void Update()
	{
		if (m_helper != null) {
			// Drives the helper once per frame while it exists; it is null between HideFunc and
			// the next SetTab.
			m_helper.Update();
		}
	}

	#region Input handlers

	void OnSelected(uint shop_item_id)
	{
		Sound.PlaySe("SE_SYS_TOUCH", 0f);

		LastSelectedShopItemID = shop_item_id;
		NotifyUIEvent(UI_EVENT.TAP_STORE_MENU_ITEM);
	}

	void OnTappedSwitchToItem()
	{
		Sound.PlaySe("SE_SYS_TOUCH", 0f);

		NotifyUIEvent(UI_EVENT.TAP_SWITCH_TO_ITEM);
	}

	#endregion
	
	#region Show / Hide functions

	void ShowFunc()
	{
		gameObject.SetActive(true);
        // Runs while m_currentTab still holds the bookmarked tab, so AddTab marks that tab as
        // selected.
        SetupTabMenu(new UIHandler(TabMenuListener), null);
		var tmp = m_currentTab;
		// Because the tab is now NONE, SetTabFunc also skips saving a scroll position for a list
		// that isn't built yet.
		m_currentTab = Menu.CATEGORY.NONE; // 必ずSetTabの中に入るように、現在のタブをクリア.
		SetTab(tmp);
	}

	void HideFunc()
	{
		// Hiding an inactive view does nothing here, though Hide still raises CLOSE.
		if (!gameObject.activeInHierarchy) return;

		if (m_currentTab != Menu.CATEGORY.NONE && m_helper != null) {
			m_bookmark.category = m_currentTab;
			// The tab and its last position are written to the bookmark before the helper that
			// knows the position is disposed.
			m_bookmark.positions[m_currentTab] = m_helper.LastPos();
		}
		if (m_helper != null) {
			m_helper.Dispose();
			m_helper = null;
		}
		if (m_list != null) {
			// The scroll position is clamped into 0–1 before the list is cleared.
			float pos = Mathf.Clamp01(m_list.ScrollPosition);
			m_list.ScrollListTo(pos);
			m_list.ClearList(true);
		}
		gameObject.SetActive(false);
	}

	#endregion

    #region TabMenu handlers

    /// <summary>
    /// Tab events switch the tab first, and then every event, matched or not, is passed on to this
    /// view's own listeners.
    /// </summary>
    void TabMenuListener(object sender, UI_EVENT ui_event, object arg)
    {
        switch (ui_event)
        {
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

    void SetupTabMenu(UIHandler handler, object arg)
    {
        if (m_tabMenu == null)
        {
			// The tab menu is built once and reused on later shows. Scrolling its list closes any
			// open sold-out balloon.
			var go = Instantiate(m_prefabTabMenu) as GameObject;
            go.transform.parent = m_anchorTabMenu.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            m_tabMenu = go.GetComponent<TabMenu>();
            m_list = m_tabMenu.ScrollList;
            m_list.SetScrollingDelegate(() => HideOpenRequirement());
        }

        // Tabs are rebuilt on every show, so only the current tab comes up marked as selected.
        m_tabMenu.ClearTabs();
        m_tabMenu.AddTab(Menu.CATEGORY.ITEM_POTION, m_currentTab == Menu.CATEGORY.ITEM_POTION);
        m_tabMenu.AddTab(Menu.CATEGORY.ITEM_ADS, m_currentTab == Menu.CATEGORY.ITEM_ADS);
        m_tabMenu.AddTab(Menu.CATEGORY.ITEM_ETC, m_currentTab == Menu.CATEGORY.ITEM_ETC);
        m_tabMenu.SetHandler(handler, arg);
    }
    #endregion
	#region Tab handlers

	void SetTab(Menu.CATEGORY tab)
	{
		SetTabFunc(tab);

		// Example: a tab with no items shows a butler message whose text depends on
		// GameWork.JewelUnusable(); any item count above zero hides it.
		if (m_itemNum == 0)
		{
			TextRes.TEXT_ID help_id = GameWork.JewelUnusable() ?
				(TextRes.TEXT_ID.BUTLER_SURVIVAL_NO_ITEM_AND_RICH) : (TextRes.TEXT_ID.BUTLER_NO_ITEM);
			m_tabMenu.ShowButlerMessage(TextResource.GetText((uint)help_id));
		}
		else
		{
			m_tabMenu.HideButlerMessage();
		}
	}

	void SetTabFunc(Menu.CATEGORY tab)
	{
		// Selecting the tab that is already shown keeps the list as it is, though SetTab still
		// refreshes the butler message.
		if (m_currentTab == tab) return;

		if (m_currentTab != Menu.CATEGORY.NONE && m_helper != null) {
			m_bookmark.positions[m_currentTab] = m_helper.LastPos();
		}
		
		m_currentTab = tab;
		
		// Stops thumbnail loads still pending from the old tab's rows before those rows are
		// cleared.
		StopAllCoroutines();
		
		if (m_helper != null) {
			m_helper.Dispose();
			m_helper = null;
		}
		m_list.ClearList(true);
		// The new helper starts from the scroll position the bookmark saved for this tab.
		m_helper = new ScrollMenuHelper(m_list, m_bookmark.positions[m_currentTab], 3, 8);
		m_helper.SetAllocHandler(new ScrollMenuHelper.ItemHandler(AllocItem));
		m_helper.SetReleaseHandler(new ScrollMenuHelper.ItemHandler(ReleaseItem));
		m_helper.SetDelayCreateItem(new ScrollMenuHelper.CreateItemHandler(CreateItem));
		
		m_tabMenu.SetTitle(tab);
		
		SetList();
	}
	#endregion

	void SetList()
	{
		var item_list = ItemWork.GetShopItemInfoList();
		// With no shop data, no rows are queued.
		if (item_list == null || item_list.Count() <= 0) {
			return;
		}

		// 今のヒューリスティックでは、タブはジャンルと1対1に対応させている.
		// 例えば「回復アイテム」タブならRECOVERY、のように.
		ShopItem.TAB genre = ShopItem.TAB.NONE;
		// Example: ITEM_ADS filters on PUBLICITY. A tab with no mapping logs a warning and adds
		// nothing.
		switch (m_currentTab) {
		case Menu.CATEGORY.ITEM_POTION:
			genre = ShopItem.TAB.RECOVERY;
			break;
		case Menu.CATEGORY.ITEM_ADS:
			genre = ShopItem.TAB.PUBLICITY;
			break;
		case Menu.CATEGORY.ITEM_ETC:
			genre = ShopItem.TAB.ETC;
			break;
		default:
			DebugUtil.LogWarning("MenuStoreView: unsupported tab -> " + m_currentTab);
			return;
		}

		// The Where is lazy: Count and the foreach each walk item_list, filtering it again.
		var filtered = item_list.Where((info) => info.tab == genre);
		m_itemNum = filtered.Count();
		if (m_itemNum <= 0) {
			return;
		}
		foreach (var item in filtered) {
			// Items are only queued here; the helper later turns each one into a row through
			// CreateItem.
			m_helper.DelayAddItem(item);
		}
	}

	IUIListObject CreateItem(object param)
	{
		// Receives the object queued by DelayAddItem. Anything that isn't an ItemInfo yields null
		// and no row.
		var item = param as ShopItem.ItemInfo;
		if (item == null) return null;
		
		GameObject obj = CreateShopItem(item);
		if (obj == null) {
			return null;
		}

		return obj.GetComponent(typeof(IUIListObject)) as IUIListObject;
	}

	GameObject CreateShopItem(ShopItem.ItemInfo info)
	{
		// ベースとなるプレハブの複製.
		GameObject obj = Instantiate(m_prefabItem, new Vector3(0.0f, 0.0f, -0.01f), Quaternion.identity) as GameObject;

		{ // アイテム画像.
			SimpleSprite thumbnailSimpleSprite = obj.transform.Find("Image").GetComponent<SimpleSprite>();
			UIListItemContainer container = obj.GetComponentInChildren<UIListItemContainer>();
			// The loader is at index 0 and the attacher at index 1; ReleaseItem and
			// LoadAndAttachImage read them by these positions.
			container.Data = new object[]
			{
				new TextureLoader(ResourceMgr, (int)info.tex_id),
				new TextureAttacher(thumbnailSimpleSprite),
			};
		}

		// アイテムボタン.
        UIButton item_btn = null;
		item_btn = obj.transform.FindChild("Base").GetComponent<UIButton>();
		// The delegate captures this row's info, so a tap reports its own item ID, and only on the
		// pointer event matching the button's whenToInvoke.
		item_btn.SetInputDelegate(delegate(ref POINTER_INFO ptr) {
			if (ptr.evt == item_btn.whenToInvoke) {
				OnSelected(info.id);
			}
		});

		{ // アイテム名.
			SpriteTextAdjuster name = obj.transform.FindChild("Name").GetComponent<SpriteTextAdjuster>();
			// A null name or annotation is shown as empty text instead.
			if (info.name == null) {
				name.Text = string.Empty;
			}
			else {
				name.Text = info.name;
			}
		}
		{ // 注釈.
			SpriteText exp = obj.transform.FindChild("Text").GetComponent<SpriteText>();
			if (info.exp == null) {
				exp.Text = string.Empty;
			}
			else {
				exp.Text = info.exp;
			}
		}
		{ // NEWアイコンは使わない.
			var newIcon = obj.transform.FindChild("NewIcon").gameObject;
			// DestroyImmediate removes the icons at once, before the row is handed to the list.
			DestroyImmediate(newIcon);
		}
		{ // おすすめアイコンも使わない.
			var recommendIcon = obj.transform.FindChild("RecommendIcon").gameObject;
			DestroyImmediate(recommendIcon);
		}
		CoinIcon coinIcon = obj.transform.FindChild("Price/CoinIcon").GetComponent<CoinIcon>();
		UINumber num = obj.transform.FindChild("Price/Num").GetComponent<UINumber>();
		{ // 値段.
			num.Value = (int)info.money;
			
			const float kGap = 2f;
			var item_icon_tr = coinIcon.transform;
			// Puts the coin icon to the left of the number. Example: a number at x 100 with width
			// 30 gives the icon x = 100 − 30 − 2 = 68.
			item_icon_tr.localPosition = new Vector3(num.transform.localPosition.x - num.Width - kGap, item_icon_tr.localPosition.y, item_icon_tr.localPosition.z);
		}
		{ // お金の種類.
			switch (info.type) {
			case PublicInfo.BUSINESS_TYPE.RICH:
				coinIcon.SetKind(CoinIcon.KIND.RICH);
				break;
			
			case PublicInfo.BUSINESS_TYPE.JEWEL:
				coinIcon.SetKind(CoinIcon.KIND.JEWEL);
				break;
			// A business type that is neither RICH nor JEWEL removes both the price and the coin
			// icon.
			default:
				DestroyImmediate(num.gameObject);
				DestroyImmediate(coinIcon.gameObject);
				break;
			}
		}

		// Every status other than SALE gets a lock overlay whose button shows why the item
		// cannot be bought.
		if (info.stats != PublicInfo.STATUS.SALE) {
			GameObject sell_state = Instantiate(m_prefabLock) as GameObject;
			GameObjectUtil.Attatch(sell_state, obj, true);
			UIButton btn = sell_state.GetComponentInChildren<UIButton>();
			// The delegate captures this row's lock button and info, so the balloon attaches to
			// that button and explains that item's status.
			btn.SetInputDelegate(delegate(ref POINTER_INFO ptr) {
				if (ptr.evt == btn.whenToInvoke) {
					ToggleOpenRequirement(btn.gameObject, info);
					Sound.PlaySe("SE_HEAD_UP", 0f);
				}
			});
		}

		return obj;
	}

	void ToggleOpenRequirement(GameObject prnt, PublicInfo.ItemInfo info)
	{
		// ふきだしが表示されてたらそれを消すのみ.
		if (prnt.transform.GetChildCount() > 1)
		{
			HideOpenRequirement();
			return;
		}

		// 表示する.
		ShowOpenRequirement(prnt, info);
	}

	// 売っていない理由(ふきだし)を表示.
	void ShowOpenRequirement(GameObject prnt, PublicInfo.ItemInfo info)
	{
		// Only one balloon exists at a time; opening one on another row first destroys the
		// previous one.
		HideOpenRequirement();

		// 売っていない理由(ふきだし).
		m_msgObj = Instantiate(m_prefabMsg) as GameObject;
		m_msgObj.name = "Pop";
		GameObjectUtil.Attatch(m_msgObj, prnt);

		// ふきだし内のテキストを変更.
		SpriteText sp = m_msgObj.GetComponentInChildren<SpriteText>();
		// Starts from the sale-time text, so an unknown status still shows that text after the
		// error is logged.
		uint text_id = TEXT_ID_SHOP_NO_SALE_TIME;
		switch (info.stats)
		{
		case PublicInfo.STATUS.NO_SALE_TIME:
			text_id = TEXT_ID_SHOP_NO_SALE_TIME;
			break;
		case PublicInfo.STATUS.NO_STOCK:
			text_id = TEXT_ID_SHOP_NO_STOCK;
			break;
		case PublicInfo.STATUS.LIMIT_COUNT:
			text_id = TEXT_ID_SHOP_NO_LIMIT;
			break;
		default:
			DebugUtil.LogError("Unknown shop item status -> " + info.stats);
			break;
		}
		sp.Text = TextResource.GetText(text_id);
	}

	// 売っていない理由(ふきだし)を消す.
	void HideOpenRequirement()
	{
		if (m_msgObj != null) {
			GameObject.Destroy(m_msgObj);
		}
		// Cleared whether or not a balloon existed, so the next toggle starts from a clean state.
		m_msgObj = null;
	}

	#region List delegates

	void AllocItem(IUIListObject item)
	{
		// Thumbnails load only once the helper allocates a row; the coroutine waits out the load.
		StartCoroutine(LoadAndAttachImage(item));
	}

	void ReleaseItem(IUIListObject item)
	{
		object[] dat = item.Data as object[];
		TextureLoader loader = dat[0] as TextureLoader;
		TextureAttacher attacher = dat[1] as TextureAttacher;
		// The texture is detached from the sprite before the loader unloads it.
		attacher.Detach();
		loader.Unload();
	}

	IEnumerator LoadAndAttachImage(IUIListObject item)
	{
		object[] dat = item.Data as object[];
		TextureLoader loader = dat[0] as TextureLoader;
		TextureAttacher attacher = dat[1] as TextureAttacher;

		loader.Load();
		while (!loader.IsDone) yield return 0;

		attacher.Attach(loader.Tex, UIParams.DefaultIconSize);
	}

	#endregion
}
