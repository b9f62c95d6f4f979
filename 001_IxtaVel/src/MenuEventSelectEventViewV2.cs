/*
 * Extends the event list with two modes for each idol, limited and story, switched with the
 * ToLimitedBtn and ToStoryBtn children. The mode decides which title texture is loaded, which
 * events SetEventList keeps, and which bookmark array holds the scroll position (limitedPositions
 * or positions). The mode itself is saved in Bookmark.isLimited, so Show(int) reopens an idol in
 * its last mode. Switching saves the current position, flips m_isLimited and reruns ShowFunc,
 * which retitles the header and rebuilds the list through SetMenu. Idol id 0 has no modes and
 * lists all of its events.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SelectedEventInfo = Idol.EventInfo;

/// <summary>
/// アイドルイベント
/// </summary>
public class MenuEventSelectEventViewV2 : MenuEventSelectEventView
{
	//-------------------------------------------------
	//	Member
	//-------------------------------------------------
	protected bool m_isLimited;
	/// <summary>
	/// Found by name on every Show(int, bool). Only the button leading to the other mode is active,
	/// and both are hidden for idol 0.
	/// </summary>
	protected GameObject m_toStoryBtn;
	protected GameObject m_toLimitedBtn;

	//-------------------------------------------------
	//	Inspector
	//-------------------------------------------------
	[SerializeField]
	protected GameObject m_prefabEventTitle;

	//-------------------------------------------------
	//	Property
	//-------------------------------------------------
	public bool IsLimited { get { return m_isLimited; } }

	//-------------------------------------------------
	//	Method
	//-------------------------------------------------
	/// <summary>
	///  @~Japanese
	///  初期表示
	///  @~English
	///  show initialization
	/// </summary>
	public override void Show(int nIdolId)
	{
		// Same bookmark lookup as the base Show. A new bookmark's isLimited entries are false, so
		// an idol shown for the first time opens in story mode.
		this.m_bookmark = GameWork.Bookmark(Menu.TYPE.EVENTS) as Bookmark;
		if(this.m_bookmark == null)
		{
			int idol_num = IdolWork.IdolNum + 1;	// to take the 'etc' into account / etcを分余計に確保

			this.m_bookmark = new Bookmark(idol_num);
			GameWork.SetBookmark(Menu.TYPE.EVENTS, this.m_bookmark);
		}

		Show(nIdolId, this.m_bookmark.isLimited[nIdolId]);
	}

	/// <summary>
	/// 表示
	/// </summary>
	/// <param name="nIdolId"></param>
	/// <param name="isLimited"></param>
	public void Show(int nIdolId, bool isLimited)
	{
		// Both values must be set before ShowFunc, which reads them to pick the title, texts and
		// events.
		m_idol_id			= nIdolId;
		m_isLimited			= isLimited;

		// Both children must exist under this view, or the gameObject access throws.
		m_toStoryBtn = this.transform.FindChild("ToStoryBtn").gameObject;
		m_toLimitedBtn = this.transform.FindChild("ToLimitedBtn").gameObject;

		if(m_idol_id == 0) // etc
		{
			m_toStoryBtn.SetActive(false);
			m_toLimitedBtn.SetActive(false);
		}
		else
		{
			if(m_isLimited)
			{
				m_toStoryBtn.SetActive(true);
				m_toLimitedBtn.SetActive(false);
			}
			else
			{
				m_toStoryBtn.SetActive(false);
				m_toLimitedBtn.SetActive(true);
			}
		}

		StartCoroutine(ShowFunc());
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public override void Hide()
	{
		if(!this.gameObject.activeInHierarchy)
		{
			return;
		}

		//保存
		if(m_helper != null)
		{
			// Saves the mode, then the position into the array of that mode, so the limited and
			// story lists each keep their own scroll position.
			if(0 <= m_idol_id && m_idol_id < this.m_bookmark.isLimited.Length)
			{
				this.m_bookmark.isLimited[m_idol_id] = m_isLimited;
			}

			if(m_isLimited)
			{
				if(0 <= m_idol_id && m_idol_id < this.m_bookmark.limitedPositions.Length)
				{
					this.m_bookmark.limitedPositions[m_idol_id] = this.m_helper.LastPos();
				}
			}
			else
			{
				if(0 <= m_idol_id && m_idol_id < this.m_bookmark.positions.Length)
				{
					this.m_bookmark.positions[m_idol_id] = this.m_helper.LastPos();
				}
			}

			GameWork.SetBookmark(Menu.TYPE.EVENTS, this.m_bookmark);

			m_helper.Dispose();
			m_helper = null;
		}

		// This resolves to this class's UnloadEventTitle, which releases the etc title and both
		// mode titles of every idol.
		UnloadEventTitle();

		this.gameObject.SetActive(false);
		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	/// <summary>
	/// 表示処理
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator ShowFunc()
	{
		yield return StartCoroutine(LoadEventTitle());

		this.gameObject.SetActive(true);

		// TabMenuセットアップ
		if(! m_isSetup)
		{
			this.SetupTabMenu();

			m_tabMenu.SetScrollList(m_listHeight, m_listPos);
			m_tabMenu.SetScrollBar(m_barHeight, m_barPos);
		}

		// イベントタイトルテクスチャ
		Texture2D texture;
		// The etc group uses one texture whatever the mode. Other idols take the limited or story
		// title path, matching what LoadEventTitle loaded.
		if(m_idol_id == 0)
		{
			texture = ResourceMgr.GetObject(ETC_TITLE_TEXPATH) as Texture2D;
		}
		else if(m_isLimited)
		{
			texture = ResourceMgr.GetObject(IdolWork.GetLimitedEventTitlePath(m_idol_id)) as Texture2D;
		}
		else
		{
			texture = ResourceMgr.GetObject(IdolWork.GetStoryEventTitlePath(m_idol_id)) as Texture2D;
		}

		// イベントタイトル
		if(m_title == null)
		{
			m_title = (Instantiate(m_prefabEventTitle) as GameObject).GetComponent<SimpleSprite>();
			GameObject title_go = m_title.gameObject;
			title_go.transform.parent = m_tabMenu.transform.FindChild("MenuTitle");
			title_go.transform.localPosition = new Vector3(0.0f, -30.0f, -0.01f);
			title_go.transform.localRotation = Quaternion.identity;
			title_go.transform.localScale = Vector3.one;

			m_title.renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		}

		m_title.renderer.sharedMaterial.mainTexture = texture;
		m_title.renderCamera = Camera.mainCamera;

		// 以下見にくいけどローカル変数名として親のスプライトと区別しにくいので敢えて相対パスでGetComponent使っています
		SpriteText textOtowa = m_title.transform.FindChild("Otowa").GetComponent<SpriteText>();
		// All ten children must exist under the title prefab. Otherwise FindChild returns null and
		// the GetComponent call throws.
		SpriteText textKirishima = m_title.transform.FindChild("Kirishima").GetComponent<SpriteText>();
		SpriteText textTsuji = m_title.transform.FindChild("Tsuji").GetComponent<SpriteText>();
		SpriteText textFuwa = m_title.transform.FindChild("Fuwa").GetComponent<SpriteText>();
		SpriteText textDate = m_title.transform.FindChild("Date").GetComponent<SpriteText>();
		SpriteText textKanzaki = m_title.transform.FindChild("Kanzaki").GetComponent<SpriteText>();
		SpriteText textEtc = m_title.transform.FindChild("Etc").GetComponent<SpriteText>();
		SpriteText textLimited = m_title.transform.FindChild("Limited").GetComponent<SpriteText>();
		SpriteText textStory = m_title.transform.FindChild("Story").GetComponent<SpriteText>();
		SpriteText textStoryProgress = m_title.transform.FindChild("StoryProgress").GetComponent<SpriteText>();

		// 一旦全部非表示
		textOtowa.gameObject.SetActive(false);			
		textKirishima.gameObject.SetActive(false);		
		textTsuji.gameObject.SetActive(false);			
		textFuwa.gameObject.SetActive(false);			
		textDate.gameObject.SetActive(false);			
		textKanzaki.gameObject.SetActive(false);		
		textEtc.gameObject.SetActive(false);			
		textLimited.gameObject.SetActive(false);		
		textStory.gameObject.SetActive(false);
		textStoryProgress.gameObject.SetActive(false);		

		// Texts are only turned on when a title texture is present. Without one they all stay
		// hidden from the loop above.
		if(texture != null)
		{
			// イベントタイトル
			m_title.Setup(texture.width, texture.height, new Vector2(0.0f, texture.height), new Vector2(texture.width - 1, texture.height - 1));

			// 文字系
			if(m_idol_id == 0)
			{
				textEtc.gameObject.SetActive(true);
			}
			else
			{
				// Idol ids 1 to 6 each have one name text. Any other id shows no name but still
				// shows the mode label.
				switch(m_idol_id)
				{
					case 1: textOtowa.gameObject.SetActive(true); break;
					case 2: textKirishima.gameObject.SetActive(true); break;
					case 3: textTsuji.gameObject.SetActive(true); break;
					case 4: textFuwa.gameObject.SetActive(true); break;
					case 5: textDate.gameObject.SetActive(true); break;
					case 6: textKanzaki.gameObject.SetActive(true); break;
				}

				if(m_isLimited)
				{
					textLimited.gameObject.SetActive(true);
				}
				else
				{
					textStory.gameObject.SetActive(true);

					// Progress reads as opened over all. For example, 3 opened out of 10 shows
					// "3/10".
					Idol.StoryEventInfo sbi = IdolWork.GetStoryEventInfo(m_idol_id);
					textStoryProgress.Text = sbi.m_nOpendEventNum + "/" + sbi.m_nAllEventNum;
					textStoryProgress.gameObject.SetActive(true);
				}
				
			}				
		}
		else
		{
			m_title.Setup(0.0f, 0.0f, Vector2.zero, Vector2.zero);
		}

		// Rebuilds the list for the current mode. This also runs on every mode switch.
		SetMenu();
	}

	/// <summary>
	/// タブメニューのセットアップ
	/// </summary>
	protected override void SetupTabMenu()
	{
		//TabMenuセットアップ
		if(m_tabMenu == null)
		{
			GameObject prefab_tab = Instantiate(m_prefabTabMenu) as GameObject;
			// Attached under the AnchorTabMenu child rather than directly under this view.
			GameObjectUtil.Attatch(prefab_tab, this.transform.FindChild("AnchorTabMenu").gameObject);
			m_tabMenu = prefab_tab.GetComponent<TabMenu>();
			m_list = m_tabMenu.ScrollList;
		}

		m_tabMenu.ClearTabs();

		m_tabMenu.SetHandler(
			(sender, ui_event, arg) => 
			{ 
				NotifyUIEvent(ui_event); 
			}
		);

		m_isSetup = true;
	}

	/// <summary>
	/// メニューセット
	/// </summary>
	protected override void SetMenu()
	{
		if(m_helper != null)
		{
			m_helper.Dispose();
			m_helper = null;
		}

		float last_pos = 0.0f;

		// Each mode restores its own saved position. A mode never scrolled starts at 0.
		if(m_isLimited)
		{
			if(m_idol_id < this.m_bookmark.limitedPositions.Length)
			{
				last_pos = m_bookmark.limitedPositions[m_idol_id];
			}
		}
		else
		{
			if(m_idol_id < this.m_bookmark.positions.Length)
			{
				last_pos = m_bookmark.positions[m_idol_id];
			}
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

		m_helper.SetDelayCreateItem(CreateItem);

		// アイテムリスト 
		SetEventList();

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
	/// イベントリストのセット
	/// </summary>
	protected override void SetEventList()
	{
		m_itemNum = 0;

		if(IdolWork.EventInfos == null)
		{
			return;
		}

		IEnumerable<SelectedEventInfo> selected_events;
		if(m_idol_id == 0)
		{
			// The etc group ignores the mode and lists all of its events.
			selected_events = IdolWork.EventInfos.Where(info => info.cid == m_idol_id);
		}
		else
		{
			// Other idols list only events whose isLimited matches the current mode. The lazy
			// query runs again for both Count and the foreach.
			selected_events = IdolWork.EventInfos.Where(info => info.cid == m_idol_id && info.isLimited == m_isLimited);
		}
		m_itemNum = selected_events.Count();

		foreach(var i_event in selected_events)
		{
			m_helper.DelayAddItem(i_event, ITEM_W, 156.0f);
		}

		m_helper.RepositionItems();
	}

	/// <summary>
	/// アイテムの動的生成
	/// </summary>
	protected override IUIListObject CreateItem(object param, IUIListObject item)
	{
		// パラメータからイベント情報を取得
		SelectedEventInfo event_info = param as SelectedEventInfo;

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
		if(event_info.isOpened)
		{
			// Only opened events show their name and can be tapped.
			title.Text = event_info.name;
			btn.SetInputDelegate(
				(ref POINTER_INFO ptr) =>
				{
					if(ptr.evt == btn.whenToInvoke)
					{
						OnSelectedEvent(event_info.id);
					}
				}
			);
		}
		else
		{
			// Unopened events show "???" and get a null delegate, so tapping them selects nothing.
			title.Text = "???";
			btn.SetInputDelegate(null);
		}

		if(event_info.isOpened)
		{
			// NEW表示
			GameObjectUtil.SetFakeVisible(item.transform.FindChild("NewIcon").gameObject, event_info.count <= 0);
		}
		else
		{
			// Unopened rows never show the NEW icon, whatever their count.
			GameObjectUtil.SetFakeVisible(item.transform.FindChild("NewIcon").gameObject, false);
		}

		return item;
	}

	/// <summary>
	/// イベント選択時
	/// </summary>
	/// <param name="event_id"></param>
	protected override void OnSelectedEvent(int event_id)
	{
		Sound.PlaySe("SE_SYS_TOUCH");

		// Saves the position under the current mode, and then the mode itself, so returning from
		// the event reopens the same mode at the same place.
		if(m_list != null)
		{
			if(m_isLimited)
			{
				if(0 <= m_idol_id && m_idol_id < this.m_bookmark.limitedPositions.Length)
				{
					this.m_bookmark.limitedPositions[m_idol_id] = this.m_helper.LastPos();
				}
			}
			else
			{
				if(0 <= m_idol_id && m_idol_id < this.m_bookmark.positions.Length)
				{
					this.m_bookmark.positions[m_idol_id] = this.m_helper.LastPos();
				}
			}
		}

		if(0 <= m_idol_id && m_idol_id < this.m_bookmark.isLimited.Length)
		{
			this.m_bookmark.isLimited[m_idol_id] = m_isLimited;
		}

		this.LastSelectedEventID = event_id;
		NotifyUIEvent(UI_EVENT.TAP_EVENT_MENU_EVENT);
	}

	/// <summary>
	/// 期間限定ボタン押下
	/// </summary>
	protected void OnSelectedToLimited()
	{
		Sound.PlaySe("SE_SYS_TOUCH");

		// m_isLimited still holds the mode being left, so the position is saved into that mode's
		// array.
		if(m_helper != null)
		{
			if(m_isLimited)
			{
				if(0 <= m_idol_id && m_idol_id < this.m_bookmark.limitedPositions.Length)
				{
					this.m_bookmark.limitedPositions[m_idol_id] = this.m_helper.LastPos();
				}
			}
			else
			{
				if(0 <= m_idol_id && m_idol_id < this.m_bookmark.positions.Length)
				{
					this.m_bookmark.positions[m_idol_id] = this.m_helper.LastPos();
				}
			}
		}

		// Flipped only after the save above, so the old mode's array receives the old position.
		m_isLimited = true;

		if(0 <= m_idol_id && m_idol_id < this.m_bookmark.isLimited.Length)
		{
			this.m_bookmark.isLimited[m_idol_id] = m_isLimited;
		}

		m_toStoryBtn.SetActive(true);
		m_toLimitedBtn.SetActive(false);

		// ShowFunc loads the new title, resets the header texts and rebuilds the list. The
		// previous mode's title texture stays loaded until Hide.
		StartCoroutine(ShowFunc());
	}

	/// <summary>
	/// 書き下ろしボタン押下
	/// </summary>
	protected void OnSelectedToStory()
	{
		Sound.PlaySe("SE_SYS_TOUCH");

		// Same save as in OnSelectedToLimited, done before m_isLimited changes.
		if(m_helper != null)
		{
			if(m_isLimited)
			{
				if(0 <= m_idol_id && m_idol_id < this.m_bookmark.limitedPositions.Length)
				{
					this.m_bookmark.limitedPositions[m_idol_id] = this.m_helper.LastPos();
				}
			}
			else
			{
				if(0 <= m_idol_id && m_idol_id < this.m_bookmark.positions.Length)
				{
					this.m_bookmark.positions[m_idol_id] = this.m_helper.LastPos();
				}
			}
		}

		// Flipped only after the save, so the position is stored under the mode that was left.
		m_isLimited = false;

		if(0 <= m_idol_id && m_idol_id < this.m_bookmark.isLimited.Length)
		{
			this.m_bookmark.isLimited[m_idol_id] = m_isLimited;
		}

		m_toStoryBtn.SetActive(false);
		m_toLimitedBtn.SetActive(true);

		// Reloads the story title and list. The limited title remains loaded until Hide unloads
		// all titles.
		StartCoroutine(ShowFunc());
	}

	/// <summary>
	/// イベントタイトルを読み込む
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator LoadEventTitle()
	{
		// Loads only the title for the current idol and mode, which is the path ShowFunc then
		// reads.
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
			int handle;
			if(m_isLimited)
			{
				handle = ResourceMgr.Load(IdolWork.GetLimitedEventTitlePath(m_idol_id));
			}
			else
			{
				handle = ResourceMgr.Load(IdolWork.GetStoryEventTitlePath(m_idol_id));
			}

			while(!ResourceMgr.IsDone(handle))
			{
				yield return 0;
			}
		}
	}

	/// <summary>
	/// イベントタイトルをアンロードする
	/// </summary>
	protected virtual void UnloadEventTitle()
	{
		// 全てアンロードする
		ResourceMgr.Unload(ETC_TITLE_TEXPATH);

		// Releases both mode titles of every idol in IdolInfos, so titles loaded by earlier mode
		// switches are freed whatever the current idol and mode are.
		foreach(var info in IdolWork.IdolInfos)
		{
			ResourceMgr.Unload(IdolWork.GetLimitedEventTitlePath(info.cid));
			ResourceMgr.Unload(IdolWork.GetStoryEventTitlePath(info.cid));
		}
	}
}

//EOF
