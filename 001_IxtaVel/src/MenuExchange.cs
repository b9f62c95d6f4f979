/*
 * Runs the furniture exchange menu as a state machine that Update ticks each frame. It loads the
 * owned furniture list, shows the goods view, asks for a quantity, sends a reserve request, asks
 * for confirmation, sends a confirm request and shows the returned result text. The nested states
 * share data through fields on the outer menu. The chosen id and count flow from INPUT into
 * REQUEST_RESERVE, the reserve response into CONFIRM, and the result text from REQUEST_CONFIRM
 * into RESULT. Failures and refusals fall back to SHOW, except that a failed load or a close from
 * SHOW goes to HIDE, which closes the menu.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuExchange : MenuBase {

	/// <summary>
	/// Built and started in Awake and ticked from Update; every state below holds this menu as its
	/// context.
	/// </summary>
	private StateMachine<STATE, CMD> m_sm;
	/// <summary>
	/// Created on the first SHOW entry and reused on later returns to SHOW; HIDE destroys it and
	/// sets it back to null.
	/// </summary>
	private MenuIdolGoodsView m_view;

	/// <summary>
	/// Furniture id copied from the view's last selection in SHOW; INPUT and REQUEST_RESERVE read
	/// it.
	/// </summary>
	private int m_selected_id;
	/// <summary>
	/// Quantity from the exchange dialog; it is nonzero whenever REQUEST_RESERVE runs, because
	/// INPUT quits on zero.
	/// </summary>
	private int m_exchange_num;
	/// <summary>
	/// Set when a result dialog is closed so the next SHOW entry rebuilds the list once, then
	/// cleared there.
	/// </summary>
	private bool m_needs_update_list;
	/// <summary>
	/// Reserve response, stored only while the layout save/load flag is valid; CONFIRM reads it to
	/// pick the warning text.
	/// </summary>
	private IxtaVel.ExchangeFromFurnitureReserve m_ExchangeFromFurnitureReserve;
	/// <summary>
	/// Result text from the confirm response, shown as-is by RESULT.
	/// </summary>
	private string m_result_article;

	public override void Hide()
	{
		// Closing is sent as a TAP_CLOSE on the view, so it is acted on by the SHOW state's
		// handler, which moves to HIDE.
		m_view.NotifyUIEvent (UI_EVENT.TAP_CLOSE);
	}

	public override void OnPushBack()
	{
		// A back press closes the same way as Hide.
		m_view.NotifyUIEvent (UI_EVENT.TAP_CLOSE);
	}

	/// <summary>
	/// Registers all ten states and their NEXT/QUIT transitions before starting in BEGIN; BEGIN
	/// moves straight on, so the furniture list is requested as soon as the menu starts.
	/// </summary>
	private void Awake()
	{
		// ステートマシン構築.
		m_sm = new StateMachine<STATE, CMD> ();
		m_sm.AddState (new StateBegin (this));
		m_sm.AddState (new StateRequestLoad (this));
		m_sm.AddState (new StateShow (this));
		m_sm.AddState (new StateInput (this));
		m_sm.AddState (new StateRequestReserve (this));
		m_sm.AddState (new StateConfirm (this));
		m_sm.AddState (new StateRequestConfirm (this));
		m_sm.AddState (new StateResult (this));
		m_sm.AddState (new StateHide (this));
		m_sm.AddState (new StateEnd (this));
		m_sm.SetTransition (STATE.BEGIN, CMD.NEXT, STATE.REQUEST_LOAD);
		m_sm.SetTransition (STATE.REQUEST_LOAD, CMD.NEXT, STATE.SHOW);
		m_sm.SetTransition (STATE.REQUEST_LOAD, CMD.QUIT, STATE.HIDE);
		m_sm.SetTransition (STATE.SHOW, CMD.NEXT, STATE.INPUT);
		m_sm.SetTransition (STATE.SHOW, CMD.QUIT, STATE.HIDE);
		m_sm.SetTransition (STATE.INPUT, CMD.NEXT, STATE.REQUEST_RESERVE);
		// Every QUIT after SHOW returns to SHOW and keeps the menu open; only REQUEST_LOAD and
		// SHOW quit to HIDE.
		m_sm.SetTransition (STATE.INPUT, CMD.QUIT, STATE.SHOW);
		m_sm.SetTransition (STATE.REQUEST_RESERVE, CMD.NEXT, STATE.CONFIRM);
		m_sm.SetTransition (STATE.REQUEST_RESERVE, CMD.QUIT, STATE.SHOW);
		m_sm.SetTransition (STATE.CONFIRM, CMD.NEXT, STATE.REQUEST_CONFIRM);
		m_sm.SetTransition (STATE.CONFIRM, CMD.QUIT, STATE.SHOW);
		m_sm.SetTransition (STATE.REQUEST_CONFIRM, CMD.NEXT, STATE.RESULT);
		m_sm.SetTransition (STATE.REQUEST_CONFIRM, CMD.QUIT, STATE.SHOW);
		// Looping back to REQUEST_LOAD fetches owned furniture again before SHOW, which then
		// rebuilds the list because RESULT set m_needs_update_list.
		m_sm.SetTransition (STATE.RESULT, CMD.NEXT, STATE.REQUEST_LOAD);
		m_sm.SetTransition (STATE.HIDE, CMD.NEXT, STATE.END);
		// 初期ステートのセットして開始.
		m_sm.Start (STATE.BEGIN);
	}

	/// @brief エラーダイアログを表示
	private void ShowErrorDialog(uint error, CMD next)
	{
		// Code 1 skips any dialog and moves with next at once.
		if (error == 1u) {
			m_sm.MoveNext (next);
		} else {
			// Fatal errors reboot from the dialog's close callback; other errors move with next
			// only after the dialog closes, so the machine stays in the current state until then.
			bool fatal = NetworkManager.IsFatalError (error);
			// Code 8257 gets a dialog built from text resources instead of the generic error
			// dialog, with an extra line when fatal.
			if (error == 8257u) {
				string str = TextResource.GetText (983044u);
				if (fatal) {
					str += "\n" + TextResource.GetText (2228256u);
				}
				// Appends the code as four lowercase hex digits, e.g. 255 becomes "(N-00ff)".
				str += string.Format ("\n(N-{0,4:x4})", error);
				Controller.ShowDialogOK (Dialog.TYPE.NORMAL, str, (object sender, UI_EVENT e, object a) => {
					if (e == UI_EVENT.CLOSE) {
						if (fatal) {
							RestaurantManager.Instance.Reboot ();	// リブート.
						} else {
							m_sm.MoveNext (next);
						}
					}
				});
			} else {
				Controller.ShowErrorDialog ((NetCore.HTTP_ERROR)error, fatal, (object sender, UI_EVENT e, object a) => {
					if (e == UI_EVENT.CLOSE) {
						if (fatal) {
							RestaurantManager.Instance.Reboot ();	// リブート.
						} else {
							m_sm.MoveNext (next);
						}
					}
				});
			}
		}
	}

	/// @brief 更新.
	private void Update()
	{
		m_sm.Update ();
	}
	/// <summary>
	/// Handles the sort dialog's events. arg is unboxed as an int before the switch, so every event
	/// sent here must carry an int. The view re-sorts only when the tapped type differs from the
	/// sort type stored in UserData.
	/// </summary>
	protected void IdolGoodsSortMenuDlgHandler(object sender, UI_EVENT uiEvent, object arg)
	{
		MenuLayoutSortSelectView.SORT_TYPE type = (MenuLayoutSortSelectView.SORT_TYPE)(int)arg;
		switch (uiEvent) {
		case UI_EVENT.TAP_LAYOUT_SORT_TYPE:
			if ((int)type != UserData.GetIdolGoodsSortType ()) {
				m_view.ChangeSortType ();
			}
			break;
		default:
				break;
		}
	}

	#region ステートマシンの定義

	/// @enum STATE
	/// ステート.
	private enum STATE
	{
		BEGIN = 0,			///< 初期化.
		REQUEST_LOAD,		///< リソースロードのリクエスト.
		SHOW,				///< 表示中.
		INPUT,				///< 払い込み数量入力.
		REQUEST_RESERVE,	///< 払い込みのリクエスト.
		CONFIRM,			///< 払い込み確認.
		REQUEST_CONFIRM,	///< 払い込み確定.
		RESULT,				///< 払い込み結果表示.
		HIDE,				///< 隠し中.
		END,				///< 終了.
	};

	/// @enum CMD
	/// コマンド.
	private enum CMD
	{
		NONE = 0,
		NEXT,		///< 次の画面へ.
		QUIT,		///< 中断.
	};

	/// @class StateBase
	/// ステート基底.
	private class StateBase : StateMachine<STATE, CMD>.StateBase
	{
		/// <summary>
		/// The owning menu; states read and write the shared fields and call ShowErrorDialog
		/// through it.
		/// </summary>
		protected MenuExchange m_context;

		public StateBase( STATE s, MenuExchange context ) : base(s)
		{
			m_context = context;
		}

		/// <summary>
		/// The default entry moves on at once, so a state that does not override Entry advances as
		/// soon as it is entered.
		/// </summary>
		public override void Entry()
		{
			MoveNext (CMD.NEXT);		// 次の遷移先へコマンドを進める（呼ばれない場合もある）.
		}
	}

	/// @class StateBegin
	/// ステート:BEGIN:初期化.
	private class StateBegin : StateBase
	{
		public StateBegin(MenuExchange context) : base(STATE.BEGIN, context)
		{
		}

		public override void Entry()
		{
			// BEGIN only starts the chain into REQUEST_LOAD.
			MoveNext (CMD.NEXT);			// 次の遷移先へコマンドを進める（呼ばれない場合もある）.
		}
	}

	/// @class StateEnd
	/// ステート:END:終了.
	private class StateEnd : StateBase
	{
		public StateEnd(MenuExchange context) : base(STATE.END, context)
		{
		}
	}

	/// @class StateRequestLoad
	/// ステート:REQUEST_LOAD:表示のためのリソースロードリクエスト.
	private class StateRequestLoad : StateBase
	{
		private RequestData m_request;

		public StateRequestLoad(MenuExchange context) : base(STATE.REQUEST_LOAD, context)
		{
		}

		public override void Entry()
		{
			// Builds one request for the owned furniture list and queues it; the outcome is
			// checked in Idle, not here.
			int request_handle = CommunicateManager.StartCreateRequest ();
			CommunicateManager.AddRequest (request_handle, IxtaVel.Communicate.GET_POSSESSION_FURNITURE_LIST);
			CommunicateManager.SetCallback(request_handle, CbFunc);
			m_request = CommunicateManager.FinishCreateRequest (request_handle, false);
			HttpRequestManager.AddRequest (m_request);
		}

		private void CbFunc(uint error, IxtaVel.PossessionFurnitureList res)
		{
			if (error == 0u) {
				// The list is stored only on success; on an error, Idle finds the HTTP error and
				// shows the dialog.
				RestaurantWork.Instance.SetFurnitureData (res);
			}
		}

		public override void Idle()
		{
			// Waits until the queued request has started and the manager is no longer busy before
			// reading its error state.
			if (!HttpRequestManager.IsStarted (m_request.ID)) {
				return;
			}
			if (HttpRequestManager.IsBusy ()) {
				return;
			}
			if (HttpRequestManager.IsError ()) {
				uint error = HttpRequestManager.GetErrorCode ();
				// The error is cleared before the dialog so the next request doesn't see it; after
				// the dialog, QUIT leads to HIDE.
				HttpRequestManager.ClearError ();
				m_context.ShowErrorDialog (error, CMD.QUIT);
			} else {
				MoveNext (CMD.NEXT);
			}
		}
	}

	/// @class StateShow
	/// ステート:SHOW:表示.
	private class StateShow : StateBase
	{
		public StateShow(MenuExchange context) : base(STATE.SHOW, context)
		{
		}

		public override void Entry()
		{
			if (m_context.m_view == null) {
				m_context.m_view = m_context.Controller.CreateMenuView<MenuIdolGoodsView>( Menu.TYPE.IDOL_GOODS, null, null );
				m_context.m_view.SetType( MenuIdolGoodsView.TYPE.EXCHANGE );
				m_context.m_view.ShowBody (true);
			}
			// The list is refreshed once per closed RESULT, because the flag is cleared here.
			if (m_context.m_needs_update_list) {
				m_context.m_needs_update_list = false;
				m_context.m_view.UpdateList ();
			}
			// The handler is set again on each entry because leaving SHOW by an item tap clears
			// it.
			m_context.m_view.SetUIHandler (EventHandler, null);
		}

		private void EventHandler(object sender, UI_EVENT ui_event, object arg)
		{
			switch (ui_event) {
			case UI_EVENT.TAP_TAB_IDOL_GOODS_MENU_ITEM:
				// Clearing the handler before moving on stops further taps on the list while
				// INPUT's dialog is open.
				m_context.m_selected_id = m_context.m_view.LastSelectedFurnitureID;
				m_context.m_view.SetUIHandler (null, null);
				MoveNext (CMD.NEXT);
				break;
			case UI_EVENT.TAP_OPEN_IDOL_GOODS_SORT_SELECT:
				// 並び順選択ダイアログを開く.
				m_context.Controller.ShowIdolGoodsSortMenuDialog(m_context.IdolGoodsSortMenuDlgHandler,m_context.m_view.SortType); 
				break;	
			case UI_EVENT.TAP_CLOSE:
				m_context.m_view.SetUIHandler (null, null);
				MoveNext (CMD.QUIT);
				break;
			}
		}
	}

	/// @class StateHide
	/// ステート:HIDE:表示終了.
	private class StateHide : StateBase
	{
		public StateHide(MenuExchange context) : base(STATE.HIDE, context)
		{
		}

		public override void Entry()
		{
			// The view can be null here when the first load failed before SHOW ever ran.
			if (m_context.m_view != null) {
				m_context.m_view.HideImmediately ();
				GameObject.Destroy (m_context.m_view.gameObject);
				m_context.m_view = null;
			}
			// Marks the menu destroyable and reports CLOSE to its owner before moving to END.
			m_context.IsDestroyable = true;
			m_context.NotifyMenuEvent (Menu.EVENT.CLOSE);
			MoveNext (CMD.NEXT);
		}
	}

	/// @class StateInput
	/// ステート:INPUT:払い込み数量入力.
	private class StateInput : StateBase
	{
		public StateInput(MenuExchange context) : base(STATE.INPUT, context)
		{
		}

		public override void Entry()
		{
			// Opens the quantity dialog for the chosen furniture; the state waits here until YES
			// or NO comes back.
			m_context.Controller.ShowDialogExchange (m_context.m_selected_id, DialogHandler, null);
		}

		private void DialogHandler(object sender, UI_EVENT ui_event, object arg)
		{
			switch (ui_event) {
			case UI_EVENT.TAP_YES:
				// This runs before the zero check below, so it also happens when YES is tapped
				// with a count of zero.
				if (UserData.GetSystemValidFlags().m_isLayoutSaveLoadFlagValid) {
					// 家具交換後はレイアウト関連をリロードするフラグをオンにする
					GameWork.Instance.m_isLayoutSaveLoadData = false;
				}
				// The sender is cast to ExchangeDialogView to read the chosen count.
				ExchangeDialogView view = sender as ExchangeDialogView;
				// A zero count is logged and treated like NO, returning to SHOW.
				if (view.ExchangeNum == 0) {
					DebugUtil.LogError ("MenuExchange: exchange num is 0.");
					MoveNext (CMD.QUIT);
					return;
				}
				m_context.m_exchange_num = view.ExchangeNum;
				DebugUtil.Log ("exchange " + m_context.m_exchange_num);
				MoveNext (CMD.NEXT);		// 次の遷移先へコマンドを進める（呼ばれない場合もある）.
				break;
			case UI_EVENT.TAP_NO:
				MoveNext (CMD.QUIT);		// 次の遷移先へコマンドを進める（呼ばれない場合もある）.
				break;
			}
		}
	}

	/// @class StateRequestReserve
	/// ステート:STATE.REQUEST_RESERVE:払い込みのリクエスト.
	private class StateRequestReserve : StateBase
	{
		private RequestData m_request;

		public StateRequestReserve(MenuExchange context) : base(STATE.REQUEST_RESERVE, context)
		{
		}

		public override void Entry()
		{
			// Sends the choice as one id-to-count entry under "ex_data". Both values are cast to
			// ushort, which in unchecked C# keeps only the low 16 bits, so a count of 65536 would
			// be sent as 0.
			Dictionary<ushort, ushort> entry = new Dictionary<ushort, ushort>();
			entry.Add((ushort)m_context.m_selected_id, (ushort)m_context.m_exchange_num);
			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("ex_data", entry);
			int request_handle = CommunicateManager.StartCreateRequest ();
			CommunicateManager.AddRequest (request_handle, IxtaVel.Communicate.EXCHANGE_FROM_FURNITURE_RESERVE, param);
			CommunicateManager.SetCallback(request_handle, CbFunc);
			m_request = CommunicateManager.FinishCreateRequest (request_handle, false);
			HttpRequestManager.AddRequest (m_request);
		}

		private void CbFunc(uint error, IxtaVel.ExchangeFromFurnitureReserve res)
		{
			if (error == 0u) {
				if (UserData.GetSystemValidFlags().m_isLayoutSaveLoadFlagValid) {
					// The response is kept only when the layout flag is valid; CONFIRM ignores it
					// otherwise.
					m_context.m_ExchangeFromFurnitureReserve = res;
				}
			}
		}

		public override void Idle()
		{
			// Same polling as REQUEST_LOAD, except that an error returns to SHOW after the dialog
			// and success goes to CONFIRM.
			if (!HttpRequestManager.IsStarted (m_request.ID)) {
				return;
			}
			if (HttpRequestManager.IsBusy ()) {
				return;
			}
			if (HttpRequestManager.IsError ()) {
				uint error = HttpRequestManager.GetErrorCode ();
				HttpRequestManager.ClearError ();
				m_context.ShowErrorDialog (error, CMD.QUIT);// 次の遷移先へコマンドを進める（呼ばれない場合もある）.
			} else {
				MoveNext (CMD.NEXT);		// 次の遷移先へコマンドを進める（呼ばれない場合もある）.
			}
		}
	}

	/// @class StateConfirm
	/// ステート:CONFIRM:払い込み確認.
	private class StateConfirm : StateBase
	{
		public StateConfirm(MenuExchange context) : base(STATE.CONFIRM, context)
		{
		}

		public override void Entry()
		{
			string text = string.Empty;
			bool flag = false;
			// The stronger warning is chosen only when the flag is valid and the reserve response
			// reports at least one placed furniture removed; a null response or a count of 0 keeps
			// the normal text.
			if (UserData.GetSystemValidFlags ().m_isLayoutSaveLoadFlagValid) {
				// 家具合成によってレイアウトから家具が外れるか
				if (m_context.m_ExchangeFromFurnitureReserve != null && m_context.m_ExchangeFromFurnitureReserve.layout_remove_furniture_num > 0) {
					flag = true;
				}

				if (flag) {
					// レイアウトに設置されている家具が外れてしまうのでより強い注意が必要な警告に切り替える
					text = TextResource.GetText (983045u);
				} else {
					text = TextResource.GetText (983043u);
				}
			} else {
				text = TextResource.GetText (983043u);
			}

			// YES proceeds to the confirm request; NO returns to SHOW.
			m_context.Controller.ShowDialogYesNo (Dialog.TYPE.BUTLER_WARN, text, DialogHandler, null, Dialog.ALIGN.DEFAULT);
		}

		private void DialogHandler(object sender, UI_EVENT ui_event, object arg)
		{
			switch (ui_event) {
			case UI_EVENT.TAP_YES:
				MoveNext (CMD.NEXT);		// 次の遷移先へコマンドを進める（呼ばれない場合もある）.
				break;
			case UI_EVENT.TAP_NO:
				MoveNext (CMD.QUIT);		// 次の遷移先へコマンドを進める（呼ばれない場合もある）.
				break;
			}
		}
	}

	/// @class StateRequestConfirm
	/// ステート:REQUEST_CONFIRM:払い込み確定.
	private class StateRequestConfirm : StateBase
	{
		private RequestData m_request;

		public StateRequestConfirm(MenuExchange context) : base(STATE.REQUEST_CONFIRM, context)
		{
		}

		public override void Entry()
		{
			int request_handle = CommunicateManager.StartCreateRequest ();
			// The confirm request carries no parameters; the transitions reach it only after a
			// successful reserve and a YES in CONFIRM.
			CommunicateManager.AddRequest (request_handle, IxtaVel.Communicate.EXCHANGE_FROM_FURNITURE_CONFIRM);
			CommunicateManager.SetCallback(request_handle, CbFunc);
			m_request = CommunicateManager.FinishCreateRequest (request_handle, false);
			HttpRequestManager.AddRequest (m_request);
		}

		private void CbFunc(uint error, IxtaVel.ExchangeFromFurnitureConfirm res)
		{
			if (error == 0u) {
				// The result text is saved only on success; the error path goes to SHOW, so RESULT
				// never shows it.
				m_context.m_result_article = res.result_article;
			}
		}

		public override void Idle()
		{
			if (!HttpRequestManager.IsStarted (m_request.ID)) {
				return;
			}
			if (HttpRequestManager.IsBusy ()) {
				return;
			}
			if (HttpRequestManager.IsError ()) {
				uint error = HttpRequestManager.GetErrorCode ();
				HttpRequestManager.ClearError ();
				m_context.ShowErrorDialog (error, CMD.QUIT);// 次の遷移先へコマンドを進める（呼ばれない場合もある）.
			} else {
				MoveNext (CMD.NEXT);		// 次の遷移先へコマンドを進める（呼ばれない場合もある）.
			}
		}
	}

	/// @class StateResult
	/// ステート:RESULT:払い込み結果表示.
	private class StateResult : StateBase
	{
		public StateResult(MenuExchange context) : base(STATE.RESULT, context)
		{
		}

		public override void Entry()
		{
			m_context.Controller.ShowDialogOK (Dialog.TYPE.LARGE, m_context.m_result_article, DialogHandler, null, Dialog.ALIGN.DEFAULT );
		}

		private void DialogHandler(object sender, UI_EVENT ui_event, object arg)
		{
			switch (ui_event) {
			case UI_EVENT.CLOSE:
				// Closing flags a list refresh and moves to REQUEST_LOAD, which fetches owned
				// furniture before SHOW.
				m_context.m_needs_update_list = true;
				MoveNext (CMD.NEXT);		// 次の遷移先へコマンドを進める（呼ばれない場合もある）.
				break;
			}
		}
	}

	#endregion // ステートマシンの定義
}
