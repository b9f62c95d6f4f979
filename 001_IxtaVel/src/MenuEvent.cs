/*
 * Album menu with two views in turn: the idol list, then the chosen idol's event list. Only one
 * view exists at a time; each is destroyed on its CLOSE event, and the handlers decide what comes
 * next from m_nextIdolId and m_closing. Picking an idol stores its ID and hides the idol list,
 * whose CLOSE then opens the events for that ID, or closes the menu when no ID is stored. The
 * event list's CLOSE goes back to the idols unless Hide has set m_closing. Returning from a script
 * skips the server reloads and opens the event list directly.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// イベントメニュー（アルバム）。アイドルとイベントの一覧を取り直してアイドル一覧
/// （MenuEventSelectIdolViewV2）を見せ、選んだアイドルのイベント一覧（MenuEventSelectEventViewV2）
/// へ進む。開いているイベントを選ぶとそのスクリプトを始める。イベント一覧を閉じるとアイドル一覧へ戻る。
/// スクリプトから戻ったときは、持っている一覧でそのアイドルのイベント一覧から開く。
/// </summary>
public class MenuEvent : MenuBase
{
	/// <summary>
	/// MenuManager.ShowEventMenu / ShowEventMenuAfterScriptの引数
	/// </summary>
	public class Params
	{
		public bool from_menu;		// メインメニューから開いたか（スクリプトから戻るときに渡る）
		public bool after_script;	// スクリプトから戻ったところか
		public int idol_id;			// after_scriptのとき、イベント一覧を開くアイドル
	}

	/// <summary>
	/// Marks that no idol is waiting for its event list.
	/// </summary>
	private const int NONE = -1;

	private Params m_param;
	private MenuEventSelectIdolViewV2 m_idols;
	private MenuEventSelectEventViewV2 m_events;
	private int m_nextIdolId = NONE;	// アイドル一覧が閉じたあとにイベント一覧を開くアイドル
	private bool m_closing;				// イベント一覧が閉じたらメニューを閉じる

	public override void Show(object param)
	{
		base.Show(param);
		m_param = param as Params;
		m_closing = false;
		StartCoroutine(ShowFunc());
	}

	public override void Hide()
	{
		// Setting m_closing and clearing the pending idol makes whichever view closes next end the
		// menu instead of opening the other list.
		m_closing = true;
		m_nextIdolId = NONE;
		if (m_events != null) {
			m_events.Hide();
		}
		if (m_idols != null) {
			m_idols.Hide();
		}
	}

	public override void OnPushBack()
	{
		// Back hides only the front view; closing the event list this way returns to the idol list
		// because m_closing stays false.
		if (m_events != null) {
			m_events.Hide();
		} else if (m_idols != null) {
			m_idols.Hide();
		}
	}

	private IEnumerator ShowFunc()
	{
		if (m_param.after_script) {
			ShowEvents(m_param.idol_id);
			yield break;
		}
		// 取れなかったときは（ログ済み）持っている一覧で見せる
		yield return StartCoroutine(IdolWork.RequestLoadIdolInfoList());
		yield return StartCoroutine(IdolWork.RequestLoadEventInfoList());
		// Clears any error from the two loads so it is not reported later; the idol view then
		// shows whatever lists IdolWork already holds.
		HttpRequestManager.ClearError();
		ShowIdols();
	}

	private void ShowIdols()
	{
		m_idols = Controller.CreateMenuView<MenuEventSelectIdolViewV2>(Menu.TYPE.ALBUM, IdolsEventHandler, null);
		m_idols.Show();
	}

	/// <summary>
	/// イベント一覧。限定か書き下ろしかはビューのブックマークが覚えている
	/// </summary>
	private void ShowEvents(int idol_id)
	{
		m_events = Controller.CreateMenuView<MenuEventSelectEventViewV2>(Menu.TYPE.EVENTS_V2, EventsEventHandler, null);
		m_events.Show(idol_id);
	}

	/// <summary>
	/// 選んだイベントのスクリプトを始める。戻ったときRestaurantManagerがGameWorkのアルバムの
	/// パラメータを見て、見た回数を増やしこのメニューをそのアイドルのイベント一覧から開き直す
	/// </summary>
	private void StartEvent(Idol.EventInfo info)
	{
		GameWork.ScriptParamFromAlbum album = GameWork.GetScriptParamFromAlbum();
		album.eventId = info.id;
		album.idolId = info.cid;
		album.isFromAlbum = true;
		album.isFromMenu = m_param.from_menu;
		// Read from the event view before the script starts, so the album can reopen on the same
		// kind of list.
		album.isFromLimited = m_events.IsLimited;

		GameWork.ScriptParamForBoot param = new GameWork.ScriptParamForBoot();
		param.idolId = info.cid;
		param.eventId = (uint)info.id;
		param.scriptName = info.script;
		param.skipReqReadEvent = false;
		// A count of 0 means never seen, so the script cannot be quit and is not a replay; a count
		// of 3 makes both enableQuit and replay true.
		param.enableQuit = !(info.count == 0);
		param.replay = !(info.count == 0);	// 見たことのあるイベントは見直し
		RestaurantManager.Instance.FloorMaster.StartEvent(param);
	}

	private void Close()
	{
		IsDestroyable = true;
		NotifyMenuEvent(Menu.EVENT.CLOSE);
	}

	private void IdolsEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_EVENT_MENU_IDOL:
			// The ID is kept until the view's CLOSE arrives, because the event list opens only
			// after the idol list is destroyed.
			m_nextIdolId = m_idols.LastSelectedIdolID;
			m_idols.Hide();
			break;

		case UI_EVENT.TAP_CLOSE:
			m_idols.Hide();
			break;

		case UI_EVENT.CLOSE:
			Object.Destroy(m_idols.gameObject);
			m_idols = null;
			if (m_nextIdolId != NONE) {
				int idol_id = m_nextIdolId;
				// Reset before ShowEvents so a later idol-list close without a selection closes
				// the menu.
				m_nextIdolId = NONE;
				ShowEvents(idol_id);
			} else {
				Close();
			}
			break;
		}
	}

	private void EventsEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_EVENT_MENU_EVENT:
			StartEvent(IdolWork.GetEventInfo(m_events.LastSelectedEventID));
			break;

		case UI_EVENT.TAP_CLOSE:
			m_events.Hide();
			break;

		case UI_EVENT.CLOSE:
			Object.Destroy(m_events.gameObject);
			m_events = null;
			if (m_closing) {
				Close();
			} else {
				ShowIdols();
			}
			break;
		}
	}
}
