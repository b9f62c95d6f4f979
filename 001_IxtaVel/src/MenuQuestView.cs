/*
 * Builds and runs the quest list menu, with tabs for active normal quests, active limited quests
 * and completed quests. Show loads the saved bookmark, or starts on the normal tab, then creates
 * the tab menu and fills the list for the current category. Each tab switch saves the scroll
 * position of the tab being left, rebuilds a ScrollMenuHelper2 and queues one row per matching
 * quest, sorted by id. The helper calls CreateItem to fill a row, AllocItem to start loading its
 * icon and ReleaseItem to detach and unload the icon. Taps go out through NotifyUIEvent, with the
 * chosen quest kept in LastSelectedQuestID; Hide saves the bookmark and disposes of the helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuQuestView : ViewBase
{
	private const float MENU_WIDTH = 512.0f;
	private const float MENU_HEIGHT = 700.0f;
	private const float ICON_HEIGHT	= 72.0f;
	private const int ITEM_NUM_IN_PAGE = 6;
	private const float ITEM_W = 420.0f;
	private const float ITEM_H = 136.0f;
	/// <summary>
	/// Passed to AddTab as the spacing for the complete tab, which is appended after the two tabs
	/// given to the tab menu's Show.
	/// </summary>
	private const float COMPLETE_TAB_SPACE = 48.0f;

	[SerializeField]
	private UnityEngine.Object m_prefabQuestItem;
	[SerializeField]
	private UnityEngine.Object m_prefabTabMenu;
	[SerializeField]
	private UnityEngine.Object m_prefabLimitCounter;
	[SerializeField]
	private UnityEngine.Object m_prefabNotificationMark;
	[SerializeField]
	protected UnityEngine.Object m_prefabQuestItemV2;

	/// <summary>
	/// Holds the selected category and a scroll position for each category. Show takes it from
	/// GameWork and Hide writes it back, so it must be set before SetTab runs.
	/// </summary>
	private Bookmark m_bookmark = null;
	private TabMenuView m_tabMenu = null;
	private UIScrollList m_list = null;
	private Menu.CATEGORY m_category;
	/// <summary>
	/// Number of quests queued in the current tab. SetTab shows the empty-list message when it is
	/// 0, which is also the result when QuestWork does not exist or returns no list.
	/// </summary>
	private int m_itemNum = 0;
	private ScrollMenuHelper2 m_helper;
	private NotificationMark m_cqMark;
	/// <summary>
	/// Position given to Instantiate for the challenge-quest mark, before the mark is attached to
	/// the boss button.
	/// </summary>
	private readonly Vector3 MARK_POS = new Vector3(-160f, 37f, -0.01f);

	private UIButton m_QuestWebLink = null;
	private WebViewBehaviour m_webView = null;

	public class Bookmark
	{
		/// <summary>
		/// Category that Show restores when it is not resetting; Hide never stores NQ_COMPLETE
		/// here.
		/// </summary>
		public Menu.CATEGORY cagegory;
		public Menu.ListPositions<Menu.CATEGORY> positions = new Menu.ListPositions<Menu.CATEGORY>();
	}

	public int LastSelectedQuestID { get; private set; }

	private enum TITLE
	{
		NONE,
		EVENT,
		NORMAL
	}

	/// <summary>
	/// The helper needs a tick every frame to create its delayed rows; it is null before a list is
	/// built and after Hide.
	/// </summary>
	void Update()
	{
		if (m_helper != null) {
			m_helper.Update();
		}
	}

	public void Show(bool reset)
	{
		// The bookmark is kept in GameWork under the quests menu type, so it outlives this view; a
		// missing entry, or one of another type, is replaced by a fresh bookmark on the normal
		// tab.
		m_bookmark = GameWork.Bookmark(Menu.TYPE.QUESTS) as Bookmark;
		if (m_bookmark == null) {
			m_bookmark = new Bookmark();
			m_bookmark.cagegory = Menu.CATEGORY.NQ_NORMAL;
		}

		// A reset clears every saved scroll position and opens the normal tab whatever category
		// was saved.
		if (reset) {
			m_bookmark.positions.Clear();
			m_category = Menu.CATEGORY.NQ_NORMAL;
		} else {
			m_category = m_bookmark.cagegory;
		}

		// The tab menu must exist before SetTab, which uses m_tabMenu and m_list.
		SetupTabMenu();

		SetTab(m_category);

		Transform objToBossBtn = transform.FindChild("ToBossBtn");
		// When theme cooking is available the boss-list button is hidden; otherwise it is shown
		// and wired to OnTappedToBossList.
		if (ThemeCooking.ThemeCookingManager.Instance.IsAvailableThemeCooking())
		{
			if (objToBossBtn != null)
			{
				objToBossBtn.gameObject.SetActive(false);
			}
		}
		else if (objToBossBtn != null)
		{
			// コンボボスメニュー表示
			objToBossBtn.gameObject.SetActive(true);
			UIButton btn = objToBossBtn.GetComponent<UIButton>();
			btn.SetInputDelegate(
				(ref POINTER_INFO ptr) => {
					if (ptr.evt == btn.whenToInvoke) {
						OnTappedToBossList();
					}
				}
			);
		}
	}

	public void Hide()
	{
		// Returning early while inactive keeps an already hidden view from saving its bookmark
		// again or raising a second CLOSE.
		if (!gameObject.activeInHierarchy) {
			return;
		}

		// ブックマーク、作るか
		if (m_category != Menu.CATEGORY.NQ_COMPLETE && m_helper != null) {
			// The complete tab's scroll position is never saved, and the bookmark is written back
			// only while a helper exists.
			m_bookmark.cagegory = m_category;
			m_bookmark.positions[m_category] = m_helper.LastPos();
			GameWork.SetBookmark(Menu.TYPE.QUESTS, m_bookmark);
		}

		if (m_helper != null) {
			m_helper.Dispose();
			m_helper = null;
		}

		gameObject.SetActive(false);

		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	private void SetupTabMenu()
	{
		// The tab menu is instantiated and attached under the AnchorTabMenu child.
		GameObject menu = UnityEngine.Object.Instantiate(this.m_prefabTabMenu, Vector3.zero, Quaternion.identity) as GameObject;
		GameObjectUtil.Attatch(menu, this.transform.FindChild("AnchorTabMenu").gameObject);

		Menu.CATEGORY[] tabs = {
			Menu.CATEGORY.NQ_NORMAL,
			Menu.CATEGORY.NQ_LIMITED,
		};

		m_tabMenu = menu.GetComponent<TabMenuView>();
		this.m_tabMenu.Show(m_category, tabs, TabMenuListener, MENU_WIDTH, MENU_HEIGHT, null, ModMenuBtn.BUTTON_TYPE.CLOSE, null);
		this.m_tabMenu.AddTab(Menu.CATEGORY.NQ_COMPLETE, m_category == Menu.CATEGORY.NQ_COMPLETE, COMPLETE_TAB_SPACE);

		// Each tab's mark follows QuestWork's new-accepted flag for that tab type; the boss
		// button's mark follows the restaurant's challenge-quest flag.
		this.m_tabMenu.SetNotificationMark(Menu.CATEGORY.NQ_NORMAL, QuestWork.NewQuestAcccepted(Quest.TabType.Normal));
		this.m_tabMenu.SetNotificationMark(Menu.CATEGORY.NQ_LIMITED, QuestWork.NewQuestAcccepted(Quest.TabType.Limited));

		SetNotificationMark(RestaurantWork.Instance.HasNewInChallengeQuest());

		// SetTabFunc builds its helper on this list, so it has to be read after the tab menu's
		// Show.
		this.m_list = this.m_tabMenu.ScrollList;
	}

	public void SetNotificationMark(bool flag)
	{
		// The mark is created on the first call and only toggled after that; a ToBossBtn child
		// must exist.
		if (m_cqMark == null)
		{
			GameObject to = this.transform.FindChild("ToBossBtn").gameObject;
			this.m_cqMark = CreateNotificationMark(to);
		}
		m_cqMark.SetVisible(flag);
	}

	private NotificationMark CreateNotificationMark(GameObject to)
	{
		GameObject mark = UnityEngine.Object.Instantiate(m_prefabNotificationMark, MARK_POS, Quaternion.identity) as GameObject;
		GameObjectUtil.Attatch(mark, to);
		NotificationMark comp = mark.GetComponentInChildren<NotificationMark>();
		// Created hidden; the caller decides whether it is visible.
		comp.SetVisible(false);
		return comp;
	}

	private void TabMenuListener(UI_EVENT ui_event)
	{
		// Each of the three tab taps switches the list, and every event, handled here or not, is
		// forwarded to this view's listener.
		switch (ui_event) {
		case UI_EVENT.TAP_TAB_NQ_NORMAL:
			SetTab(Menu.CATEGORY.NQ_NORMAL);
			break;
		case UI_EVENT.TAP_TAB_NQ_LIMITED:
			SetTab(Menu.CATEGORY.NQ_LIMITED);
			break;
		case UI_EVENT.TAP_TAB_NQ_COMPLETE:
			SetTab(Menu.CATEGORY.NQ_COMPLETE);
			break;
		}

		NotifyUIEvent(ui_event);
	}

	private void SetTab(Menu.CATEGORY category)
	{
		SetTabFunc(category);

		if (m_itemNum == 0) {
			this.m_tabMenu.ShowButlerMessage(TextResource.GetText(TextResource.Quest.EmptyList));
		} else {
			this.m_tabMenu.HideButlerMessage();
		}
	}

	private void SetTabFunc(Menu.CATEGORY category)
	{
		// 前のタブ状態記録
		if (this.m_category != Menu.CATEGORY.NQ_COMPLETE && this.m_helper != null) {
			// The position is saved under the old m_category, before it is replaced below.
			this.m_bookmark.positions[this.m_category] = this.m_helper.LastPos();
		}

		this.m_tabMenu.SetTitle(category);
		this.m_category = category;

		// 現在のタブのリストを作る
		if (m_helper != null) {
			m_helper.Dispose();
			m_helper = null;
		}

		// WORKAROUND: 回復直後だと、バグり得るので
		m_itemNum = 0;
		if (!QuestWork.Existence) {
			return;
		}

		// The saved scroll value for this category goes to the new helper, so the list reopens
		// where it was left.
		float scroll_scale = this.m_bookmark.positions[category];
		m_helper = new ScrollMenuHelper2(m_prefabQuestItem, MenuItemCache.KEY.QUEST_LIST_NORMAL, m_list, scroll_scale, ITEM_NUM_IN_PAGE, ITEM_W, ITEM_H);
		m_helper.SetDelayCreateItem(CreateItem);
		m_helper.SetAllocHandler(AllocItem);
		m_helper.SetReleaseHandler(ReleaseItem);

		// リスト作成
		System.Predicate<Quest.QuestData> predicate = null;
		// The active tabs take quests with status Start and the matching tab type; the complete
		// tab takes every completed quest, whatever its tab.
		switch (category) {
		case Menu.CATEGORY.NQ_NORMAL:
			predicate = (Quest.QuestData q) => { return (q.status == Quest.Status.Start && q.tab == Quest.TabType.Normal); };
			break;
		case Menu.CATEGORY.NQ_LIMITED:
			predicate = (Quest.QuestData q) => { return (q.status == Quest.Status.Start && q.tab == Quest.TabType.Limited); };
			break;
		case Menu.CATEGORY.NQ_COMPLETE:
			predicate = (Quest.QuestData q) => { return (q.status == Quest.Status.Complete); };
			break;
		}
		IEnumerable<Quest.QuestData> quests = QuestWork.GetQuestList(predicate);
		if (quests == null) {
			return;
		}
		// Sorting by id gives a stable order; Count walks the sorted sequence once and the loop
		// walks it again.
		quests = quests.OrderBy(q => q.id);
		m_itemNum = quests.Count();
		foreach (Quest.QuestData q in quests) {
			// The quest is queued as the row's parameter and comes back to CreateItem when the
			// helper builds the row.
			m_helper.DelayAddItem(q, ITEM_W, 156f);
		}

		this.m_helper.RepositionItems();
	}

	// フェイク表示用コールバック
	private IUIListObject CreateItem(object param, IUIListObject item)
	{
		// The parameter is the QuestData queued in SetTabFunc.
		Quest.QuestData data = param as Quest.QuestData;

		SetupQuestItem(data, item);

		return item;
	}

	private void SetupQuestItem(Quest.QuestData quest, IUIListObject item)
	{
		item.transform.localPosition = new Vector3(0.0f, 0.0f, -0.01f);
		item.transform.localRotation = Quaternion.identity;

		// アイコン
		SimpleSprite icon = item.transform.FindChild("Icon").GetComponent<SimpleSprite>();
		UIListItemContainer uilistitemcont = item.gameObject.GetComponentInChildren<UIListItemContainer>();
		// The loader and the attacher sit in a two-element array that AllocItem and ReleaseItem
		// read back at index 0 and 1, so this order must be kept.
		uilistitemcont.Data = new object[] {
			new TextureLoader(ViewBase.ResourceMgr, quest.icon_id),
			new TextureAttacher(icon)
		};

		// ボタン
		UIButton btn = item.transform.GetComponentInChildren<UIButton>();
		btn.SetInputDelegate(
			(ref POINTER_INFO ptr) => {
				// The delegate captures this row's quest, so a tap reports that quest's id.
				if (ptr.evt == btn.whenToInvoke) {
					OnSelectedQuest(quest.id);
				}
			}
		);

		// クエスト名
		SpriteTextAdjuster name = item.transform.FindChild("Name").GetComponent<SpriteTextAdjuster>();

		// 黄色枠、メーター枠
		PackedSprite bar = item.transform.FindChild("Bar").GetComponent<PackedSprite>();
		PackedSprite barbase = item.transform.FindChild("BarBase").GetComponent<PackedSprite>();
		UINumber progressNumber = item.transform.FindChild("Progress").GetComponent<UINumber>();

		// クエスト見た？
		PackedSprite questnew = item.transform.FindChild("NewIcon").GetComponent<PackedSprite>();
		PackedSprite msg = item.transform.FindChild("Msg").GetComponent<PackedSprite>();

		name.Text = TextResource.GetQuestName(quest.id);	// 受注
		GameObjectUtil.SetFakeVisible(questnew.gameObject, quest.new_flag);

		float progress = 0.0f;
		int percentage = 0;

		string objName = "LimitCounter";
		// The counter is found by name on later setups of the same row, so a reused row does not
		// get a second one.
		Transform limitCounterObj = item.transform.FindChild(objName);
		if (limitCounterObj == null) {
			GameObject newAvatar = (GameObject)UnityEngine.Object.Instantiate(m_prefabLimitCounter);
			newAvatar.name = objName;
			GameObjectUtil.Attatch(newAvatar, item.gameObject);
			limitCounterObj = newAvatar.transform;
		}
		LimitCounter limitCount = limitCounterObj.gameObject.GetComponent<LimitCounter>();

		if (quest.status == Quest.Status.Complete) {
			// クエストはクリア済み
			progress = 1.0f;
			// A completed quest shows a full bar and 100, with no deadline counter or message.
			percentage = 100;

			GameObjectUtil.SetFakeVisible(limitCount.gameObject, false);
			GameObjectUtil.SetFakeVisible(msg.gameObject, false);
		} else {
			// クエストはクリアしていない
			if (quest.progress_end == 0) {
				// A zero end value is not divided by, and the bar stays empty.
				progress = 0.0f;
			} else {
				progress = (float)quest.progress_now / quest.progress_end;
				progress = Mathf.Clamp01(progress);

				// ローカルクエストの場合はゲーム内データの進捗度を使う
				float ratioGameData = ConditionWork.Instance.QuestProgress(quest.id);
				// Blends server progress with in-game progress by the local share. For example,
				// now 3 and end 6 give 0.5; all_num 4 and local_num 1 give a local ratio of 0.25;
				// with in-game progress 0.8 the result is 0.5*0.75 + 0.8*0.25 = 0.575. A negative
				// in-game value skips the blend.
				if (quest.all_num > 0 && quest.local_num > 0 && ratioGameData >= 0) {
					float ratioLocal = (float)quest.local_num / quest.all_num;
					float ratioSelf = 1.0f - ratioLocal;
					progress = progress * ratioSelf + ratioGameData * ratioLocal;
					progress = Mathf.Clamp01(progress);
				}
			}
			// Capped at 99, so an unfinished quest never shows 100.
			percentage = Mathf.Min(99, QuestWork.CalcPercentage(progress));

			// 期限有りか無しか
			if (quest.with_deadline) {
				GameObjectUtil.SetFakeVisible(limitCount.gameObject, true);
				GameObjectUtil.SetFakeVisible(msg.gameObject, true);
				msg.gameObject.SetActive(true);
				msg.PlayAnim("Remain");
				uint timeLeft = 0;
				// The unsigned subtraction runs only while the current time is before the limit,
				// so an expired quest shows 0 instead of wrapping around.
				if (TimeUtil.GetNowTime() < quest.local_limit) {
					timeLeft = quest.local_limit - TimeUtil.GetNowTime();
				}

				limitCount.SetCount(timeLeft);

				Vector3 barbaseLocalPosition = barbase.transform.localPosition;
				// Centres the counter over the bar: for a bar 300 wide and a counter 100 wide, x
				// is the bar base x plus 100.
				limitCount.transform.localPosition = new Vector3(barbaseLocalPosition.x + ((bar.width - (limitCount.Width)) * 0.5f), barbaseLocalPosition.y, -0.05f);
			}
			else {
				GameObjectUtil.SetFakeVisible(limitCounterObj.gameObject, false);
				GameObjectUtil.SetFakeVisible(msg.gameObject, false);
			}
		}

		// The bar's width scales directly with progress, from 0 to 1.
		bar.transform.localScale = new Vector3(progress, 1f, 1f);
		progressNumber.Value = percentage;
	}

	// アイテムの生成に呼鈴
	private void AllocItem(IUIListObject item)
	{
		StartCoroutine(LoadAndAttachImage(item));	// 破棄時にStopCoroutine必要なし。
	}

	// アイテムの破棄に呼鈴
	private void ReleaseItem(IUIListObject item)
	{
		// Reads the pair stored by SetupQuestItem, detaching the texture before unloading it.
		object[] obj = item.Data as object[];
		TextureLoader loader = obj[0] as TextureLoader;
		TextureAttacher attacher = obj[1] as TextureAttacher;
		attacher.Detach();
		loader.Unload();
	}

	private IEnumerator LoadAndAttachImage(IUIListObject item)
	{
		object[] dat = item.Data as object[];
		TextureLoader loader = dat[0] as TextureLoader;
		TextureAttacher attacher = dat[1] as TextureAttacher;

		// When Load returns false there is no wait, and whatever Tex holds is attached at once.
		if (loader.Load()) {
			while (!loader.IsDone) {
				yield return 0;
			}
		}

		// 貼り付け
		Texture2D tex = loader.Tex;

		float tex_w = 0.0f;
		float tex_h = 0.0f;
		if (tex != null) {
			// Scales the icon to ICON_HEIGHT and keeps its aspect ratio: a 144x96 texture gives
			// 0.75 and 108x72. A null texture is attached at size 0x0.
			float ratio = ICON_HEIGHT / tex.height;
			tex_w = tex.width * ratio;
			tex_h = ICON_HEIGHT;
		}
		attacher.Attach(tex, new Vector2(tex_w, tex_h), false);
	}

	private void OnSelectedQuest(int quest_id)
	{
		// An id of 0 is ignored, with no sound or event.
		if (quest_id == 0) {
			return;
		}

		Sound.PlaySe("SE_SYS_TOUCH");
		// The id is set before the event so listeners can read it.
		this.LastSelectedQuestID = quest_id;
		this.NotifyUIEvent(UI_EVENT.TAP_QUEST_MENU_ITEM);
	}

	/// <summary>
	/// チャレンジクエスト表示ボタン反応
	/// </summary>
	private void OnTappedToBossList()
	{
		Sound.PlaySe("SE_SYS_TOUCH");

		NotifyUIEvent(UI_EVENT.TAP_TO_BOSS_LIST);
	}
    /// <summary>
    /// 冒険者手帳表示ボタン反応
    /// </summary>
    private void OnTappedQuestWebLink()
    {
        Sound.PlaySe("SE_SYS_TOUCH");

        // Looks up the scene object named WebView on each tap and opens the daily-note URL from
        // the request table; the close callback does nothing.
        WebViewBehaviour webView = GameObject.Find("WebView").GetComponent<WebViewBehaviour>();
        string url = IxtaVel.ReqUrlTable.Ref(IxtaVel.ReqUrlTable.URL_ID.DAILYNOTE_WEB);
        webView.OpenURL(url, WebViewCloseCbQuestWebLink);
    }

    private void WebViewCloseCbQuestWebLink(uint ret)
    {

    }
}
