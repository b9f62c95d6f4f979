/*
 * Drives the layout menu with a state machine. Show and Hide only record a pending command, and
 * Update applies it once the machine is in BEGIN or IDLE. LOAD requests the owned furniture list
 * over HTTP, and SHOW then creates the view and footer panel and displays them. UI events from the
 * view and panel go through two UIEventQueue instances. Their handlers are replaced on entry to
 * IDLE, CHANGE and HIDE, so the same event can mean different things in different states. CHANGE
 * destroys the view and flips between the furniture and idol-goods kinds. HIDE waits for both view
 * and panel to report CLOSE before reaching END.
 */
using UnityEngine;
using IxtaVel;
using NetCore;
using System.Collections;

public class MenuLayout : MenuBase
{
	public class Params
	{
		public TYPE type;
	};

	public enum KIND
	{
		NONE = 0,
		FURNITURES = 1,// アイテム配置
		IDOL_GODDS = 2,// アイドルグッズ配置
	}
	
	public enum TYPE
	{
		NONE,

		WHOLE,
		TABS,
	}

	enum CMD
	{
		NONE,

		NEXT,
		SHOW,
		HIDE,
		CHANGE,
	}

	private enum STATE
	{
		BEGIN,
		LOAD,
		SHOW,
		HIDE,
		IDLE,
		CHANGE,
		END,
	}

	StateMachine<STATE, CMD> m_sm;
	TYPE m_type;
	/// <summary>
	/// Type requested by Show(TYPE); it is copied into m_type by Update together with m_next_cmd,
	/// then reset to NONE.
	/// </summary>
	TYPE m_next_type;
	/// <summary>
	/// Chooses which view ShowFunc builds; Show(object) sets it to FURNITURES and
	/// ChangeEventHandler flips it.
	/// </summary>
	KIND m_kind;


	bool m_isLoaded;		// データ取得済みフラグ
	/// <summary>
	/// Set by WaitLoad when the request fails. It stops WaitLoad from reporting ready, and it makes
	/// HideExit send LAYOUT_ERROR_CLOSE instead of CLOSE before clearing it.
	/// </summary>
	bool m_error;

	/// <summary>
	/// Set by the two hide-time CLOSE handlers; HideWait only moves on when both are true.
	/// </summary>
	bool m_hide_view;
	bool m_hide_panel;

	/// <summary>
	/// Returns 0 and logs an error while no view exists, which is before the first SHOW and after
	/// HIDE or CHANGE has destroyed it.
	/// </summary>
	public int LastSelectedFurnitureID
	{
		get
		{
			if (m_view == null)
			{
				DebugUtil.LogError("MenuLayout: view is null.");
				return 0;
			}
			return m_view.LastSelectedFurnitureID;
		}
	}

	public TYPE Type { get { return m_type; } }

	/// <summary>
	/// Pending command for Update; NONE means nothing is queued.
	/// </summary>
	CMD m_next_cmd;		//	次のコマンド

	// UIイベントキュー
	UIEventQueue m_event_queue_view;
	UIEventQueue m_event_queue_panel;

	// メニュービュー
	MenuLayoutViewBase m_view;

	// フッターパネル
	MenuLayoutPanel m_panel;

	/// <summary>
	/// Only BEGIN and IDLE accept SHOW and HIDE from outside, because Update forwards commands only
	/// there. SHOW, CHANGE and HIDE leave through NEXT, which their own handlers issue. END has no
	/// outgoing transition.
	/// </summary>
	void Awake()
	{
		// 状態遷移の初期化
		m_sm = new StateMachine<STATE, CMD>();

		m_sm.In(STATE.BEGIN)
			.On(CMD.SHOW).GoTo(STATE.LOAD)
			.On(CMD.HIDE).GoTo(STATE.HIDE);

		m_sm.In(STATE.LOAD)
			.ExecEntryCoroutine(RequestLoad)
			.ExecIdle(WaitLoad)
			.On(CMD.SHOW).GoTo(STATE.SHOW)
			.On(CMD.HIDE).GoTo(STATE.HIDE);

		m_sm.In(STATE.SHOW)
			.ExecEntry(ShowFunc)
			.On(CMD.NEXT).GoTo(STATE.IDLE);
		
		m_sm.In(STATE.IDLE)
			.ExecEntry(WaitInputEntry)
			.ExecIdle(WaitInput)
			.On(CMD.SHOW).GoTo(STATE.SHOW)
			.On(CMD.HIDE).GoTo(STATE.HIDE)
			.On(CMD.CHANGE).GoTo(STATE.CHANGE);

		m_sm.In(STATE.HIDE)
			.ExecEntry(HideEntry)
			.ExecIdle(HideWait)
			.ExecExit(HideExit)
			.On(CMD.NEXT).GoTo(STATE.END);

		m_sm.In(STATE.CHANGE)
			.ExecEntry(ChangeEntry)
			.ExecIdle(WaitInput)
			.On(CMD.NEXT).GoTo(STATE.SHOW);

		m_sm.In(STATE.END);
		
		m_sm.Start(STATE.BEGIN);
	}

	void Update()
	{
		// A command requested during a transition, or while in LOAD, SHOW, CHANGE or HIDE, stays
		// in m_next_cmd and is retried every frame. For example, a Hide issued during CHANGE takes
		// effect only after CHANGE → SHOW → IDLE.
		if (m_sm.IsInTransition == false && m_next_cmd != CMD.NONE)
		{
			if( m_sm.Current == STATE.BEGIN || m_sm.Current == STATE.IDLE )
			{
				// m_type is assigned before MoveNext so that ShowFunc, on entering SHOW, reads the
				// newly requested type.
				m_type = m_next_type;
				m_sm.MoveNext(m_next_cmd);
				m_next_type = TYPE.NONE;
				m_next_cmd = CMD.NONE;
			}
		}
		m_sm.Update();

		// Queued UI events are dispatched here every frame after the state machine update,
		// whatever the state.
		if( m_event_queue_view != null )
		{
			m_event_queue_view.Flush();
		}
		if( m_event_queue_panel != null )
		{
			m_event_queue_panel.Flush();
		}
	}

	public override void Show(object param)
	{
		// パラメータが有効な場合
		Params prm = param as Params;

		// Anything that is not a Params, including null, hides the menu instead of showing it.
		if (prm == null)
		{
			Hide();
			return;
		}
		m_kind = KIND.FURNITURES;
		Show(prm.type);
	}

	public void Show(TYPE type)
	{
		// Requesting the type already shown is ignored. Unblocking undoes the touch block set by
		// Hide or by a sort dialog.
		if( m_type == type )
		{
			return;
		}
		m_next_cmd = CMD.SHOW;
		m_next_type = type;
		if (m_event_queue_view != null)
		{
			m_event_queue_view.Unblock();
		}
		if (m_event_queue_panel != null)
		{
			m_event_queue_panel.Unblock();
		}
	}

	public override void Hide()
	{
		// Touches are cleared and blocked, so taps made before the HIDE transition runs are
		// dropped.
		m_isLoaded = false;
		if (m_event_queue_view != null)
		{
			m_event_queue_view.ClearTouchEvent();
			m_event_queue_view.BlockTouchEvent();
		}
		if( m_event_queue_panel != null )
		{
			m_event_queue_panel.ClearTouchEvent();
			m_event_queue_panel.BlockTouchEvent();
		}
		m_next_cmd = CMD.HIDE;
	}

	public override void OnPushBack()
	{
		// The back button is handled as a tap on the view's close button, which the view queue
		// turns into LAYOUT_CLOSE while in IDLE.
		m_view.NotifyUIEvent(UI_EVENT.TAP_CLOSE);
	}

	private IEnumerator RequestLoad()
	{
		// Builds a batch with one request for the owned furniture list. It then yields one frame
		// at a time until the HTTP manager has accepted the request, has started it and is no
		// longer busy. FurnitureDataCbFunc stores the result; errors are only logged here and are
		// handled by WaitLoad.
		int nIndex = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest(nIndex, Communicate.GET_POSSESSION_FURNITURE_LIST);
		CommunicateManager.SetCallback(nIndex, new CommunicateManager.GetPossessionFurnitureListCallback(FurnitureDataCbFunc));
		RequestData request = CommunicateManager.FinishCreateRequest(nIndex);
		while (!HttpRequestManager.AddRequest(request))
		{
			yield return 0;
		}
		while (!HttpRequestManager.IsStarted(request.ID))
		{
			yield return 0;
		}
		while (HttpRequestManager.IsBusy())
		{
			yield return 0;
		}
		if (HttpRequestManager.IsError())
		{
			DebugUtil.LogWarning(string.Format("MenuLayout.RequestLoad -> ErrorCode: 0x{0:x8}", HttpRequestManager.GetErrorCode()));
		}
	}

	private void FurnitureDataCbFunc(uint error, PossessionFurnitureList res)
	{
		// Only a zero error code stores the list; on failure the previous restaurant data is left
		// as it was.
		if (error == 0)
		{
			RestaurantWork.Instance.SetFurnitureData(res);
		}
	}

	private void WaitLoad()
	{
		// Error code 1 hides the menu without a dialog. Other codes show an error dialog, and on
		// its CLOSE a fatal error reboots while any other error hides the menu. m_error stays true
		// so the ready branch is not taken while the dialog is open.
		if (HttpRequestManager.IsError())
		{
			uint error_code = HttpRequestManager.GetErrorCode();
			HttpRequestManager.ClearError();
			m_error = true;
			if(error_code == 1)
			{
				m_sm.MoveNext(CMD.HIDE);
			}
			else
			{
				var isFatal = NetworkManager.IsFatalError(error_code);
				Controller.ShowErrorDialog((HTTP_ERROR)error_code, isFatal,
					(object sender, UI_EVENT ui_event, object arg) => {
						if(ui_event == UI_EVENT.CLOSE)
						{
							if (isFatal)
							{
								RestaurantManager.Instance.Reboot();
							}
							else
							{
								m_sm.MoveNext(CMD.HIDE);
							}
						}
					});
			}
		}
		else if (!m_error)
		{
			// Success marks the data loaded, tells the owner the layout is ready and enters SHOW.
			m_isLoaded = true;
			NotifyMenuEvent(Menu.EVENT.LAYOUT_READY);
			m_sm.MoveNext(CMD.SHOW);
		}
	}

	private void ShowFunc()
	{

		// The view and panel are created only when absent, so a SHOW from IDLE reuses them. The
		// panel button is set to point at the other kind.
		if ( m_view == null )
		{
			//	初回または家具でアイドルの店舗時は、新規作成
			switch (m_kind)
			{
				case KIND.FURNITURES:
					m_view = Controller.CreateMenuView<MenuLayoutView>(Menu.TYPE.LAYOUT);
					break;
				case KIND.IDOL_GODDS:
					MenuIdolGoodsView viewIdolGoods = Controller.CreateMenuView<MenuIdolGoodsView>(Menu.TYPE.IDOL_GOODS);
					viewIdolGoods.SetType(MenuIdolGoodsView.TYPE.LAYOUT);
					m_view = viewIdolGoods;
					break;
			}
		}

		if ( m_panel == null )
		{
			UnityEngine.Object prefabPanel = Resources.Load("UI/Layout/MenuLayoutPanel");
			m_panel = Controller.CreateViewFooter<MenuLayoutPanel>(prefabPanel, UIParams.LAYERS_DEPTH.CENTER);
			switch (m_kind)
			{
				case KIND.FURNITURES:
					m_panel.Set(MenuLayoutPanel.STATUS.TO_IDOL_GOODS);
					break;
				case KIND.IDOL_GODDS:
					m_panel.Set(MenuLayoutPanel.STATUS.TO_FURNITURES);
					break;
			}
		}

		// TABS shows only the tab strip with the panel UP, and WHOLE shows the body with the panel
		// DOWN. Any other type changes neither, yet the machine still moves to IDLE.
		switch (m_type)
		{
			case TYPE.TABS:
				m_view.ShowTab();
				m_panel.Show(MenuLayoutPanel.SHOW.UP);
				break;
			case TYPE.WHOLE:
				m_view.ShowBody();
				m_panel.Show(MenuLayoutPanel.SHOW.DOWN);
				break;
		}
	
		// 次へ
		m_sm.MoveNext(CMD.NEXT);
	}

	private void WaitInputEntry()
	{
		// Fresh queues are made on every entry to IDLE, which replaces the handlers set by CHANGE.
		// The view and panel callbacks only enqueue events; dispatch happens when the queues
		// flush.
		m_event_queue_view = new UIEventQueue(ViewEventHandler);
		m_event_queue_panel = new UIEventQueue(PanelEventHandler);

		m_view.SetUIHandler((object sender, UI_EVENT ui_event, object arg) => {
			m_event_queue_view.Enqueue(sender, ui_event, arg);
		});

		m_panel.SetUIHandler((object sender, UI_EVENT ui_event, object arg) => {
			m_event_queue_panel.Enqueue(sender, ui_event, arg);
		});
	}

	private void WaitInput()
	{
		if (m_event_queue_view != null)
		{
			m_event_queue_view.Flush();
		}
		if (m_event_queue_panel != null)
		{
			m_event_queue_panel.Flush();
		}
	}

	private void ViewEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event)
		{
			case UI_EVENT.TAP_TAB_LAYOUT_CHAIR:		// タブ変更(イス）
			case UI_EVENT.TAP_TAB_LAYOUT_TABLE:		// タブ変更（テーブル）
			case UI_EVENT.TAP_TAB_LAYOUT_SINK:		// タブ変更(シンク）
			case UI_EVENT.TAP_TAB_LAYOUT_COUNTER:	// タブ変更（カウンター）
			case UI_EVENT.TAP_TAB_LAYOUT_WALL:		// タブ変更（壁紙）
			case UI_EVENT.TAP_TAB_LAYOUT_FLOOR:		// タブ変更（床紙）
			case UI_EVENT.TAP_TAB_LAYOUT_OBJECT:	// タブ変更（補助アイテム）
			case UI_EVENT.TAP_TAB_IDOL_GOODS_OTOWA:			// タブ変更（オトワ）
			case UI_EVENT.TAP_TAB_IDOL_GOODS_KIRISHIMA:     // タブ変更（キリシマ）
			case UI_EVENT.TAP_TAB_IDOL_GOODS_TSUJI:         // タブ変更（ツジ）
			case UI_EVENT.TAP_TAB_IDOL_GOODS_FUWA:			// タブ変更（フワ）
			case UI_EVENT.TAP_TAB_IDOL_GOODS_DATE:			// タブ変更（ダテ）
			case UI_EVENT.TAP_TAB_IDOL_GOODS_KANZAKI:		// タブ変更（カンザキ）
			case UI_EVENT.TAP_TAB_IDOL_GOODS_ALL:			// タブ変更（総合）
				// Tab taps are reported to the owner only in TABS mode and are ignored while the
				// whole body is shown.
				if( m_type == TYPE.TABS )
				{
					NotifyMenuEvent(Menu.EVENT.LAYOUT_TAP_TAB);
				}
				break;

			case UI_EVENT.TAP_CLOSE:	// 閉じる
				NotifyMenuEvent(Menu.EVENT.LAYOUT_CLOSE);
				break;

			case UI_EVENT.TAP_LAYOUT_MENU_ITEM:	// アイテム選択またはアイドルグッズ選択
				NotifyMenuEvent(Menu.EVENT.LAYOUT_SELECTED);
				break;

			case UI_EVENT.TAP_TAB_IDOL_GOODS_MENU_ITEM:
				NotifyMenuEvent(Menu.EVENT.LAYOUT_SELECTED);
				break;

			case UI_EVENT.TAP_OPEN_LAYOUT_SORT_SELECT:		//	並び替え（家具配置・家具と補助）
				// Both queues are cleared and blocked while the sort dialog is open. The dialog
				// handler's CLOSE unblocks them.
				if (m_event_queue_view != null)
				{
					m_event_queue_view.ClearTouchEvent();
					m_event_queue_view.BlockTouchEvent();
				}
				if (m_event_queue_panel != null)
				{
					m_event_queue_panel.ClearTouchEvent();
					m_event_queue_panel.BlockTouchEvent();
				}
				//並び順設定ダイアログレイアウト配置（家具）を表示
				Controller.ShowLayoutSortMenuDialog(LayoutSortMenuDlgHandler ,m_view.SortType);
				break;

			case UI_EVENT.TAP_OPEN_IDOL_GOODS_SORT_SELECT:	//	並び替え（アイドルグッズ）
				if (m_event_queue_view != null)
				{
					m_event_queue_view.ClearTouchEvent();
					m_event_queue_view.BlockTouchEvent();
				}
				if ( m_event_queue_panel != null )
				{
					m_event_queue_panel.ClearTouchEvent();
					m_event_queue_panel.BlockTouchEvent();
				}
				//並び順設定ダイアログレイアウト配置（アイドルグッズ）を表示
				Controller.ShowIdolGoodsSortMenuDialog(IdolGoodsSortMenuDlgHandler, m_view.SortType);
				break;
		}
	}

	//並び順設定ダイアログハンドラ（家具）
	protected void LayoutSortMenuDlgHandler(object sender, UI_EVENT uiEvent, object arg)
	{
		// The argument is cast to SORT_TYPE before the switch, for every event. The view re-sorts
		// only when the picked type differs from the furniture sort type saved in UserData.
		MenuLayoutSortSelectView.SORT_TYPE argSortType = (MenuLayoutSortSelectView.SORT_TYPE)arg;
		switch (uiEvent)
		{
			case UI_EVENT.TAP_LAYOUT_SORT_TYPE:	// ジャンル選択
				if ( argSortType != (MenuLayoutSortSelectView.SORT_TYPE)UserData.GetLayoutSortType() )
					m_view.ChangeSortType();
				break;
			case UI_EVENT.TAP_CLOSE:
				break;

			case UI_EVENT.CLOSE:				// 閉じた
				if (m_event_queue_view != null)
				{
					m_event_queue_view.Unblock();
				}
				if (m_event_queue_panel != null)
				{
					m_event_queue_panel.Unblock();
				}
				break;
		}
	}

	//並び順設定ダイアログハンドラ（アイドルグッズ）
	protected void IdolGoodsSortMenuDlgHandler(object sender, UI_EVENT uiEvent, object arg)
	{
		// Same flow as the furniture handler, but it compares against the idol goods sort type
		// saved in UserData.
		MenuLayoutSortSelectView.SORT_TYPE argSortType = (MenuLayoutSortSelectView.SORT_TYPE)arg;
		switch (uiEvent)
		{
			case UI_EVENT.TAP_LAYOUT_SORT_TYPE:  // ジャンル選択
				if ( argSortType != (MenuLayoutSortSelectView.SORT_TYPE)UserData.GetIdolGoodsSortType() )
					m_view.ChangeSortType();
				break;
			case UI_EVENT.TAP_CLOSE:
				break;

			case UI_EVENT.CLOSE:                // 閉じた
				if (m_event_queue_view != null)
				{
					m_event_queue_view.Unblock();
				}
				if (m_event_queue_panel != null)
				{
					m_event_queue_panel.Unblock();
				}
				break;
		}
	}

	private void PanelEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event)
		{
			// Both switch buttons issue the same CHANGE; the direction is decided later by m_kind
			// in ChangeEventHandler.
			case UI_EVENT.TAP_LAYOUT_CHANGE_TO_IDOL_GOODS:	// アイドルグッズパネル遷移ボタンが押された
			case UI_EVENT.TAP_LAYOUT_CHANGE_TO_FURNITURES:	// アイテムパネル遷移ボタンが押された
				m_sm.MoveNext(CMD.CHANGE);
				break;
		}
	}

	private void ChangeEntry()
	{
		// Only view events are listened to here. The panel queue is dropped and the panel's
		// handler is cleared, so the switch button cannot start a second CHANGE. Hiding the view
		// leads to its CLOSE, which ChangeEventHandler handles.
		m_event_queue_view = new UIEventQueue(ChangeEventHandler);
		m_event_queue_panel = null;

		m_view.SetUIHandler(	// リスナ
			(object sender, UI_EVENT ui_event, object arg) => {
				m_event_queue_view.Enqueue(sender, ui_event, arg);
			});

		// フッターパネルにはリスナをセットしない（つまり切り替えボタンが押せないように
		m_panel.SetUIHandler(null);

		m_view.Hide();
	}

	private void ChangeEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		// On the view's CLOSE the old view is destroyed and the kind is flipped, then NEXT enters
		// SHOW. There ShowFunc builds the other view, since m_view is now null, with the same
		// m_type. For example, FURNITURES in TABS becomes IDOL_GODDS in TABS, and the panel points
		// back to furnitures.
		if (ui_event == UI_EVENT.CLOSE)
		{
			if (m_view != null)
			{
				Destroy(m_view.gameObject);
				m_view = null;
			}

			switch (m_kind)
			{
				case KIND.FURNITURES:
					m_kind = KIND.IDOL_GODDS;
					m_panel.Set(MenuLayoutPanel.STATUS.TO_FURNITURES);
					break;
				case KIND.IDOL_GODDS:
					m_kind = KIND.FURNITURES;
					m_panel.Set(MenuLayoutPanel.STATUS.TO_IDOL_GOODS);
					break;
			}
	
			// 次へ
			m_sm.MoveNext(CMD.NEXT);
		}
	}

	private void HideEntry()
	{
		// With no view, for example when hidden from BEGIN or after a load error, the machine goes
		// straight to END.
		if (m_view == null)
		{
			m_sm.MoveNext(CMD.NEXT);
			return;
		}

		m_event_queue_view = new UIEventQueue(HideEventHandler);
		m_event_queue_panel = new UIEventQueue(HidePanelEventHandler);

		m_view.SetUIHandler((object sender, UI_EVENT ui_event, object arg) => {
			m_event_queue_view.Enqueue(sender, ui_event, arg);
		});

		m_panel.SetUIHandler((object sender, UI_EVENT ui_event, object arg) => {
			m_event_queue_panel.Enqueue(sender, ui_event, arg);
		});

		// Flags are reset before the hide animations start; each CLOSE handler sets its own flag.
		m_hide_view = false;
		m_hide_panel = false;

		m_view.Hide();
		m_panel.Hide();
	}

	private void HideWait()
	{
		// Flushing is what runs the CLOSE handlers that set the two flags.
		WaitInput();

		if(m_hide_view && m_hide_panel)
		{
			m_hide_view = false;
			m_hide_panel = false;
			m_sm.MoveNext(CMD.NEXT);
		}
	}

	private void HideEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		if (ui_event == UI_EVENT.CLOSE)
		{
			if (m_view != null)
			{
				Destroy(m_view.gameObject);
				m_view = null;
			}
			// Both item caches are cleared whichever kind was shown.
			RestaurantManager.Instance.Menus.ItemChache.Clear(MenuItemCache.KEY.LAYOUT);
			RestaurantManager.Instance.Menus.ItemChache.Clear(MenuItemCache.KEY.IDOL_GOODS);

			m_hide_view = true;
		}
	}

	private void HidePanelEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		if (ui_event == UI_EVENT.CLOSE)
		{
			if (m_panel != null)
			{
				Destroy(m_panel.gameObject);
				m_panel = null;
			}

			m_hide_panel = true;
		}
	}

	private void HideExit()
	{
		// Resetting the type lets a later Show of any type pass the same-type check. The owner
		// gets LAYOUT_ERROR_CLOSE after a load error. Otherwise it gets CLOSE, but only when no
		// layout menu is on standby.
		m_type = TYPE.NONE;
		IsDestroyable = true;
		if (m_error == true)
		{
			NotifyMenuEvent(Menu.EVENT.LAYOUT_ERROR_CLOSE);
			m_error = false;
		}
		else if (RestaurantManager.Instance.Menus.HasStandbyMenu(Menu.TYPE.LAYOUT) == false )
		{
			NotifyMenuEvent(Menu.EVENT.CLOSE);
		}
	}
}
