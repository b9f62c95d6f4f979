/*
 * Keeps at most one menu current plus a list of waiting entries, whose last element is the top.
 * Show<Type> builds a GameObject with the menu component and either opens it at once or, if a menu
 * is already current, appends it to the list; StackCurrentMenu moves the current entry onto the
 * list and hides it. Every menu reports through MenuEventHandler with its Entry as the argument.
 * Closing the current entry clears m_current, forwards the event to the caller's handler, and
 * queues OpenNext for the next Update. OpenNext reopens the top waiting entry with Show the first
 * time and with Resume after that. The queue is synchronized so that work can be added from
 * another thread and run in Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メニューの管理。表示中のメニューは一つで、StackCurrentMenuで表示中のものを隠して積むと、
/// 次に開いたメニューが閉じたときに積んだものが再表示される。表示中に別のメニューを開くと
/// 積まれて待ち（スタンバイ）になり、表示中のものが閉じたあとに開く。
/// </summary>
public class MenuManager : MonoBehaviour
{
	/// <summary>
	/// 開いた（または待っている）メニュー一つ分
	/// </summary>
	private class Entry
	{
		public Menu.TYPE type;
		public MenuBase menu;
		public object param;
		public Menu.Handler handler;
		public object arg;
		public bool shown;		// 一度表示したか（スタックから戻すときはResume）
	}

	private Entry m_current;
	private List<Entry> m_stack = new List<Entry>();	// 末尾が上
	private MenuItemCache m_itemCache;
	private Queue m_openQueue = Queue.Synchronized(new Queue());	// フレームで開くもの（System.Action）。通信の応答はワーカースレッドで来る

	/// <summary>
	/// メニューを表示中か。レイアウト編集のタブだけの表示（MenuLayout.TYPE.TABS）は数えない
	/// </summary>
	public bool IsVisible
	{
		get
		{
			if (m_current == null) {
				return false;
			}
			MenuLayout layout = m_current.menu as MenuLayout;
			// A MenuLayout that shows only its tabs counts as not visible, which also keeps
			// LateUpdate from passing the back key to it; any other current menu counts as
			// visible.
			return layout == null || layout.Type != MenuLayout.TYPE.TABS;
		}
	}

	/// <summary>
	/// 表示中か、待っているメニューがあるか
	/// </summary>
	public bool IsRunning
	{
		// Also true while only waiting entries exist, for example between a close and the queued
		// OpenNext running on the next Update.
		get { return m_current != null || m_stack.Count > 0; }
	}

	/// <summary>
	/// リスト項目の使い回し置き場
	/// </summary>
	public MenuItemCache ItemChache
	{
		get
		{
			if (m_itemCache == null) {
				// Created on first use and parented under this manager's transform.
				m_itemCache = new MenuItemCache(transform);
			}
			return m_itemCache;
		}
	}

	/// <summary>
	/// ギフトボックスを最後に更新した時刻（0で次に開くとき更新）
	/// </summary>
	public float LastUpdateTimeOfGiftBox { get; set; }

	/// <summary>
	/// 表示中のメニューを隠してスタックに積む。次に開いたメニューが閉じると再表示される
	/// </summary>
	public void StackCurrentMenu()
	{
		if (m_current == null) {
			return;
		}
		Entry entry = m_current;
		// m_current is cleared before Hide, so if the hidden menu then reports CLOSE,
		// MenuEventHandler finds its entry on the list and ignores it; the entry stays there until
		// OpenNext takes it.
		m_current = null;
		m_stack.Add(entry);
		entry.menu.Hide();
	}

	/// <summary>
	/// 表示中のメニューを閉じる
	/// </summary>
	public void HideCurrentMenu()
	{
		if (m_current == null) {
			return;
		}
		// This only asks the menu to hide; m_current is cleared later, when the menu reports CLOSE
		// through MenuEventHandler.
		m_current.menu.Hide();
	}

	/// <summary>
	/// 積んでいるメニューを全て破棄する
	/// </summary>
	public void ClearStack()
	{
		foreach (Entry entry in m_stack) {
			if (entry.menu != null) {
				// Waiting menus are destroyed without any CLOSE reaching their callers' handlers.
				Object.Destroy(entry.menu.gameObject);
			}
		}
		m_stack.Clear();
	}

	/// <summary>
	/// 指定の種類のメニューが積まれて待っているか
	/// </summary>
	public bool HasStandbyMenu(Menu.TYPE type)
	{
		foreach (Entry entry in m_stack) {
			if (entry.type == type) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 通信の応答から頼まれた表示をフレームで行う（PlayerPopupと同じく、この時点までに来た分だけ）
	/// </summary>
	void Update()
	{
		// The count is read once, so actions queued while these run, such as an OpenNext added by
		// a close, wait for the next frame; with 2 queued and 1 added meanwhile, 2 run now and 1
		// runs next frame.
		for (int i = m_openQueue.Count; i > 0; i--) {
			((System.Action)m_openQueue.Dequeue())();
		}
	}

	/// <summary>
	/// ハードキーのバックを表示中のメニューへ渡す。UIControllerのUsrMenuと同じく、入力がロック
	/// されておらずダイアログ（システムダイアログ）が出ていないときだけ。DialogManagerと同じく
	/// Updateの後に渡すので、同じフレームのRestaurantManagerはメニューを表示中（IsPaused）と見て
	/// 再起動を尋ねない
	/// </summary>
	void LateUpdate()
	{
		// Acts only when back was pressed, a menu other than tabs-only is current, input is not
		// locked and the UIController root is not visible; the IsVisible check guarantees that
		// m_current is not null here.
		if (HardwareButton.OnPushBack() && IsVisible && !GameObject.Find("InputManager").GetComponent<InputManager>().IsLocked()
			&& !GameObject.Find("HUDCamera/Root").GetComponent<UIController>().IsVisible) {
			m_current.menu.OnPushBack();
		}
	}

	#region 各メニューの表示
	public void ShowMainMenu(Menu.Handler handler, object arg)
	{
		Show<MenuMain>(Menu.TYPE.MAIN, null, handler, arg);
	}

	public void ShowJewelMenu(Menu.Handler handler, object arg)
	{
		Show<MenuJewel>(Menu.TYPE.JEWEL, null, handler, arg);
	}

	/// <summary>
	/// アイテムメニュー（持ち物とショップ）。typeは持ち物の表示の種類
	/// </summary>
	public void ShowItemsMenu(MenuItemsView.TYPE type, Menu.Handler handler)
	{
		Show<MenuItems>(Menu.TYPE.ITEMS, type, handler, null);
	}

	public void ShowGachaMenu(Menu.Handler handler, object arg)
	{
		Show<MenuGacha>(Menu.TYPE.GACHA, null, handler, arg);
	}

	public void ShowQuestMenu(Menu.Handler handler, object arg)
	{
		Show<MenuQuestRoot>(Menu.TYPE.QUEST_ROOT, null, handler, arg);
	}

	public void ShowRecipeMenu(int counter_category, int[] served_recipe_ids, Menu.Handler handler, Restaurant.RECIPE_GENRE genre)
	{
		MenuRecipe.Params param = new MenuRecipe.Params();
		param.counter_category = counter_category;
		param.served_recipe_ids = served_recipe_ids;
		param.genre = genre;
		Show<MenuRecipe>(Menu.TYPE.RECIPE, param, handler, null);
	}

	public void ShowRecipeMenuQuestTarget(int counter_category, int[] served_recipe_ids, Menu.Handler handler, Restaurant.RECIPE_GENRE genre, bool quest_target, int quest_id)
	{
		MenuRecipe.Params param = new MenuRecipe.Params();
		param.counter_category = counter_category;
		param.served_recipe_ids = served_recipe_ids;
		param.genre = genre;
		param.quest_target = quest_target;
		param.quest_id = quest_id;
		Show<MenuRecipe>(Menu.TYPE.RECIPE_QUEST_TARGET, param, handler, null);
	}

	public void ShowLayoutMenu(MenuLayout.TYPE type, Menu.Handler handler)
	{
		// 表示中のレイアウトメニューは作り直さず、タブと一覧の表示を切り替える
		if (m_current != null && m_current.type == Menu.TYPE.LAYOUT) {
			// The new handler replaces the old one, so the previous caller no longer receives this
			// menu's events.
			m_current.handler = handler;
			((MenuLayout)m_current.menu).Show(type);
			return;
		}
		MenuLayout.Params param = new MenuLayout.Params();
		param.type = type;
		Show<MenuLayout>(Menu.TYPE.LAYOUT, param, handler, null);
	}

	public void ShowExchangeMenu(Menu.Handler handler, object arg)
	{
		Show<MenuExchange>(Menu.TYPE.EXCHANGE, null, handler, arg);
	}

	public void ShowPlayerPopup(uint player_id, string player_name, Community.PLAYER_STATUS player_status, bool visit)
	{
		MenuPlayerPopup.Param param = new MenuPlayerPopup.Param();
		param.player_id = player_id;
		param.player_name = player_name;
		param.player_status = player_status;
		param.visit = visit;
		Show<MenuPlayerPopup>(Menu.TYPE.PLAYER_POPUP, param, null, null);
	}

	public void ShowMyProfileMenu()
	{
		MenuProfile.Params param = new MenuProfile.Params();
		param.type = MenuProfile.TYPE.MINE;
		param.player_id = 0;
		Show<MenuProfile>(Menu.TYPE.MY_PROFILE, param, null, null);
	}

	public void ShowPlayerProfileMenu(uint player_id, Menu.Handler handler)
	{
		MenuProfile.Params param = new MenuProfile.Params();
		param.type = MenuProfile.TYPE.OTHERS;
		param.player_id = player_id;
		Show<MenuProfile>(Menu.TYPE.USER_PROFILE, param, handler, null);
	}

	public void ShowFriendListMenu(Menu.Handler handler, object arg)
	{
		Show<MenuPlayer>(Menu.TYPE.FRIENDLIST, MenuPlayerView.TYPE.FRIEND, handler, arg);
	}

	public void ShowBlackListMenu(Menu.Handler handler, object arg)
	{
		Show<MenuPlayer>(Menu.TYPE.BLACKLIST, MenuPlayerView.TYPE.BLACK, handler, arg);
	}

	public void ShowTrackListMenu(Menu.Handler handler, object arg)
	{
		Show<MenuPlayer>(Menu.TYPE.TRACKERLIST, MenuPlayerView.TYPE.TRACK, handler, arg);
	}

	public void ShowVisitSelectPlayer(Menu.Handler handler, object arg)
	{
		Show<MenuPlayer>(Menu.TYPE.PLAYER, MenuPlayerView.TYPE.VISIT, handler, arg);
	}

	public void ShowOptionMenu()
	{
		Show<MenuOption>(Menu.TYPE.OPTION, null, null, null);
	}

	public void ShowRecommendMenu()
	{
		Show<MenuRecommend>(Menu.TYPE.RECOMMEND, null, null, null);
	}

	public void ShowLoginStampMenu(Menu.Handler handler)
	{
		Show<MenuLoginStamp>(Menu.TYPE.LOGIN_STAMP, null, handler, null);
	}

	public void ShowBgmMenu()
	{
		Show<MenuBgm>(Menu.TYPE.BGM, null, null, null);
	}

	public void ShowPlusPassMenu()
	{
		Show<MenuPlusPass>(Menu.TYPE.PLUSPASS, null, null, null);
	}

	public void ShowInviteMenu()
	{
		Show<MenuFriendCode>(Menu.TYPE.FRIENDCODE, null, null, null);
	}

	public void ShowNotificationMenu()
	{
		Show<MenuNotification>(Menu.TYPE.NOTIFICATIONS, null, null, null);
	}

	public void ShowGiftBoxMenu()
	{
		Show<MenuGiftBox>(Menu.TYPE.GIFTBOX, null, null, null);
	}

	public void ShowEventMenu(bool from_menu)
	{
		MenuEvent.Params param = new MenuEvent.Params();
		param.from_menu = from_menu;
		Show<MenuEvent>(Menu.TYPE.ALBUM, param, null, null);
	}

	/// <summary>
	/// スクリプトから戻ったときのイベントメニュー：そのアイドルのイベント一覧から開く。
	/// 限定か書き下ろしか（from_limited）はイベント一覧のビューのブックマークが覚えている
	/// </summary>
	public void ShowEventMenuAfterScript(int idol_id, bool from_menu, bool from_limited)
	{
		MenuEvent.Params param = new MenuEvent.Params();
		param.from_menu = from_menu;
		param.after_script = true;
		param.idol_id = idol_id;
		Show<MenuEvent>(Menu.TYPE.ALBUM, param, null, null);
	}

	public void ShowThemeCookingEventInfoMenu(byte[] chunk)
	{
		// Deferred through the queue so that the menu is built inside a later Update rather than
		// in the caller's context.
		m_openQueue.Enqueue((System.Action)delegate { Show<MenuThemeCookingEventInfo>(Menu.TYPE.THEME_COOKING_EVENT_INFO, chunk, null, null); });
	}
	#endregion

	/// <summary>
	/// メニューを作って開く。表示中のメニューがあれば待ちとして積む
	/// </summary>
	private void Show<Type>(Menu.TYPE type, object param, Menu.Handler handler, object arg) where Type : MenuBase
	{
		Entry entry = new Entry();
		entry.type = type;
		entry.param = param;
		entry.handler = handler;
		entry.arg = arg;

		// Each menu gets its own GameObject, named after the component type and attached under
		// this manager.
		GameObject go = new GameObject(typeof(Type).Name);
		GameObjectUtil.Attatch(go, gameObject, false);
		entry.menu = go.AddComponent<Type>();
		// The Entry is passed as the handler argument, which is how MenuEventHandler maps an event
		// back to its entry.
		entry.menu.SetMenuHandler(MenuEventHandler, entry);

		if (m_current == null) {
			Open(entry);
		} else {
			// A menu opened while another is current goes on top of the list, so it opens after
			// the current one closes and before entries that were waiting earlier.
			m_stack.Add(entry);
		}
	}

	private void Open(Entry entry)
	{
		m_current = entry;
		// The first opening calls Show with the param; an entry that was shown before and comes
		// back from the list gets Resume with the same param instead.
		if (!entry.shown) {
			entry.shown = true;
			entry.menu.Show(entry.param);
		} else {
			entry.menu.Resume(entry.param, null);
		}
	}

	/// <summary>
	/// 積んでいる一番上のメニューを開く
	/// </summary>
	private void OpenNext()
	{
		// Nothing happens if the list is empty or a menu has already become current, for instance
		// one opened between the close and this queued call.
		if (m_stack.Count == 0 || m_current != null) {
			return;
		}
		// Takes the last element, which is the entry added most recently.
		Entry next = m_stack[m_stack.Count - 1];
		m_stack.RemoveAt(m_stack.Count - 1);
		Open(next);
	}

	/// <summary>
	/// 各メニューからのイベント。呼び出し元へ渡し、閉じたなら破棄して積んでいるものをUpdateで開く。
	/// 積まれている間のメニューが閉じても、積んだままにして呼び出し元へは渡さない
	/// </summary>
	private void MenuEventHandler(MenuBase sender, Menu.EVENT menu_event, object arg)
	{
		Entry entry = arg as Entry;
		if (entry == null) {
			return;
		}
		bool closed = (menu_event == Menu.EVENT.CLOSE || menu_event == Menu.EVENT.LAYOUT_ERROR_CLOSE);
		// A close from an entry that is still on the list is dropped entirely: the entry keeps
		// waiting and its handler is not called.
		if (closed && m_stack.Contains(entry)) {
			return;
		}
		if (closed && entry == m_current) {
			m_current = null;
			// A menu that did not set IsDestroyable keeps its GameObject after it closes.
			if (entry.menu.IsDestroyable) {
				Object.Destroy(entry.menu.gameObject);
			}
		}
		if (entry.handler != null) {
			// The caller's handler receives the arg it passed in, not the Entry.
			entry.handler(sender, menu_event, entry.arg);
		}
		// OpenNext is queued rather than called, so the next menu opens on the following Update
		// after the handler has run; if the handler itself opened a menu, m_current is set and
		// nothing is queued.
		if (closed && m_current == null) {
			m_openQueue.Enqueue((System.Action)OpenNext);
		}
	}
}
