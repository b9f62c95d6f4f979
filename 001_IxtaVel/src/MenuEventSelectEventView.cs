/*
 * Shows, for one idol id, a scrolling list of that idol's events under a title texture, and
 * reports taps and closing through NotifyUIEvent. Show gets or creates the shared Bookmark and
 * then runs ShowFunc as a coroutine. ShowFunc waits for LoadEventTitle, builds the tab menu once,
 * places the title sprite and calls SetMenu. SetMenu rebuilds the ScrollMenuHelper2 at the saved
 * scroll position and fills it through SetEventList, and the helper builds rows lazily through
 * CreateItem. Hide and OnSelectedEvent write the current scroll position back into the bookmark so
 * the next Show can restore it. Idol id 0 is the etc group and uses its own title texture.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SelectedEventInfo = Idol.EventInfo;

public class MenuEventSelectEventView : ViewBase
{
	/// <summary>
	/// Per-idol view state kept in GameWork under Menu.TYPE.EVENTS, so it outlives this view. Every
	/// array is indexed by idol id and sized IdolNum + 1, so that index 0 (etc) fits.
	/// </summary>
	protected class Bookmark
	{
		public bool[] isLimited;		// アイドルごとの検索モード。true:限定 falte:書下ろし
		public float[] limitedPositions;// アイドルごとの限定イベント一覧のスクロールバー位置
		public float[] positions;		// アイドルごとの通常イベント一覧のスクロールバー位置

		public Bookmark(int idol_num)
		{
			this.positions = new float[idol_num];
			this.isLimited = new bool[idol_num];
			this.limitedPositions = new float[idol_num];
		}
	}

	//-------------------------------------------------
	//	Constant
	//-------------------------------------------------
	protected const int ITEM_NUM_IN_PAGE = 12;
	/// <summary>
	/// Row size handed to ScrollMenuHelper2. SetEventList queues each item with ITEM_W and a second
	/// value of 156.
	/// </summary>
	protected const float ITEM_W = 420.0f;
	protected const float ITEM_H = 70.0f;

	//-------------------------------------------------
	//	Inspector
	//-------------------------------------------------
	[SerializeField]
	protected Object m_prefabEventItem;
	[SerializeField]
	protected Object m_prefabTabMenu;
	/// <summary>
	/// These list and scroll bar sizes are applied to the tab menu only on the first setup in
	/// ShowFunc.
	/// </summary>
	[SerializeField]
	protected float m_listHeight;
	[SerializeField]
	protected float m_listPos;
	[SerializeField]
	protected float m_barHeight;
	[SerializeField]
	protected float m_barPos;

	// HACK: 特定条件で不要になるがソース管理しやすいように残しておく
	[SerializeField]
	protected Object m_prefabTabMenuWithPageSwitchButton;

	//-------------------------------------------------
	//	Member
	//-------------------------------------------------
	protected Bookmark m_bookmark;
	protected TabMenu m_tabMenu;
	protected UIScrollList m_list;
	protected SimpleSprite m_title;
	/// <summary>
	/// Number of events listed for the current idol. SetMenu shows the empty-list message when this
	/// is 0.
	/// </summary>
	protected int m_itemNum;
	protected ScrollMenuHelper2 m_helper;
	/// <summary>
	/// Set by SetupTabMenu, so ShowFunc creates and sizes the tab menu only on the first show.
	/// </summary>
	protected bool m_isSetup;

	/// <summary>
	/// Idol whose events are listed. 0 selects the etc group and ETC_TITLE_TEXPATH.
	/// </summary>
	protected int m_idol_id;
	protected readonly string ETC_TITLE_TEXPATH = "Textures/Managed/title_idol_story_etc";

	//-------------------------------------------------
	//	Property
	//-------------------------------------------------
	/// <summary>
	///  @~Japanese
	///  最後に選択したイベントのID
	///  @~English
	///  the ID of the last selected event
	/// </summary>
	public int LastSelectedEventID { get; protected set; }

	//-------------------------------------------------
	//	Method
	//-------------------------------------------------
	/// <summary>
	///  @~Japanese
	///  更新
	///  @~English
	///  Update
	/// </summary>
	protected void Update()
	{
		// スクロール
		if(m_helper != null)
		{
			// The helper drives scrolling and delayed row creation every frame. It is null from
			// Hide until the next SetMenu.
			m_helper.Update();
		}
	}

	/// <summary>
	///  @~Japanese
	///  初期表示
	///  @~English
	///  show initialization
	/// </summary>
	public virtual void Show(int idol_id)
	{
		// Reuses a bookmark stored by an earlier view, so scroll positions survive closing and
		// reopening. On first use one is created and stored.
		this.m_bookmark = GameWork.Bookmark(Menu.TYPE.EVENTS) as Bookmark;
		if(this.m_bookmark == null)
		{
			int idol_num = IdolWork.IdolNum + 1;	// to take the 'etc' into account / etcを分余計に確保

			this.m_bookmark = new Bookmark(idol_num);
			GameWork.SetBookmark(Menu.TYPE.EVENTS, this.m_bookmark);
		}

		this.m_idol_id = idol_id;

		// Returns before the view is visible, because ShowFunc must first wait for the title
		// texture to load.
		StartCoroutine(this.ShowFunc());
	}

	/// <summary>
	///  @~Japanese
	///  非表示
	///  @~English
	///  hide
	/// </summary>
	public virtual void Hide()
	{
		// An already hidden view has nothing to save or unload, and repeated calls do not send
		// CLOSE twice.
		if(!this.gameObject.activeInHierarchy)
		{
			return;
		}

		//保存
		if(m_helper != null)
		{
			// An id at or beyond the array length keeps no position.
			if(m_idol_id < this.m_bookmark.positions.Length)
			{
				this.m_bookmark.positions[this.m_idol_id] = this.m_helper.LastPos();
			}

			GameWork.SetBookmark(Menu.TYPE.EVENTS, this.m_bookmark);

			// Disposed here and rebuilt by SetMenu on the next show.
			m_helper.Dispose();
			m_helper = null;
		}

		// Releases the path chosen by m_idol_id, which matches what LoadEventTitle loaded only if
		// the id has not changed since Show.
		UnloadEventTitle();
		
		this.gameObject.SetActive(false);
		NotifyUIEvent(UI_EVENT.CLOSE);

	}

	/// <summary>
	///  @~Japanese
	///  表示（コルーチン）
	///  @~English
	///  show( coroutine)
	/// </summary>
	protected virtual IEnumerator ShowFunc()
	{
		// The texture must be loaded before ResourceMgr.GetObject below can return it.
		yield return StartCoroutine(LoadEventTitle());

		this.gameObject.SetActive(true);

		//TabMenuセットアップ
		if(!m_isSetup)
		{
			SetupTabMenu();

			m_tabMenu.SetScrollList(m_listHeight, m_listPos);
			m_tabMenu.SetScrollBar(m_barHeight, m_barPos);

		}

		//アイドル
		Texture2D texture;
		if(m_idol_id == 0)
		{
			texture = ResourceMgr.GetObject(ETC_TITLE_TEXPATH) as Texture2D;
		}
		else
		{
			texture = ResourceMgr.GetObject(IdolWork.GetEventTitlePath(m_idol_id)) as Texture2D;
		}

		// The sprite is made once under the tab menu's MenuTitle child, so the tab menu setup
		// above must run first. Later shows only swap its texture.
		if(m_title == null)
		{
			var go = new GameObject("EventTitle");
			go.transform.parent = m_tabMenu.transform.FindChild("MenuTitle");
			go.transform.localPosition = new Vector3(0.0f, -30.0f, -0.01f);
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;

			m_title = go.AddComponent<SimpleSprite>();
			m_title.renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		}

		m_title.renderer.sharedMaterial.mainTexture = texture;
		m_title.renderCamera = Camera.mainCamera;

		if(texture != null)
		{
			// Sizes the sprite from the texture's pixels. For a 256x64 texture the two vectors are
			// (0,64) and (255,63).
			m_title.Setup(texture.width, texture.height, new Vector2(0.0f, texture.height), new Vector2(texture.width - 1, texture.height - 1));
		}
		else
		{
			// With no texture the sprite is set to zero size.
			m_title.Setup(0.0f, 0.0f, Vector2.zero, Vector2.zero);
		}

		SetMenu();
	}

	/// <summary>
	///  @~Japanese
	///  タブメニューのセットアップ
	///  @~English
	///  set to tab menu
	/// </summary>
	protected virtual void SetupTabMenu()
	{
		//TabMenuセットアップ
		if(m_tabMenu == null)
		{
			// Created once and parented to this view with its local transform reset, so it sits at
			// the view's origin.
			GameObject tab_menu = Instantiate(m_prefabTabMenu) as GameObject;
			tab_menu.transform.parent = this.transform;
			tab_menu.transform.localPosition = Vector3.zero;
			tab_menu.transform.localRotation = Quaternion.identity;
			tab_menu.transform.localScale = Vector3.one;

			m_tabMenu = tab_menu.GetComponent<TabMenu>();

			m_list = m_tabMenu.ScrollList;
		}

		m_tabMenu.ClearTabs();

		// Every tab menu event is passed on unchanged to this view's listeners.
		m_tabMenu.SetHandler(
			(sender, ui_event, arg) => 
			{ 
				NotifyUIEvent(ui_event); 
			}
		);

		m_isSetup = true;
	}

	/// <summary>
	///  @~Japanese
	///  メニューのセット
	///  @~English
	///  set to menu
	/// </summary>
	protected virtual void SetMenu()
	{
		// Any earlier helper is disposed before a new one is built, so showing again never leaves
		// two helpers on one list.
		if(m_helper != null)
		{
			m_helper.Dispose();
			m_helper = null;
		}

		float last_pos = 0.0f;

		// Restores the idol's saved position. A missing entry starts the list at 0.
		if(m_idol_id < this.m_bookmark.positions.Length)
		{
			last_pos = m_bookmark.positions[m_idol_id];
		}

		m_helper = new ScrollMenuHelper2(
			this.m_prefabEventItem,
			MenuItemCache.KEY.ALBUM_LIST_EVENT,
			m_list,
			last_pos,
			ITEM_NUM_IN_PAGE,
			ITEM_W,
			ITEM_H
		);

		// Rows are built through CreateItem only when the helper needs them.
		m_helper.SetDelayCreateItem(CreateItem);

		// アイテムリスト 
		SetEventList();

		// m_itemNum was just set by SetEventList, so an idol without events shows the empty-list
		// message.
		if(m_itemNum == 0)
		{
			var id = TextRes.TEXT_ID.TXT_UI_ALBUM_EVENT_LISTNULL;
			m_tabMenu.ShowButlerMessage(TextResource.GetText((uint)id));
		}
		else
		{
			m_tabMenu.HideButlerMessage();
		}
	}

	/// <summary>
	///  @~Japanese
	///  イベントリストのセット
	///  @~English
	///  set to event list
	/// </summary>
	protected virtual void SetEventList()
	{
		m_itemNum = 0;

		// Without event data the list stays empty, and m_itemNum of 0 makes SetMenu show the empty
		// message.
		if(IdolWork.EventInfos == null)
		{
			return;
		}
		
		// The query is lazy, so Count and the foreach each run it against the same m_idol_id.
		IEnumerable<SelectedEventInfo> selected_events = IdolWork.EventInfos.Where(info => info.cid == m_idol_id);
		m_itemNum = selected_events.Count();

		foreach(var i_event in selected_events)
		{
			m_helper.DelayAddItem(i_event, ITEM_W, 156.0f);
		}

		// Runs once, after every item has been queued.
		m_helper.RepositionItems();
	}

	/// <summary>
	///  @~Japanese
	///  アイテムの動的生成
	///  @~English
	///  create item dymanically
	/// </summary>
	protected virtual IUIListObject CreateItem(object param, IUIListObject item)
	{
		// パラメータからイベント情報を取得
		SelectedEventInfo event_info = param as SelectedEventInfo;

		// Returns null for any param that is not an event info.
		if(event_info == null)
		{
			return null;
		}

		//位置
		item.transform.localPosition = new Vector3(0.0f, 0.0f, -0.01f);
		item.transform.localRotation = Quaternion.identity;

		//イベントタイトル
		var title = item.transform.FindChild("Name").GetComponent<SpriteTextAdjuster>();

		//ボタン
		var btn = item.transform.GetComponentInChildren<UIButton>();


		//タイトルテキストセット
		title.Text = event_info.name;

		//タップイベント
		btn.SetInputDelegate(
		   (ref POINTER_INFO ptr) =>
		   {
		       // Only the pointer event the button is set to invoke on selects the event. Other
		       // pointer events are ignored.
		       if (ptr.evt == btn.whenToInvoke)
		       {
		           // The lambda captures this row's event_info, so each row reports its own id.
		           OnSelectedEvent(event_info.id);
		       }
		   }
		);

		// NEW表示
		GameObjectUtil.SetFakeVisible(item.transform.FindChild("NewIcon").gameObject, event_info.count <= 0);

		return item;
	}

	/// <summary>
	///  @~Japanese
	///  イベント選択時
	///  @~English
	///  when event is selected
	/// </summary>
	protected virtual void OnSelectedEvent(int event_id)
	{
		Sound.PlaySe("SE_SYS_TOUCH");

		// Saves the position before reporting, so the list can be reopened where it was left.
		if(m_list != null)
		{
			if(m_idol_id < this.m_bookmark.positions.Length)
			{
				m_bookmark.positions[m_idol_id] = m_helper.LastPos();
			}
		}

		// Listeners read LastSelectedEventID after receiving TAP_EVENT_MENU_EVENT.
		this.LastSelectedEventID = event_id;
		NotifyUIEvent(UI_EVENT.TAP_EVENT_MENU_EVENT);
	}

	/// <summary>
	///  @~Japanese
	///  イベントタイトルを読み込む
	///  @~English
	///  load IvenTitle
	/// </summary>
	protected virtual IEnumerator LoadEventTitle()
	{
		// Loads the same path that ShowFunc reads and UnloadEventTitle releases, yielding each
		// frame until ResourceMgr reports the handle done.
		if(m_idol_id == 0)
		{
			int handle = ResourceMgr.Load(ETC_TITLE_TEXPATH);
			while(!ResourceMgr.IsDone(handle))
			{
				yield return 0;
			}
		}
		else
		{
			int handle = ResourceMgr.Load(IdolWork.GetEventTitlePath(m_idol_id));
			while(!ResourceMgr.IsDone(handle))
			{
				yield return 0;
			}
		}
	}

	/// <summary>
	///  @~Japanese
	///  イベントタイトルをアンロードする
	///  @~English
	///  unload IvenTitle
	/// </summary>
	protected virtual void UnloadEventTitle()
	{
		if(m_idol_id == 0)
		{
			ResourceMgr.Unload(ETC_TITLE_TEXPATH);
		}
		else
		{
			ResourceMgr.Unload(IdolWork.GetEventTitlePath(m_idol_id));
		}
	}
}
