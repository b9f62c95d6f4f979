/*
 * Runs a two-view menu as a small state machine: m_current is the open view, and m_next is the one
 * to open once that view finishes closing. Switching and closing both hide the current view first.
 * The view's CLOSE event reaches ViewClosed, which destroys that view and then either opens m_next
 * or, when m_next is NONE, ends the menu. A chosen boss action is stored in m_closeEvent and sent
 * just before CLOSE, and GetSelectedBossQuestId stays readable at that point.
 */
using UnityEngine;

/// <summary>
/// クエストメニュー。通常クエストの一覧（MenuQuestView）とボス（チャレンジクエスト）の一覧
/// （MenuBossListView）を切り替えて見せる。ボスを選んで詳細から挑戦するとBOSS_ORDER_ENTRY、
/// 挑戦をやめるとBOSS_ABORT_ENTRYを通知して閉じる。
/// </summary>
public class MenuQuestRoot : MenuBase
{
	private enum VIEW
	{
		NONE,
		QUESTS,
		BOSS_LIST,
	}

	private MenuQuestView m_questView;
	private MenuBossListView m_bossView;
	private VIEW m_current = VIEW.NONE;
	private VIEW m_next = VIEW.NONE;		// 今のビューが閉じたあとに開くビュー（NONEでメニューを閉じる）
	private uint m_selectedBossQuestId;
	private Menu.EVENT m_closeEvent = Menu.EVENT.NONE;	// 閉じる前に通知するイベント

	/// <summary>
	/// 選ばれたボス（チャレンジクエスト）のクエストID
	/// </summary>
	public uint GetSelectedBossQuestId()
	{
		return m_selectedBossQuestId;
	}

	public override void Show(object param)
	{
		base.Show(param);
		// Clears any event left over from a previous showing; the first view opens with reset
		// true, while later switches pass false.
		m_closeEvent = Menu.EVENT.NONE;
		Open(VIEW.QUESTS, true);
	}

	public override void Hide()
	{
		// Clearing m_next makes the coming CLOSE event end the menu instead of opening another
		// view.
		m_next = VIEW.NONE;
		HideCurrentView();
	}

	public override void OnPushBack()
	{
		Hide();
	}

	private void Open(VIEW view, bool reset)
	{
		m_current = view;
		switch (view) {
		case VIEW.QUESTS:
			if (m_questView == null) {
				m_questView = Controller.CreateMenuView<MenuQuestView>(Menu.TYPE.QUESTS, ViewEventHandler, null);
			}
			m_questView.Show(reset);
			break;
		case VIEW.BOSS_LIST:
			if (m_bossView == null) {
				m_bossView = Controller.CreateMenuView<MenuBossListView>(Menu.TYPE.BOSS_LIST, ViewEventHandler, null);
			}
			m_bossView.Show(reset, 0);
			break;
		}
	}

	private void HideCurrentView()
	{
		switch (m_current) {
		case VIEW.QUESTS:
			if (m_questView != null) m_questView.Hide();
			break;
		case VIEW.BOSS_LIST:
			if (m_bossView != null) m_bossView.Hide();
			break;
		}
	}

	/// <summary>
	/// 今のビューを閉じて別のビューへ
	/// </summary>
	private void SwitchTo(VIEW view)
	{
		m_next = view;
		HideCurrentView();
	}

	private void ViewEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_CLOSE:
			Hide();
			break;

		case UI_EVENT.TAP_TO_BOSS_LIST:
			SwitchTo(VIEW.BOSS_LIST);
			break;

		case UI_EVENT.TAP_TO_QUEST_LIST:
			SwitchTo(VIEW.QUESTS);
			break;

		case UI_EVENT.TAP_QUEST_MENU_ITEM:
			Controller.ShowQuestPopDialog(m_questView.LastSelectedQuestID, null, null);
			break;

		case UI_EVENT.TAP_BOSS_LIST_ITEM:
			m_selectedBossQuestId = m_bossView.LastSelectedID;
			// When TryNow is set, the details dialog opens in abort mode instead of detail mode.
			MenuStageQuestDetailsView.TYPE type = m_bossView.TryNow ? MenuStageQuestDetailsView.TYPE.ABORT : MenuStageQuestDetailsView.TYPE.DETAIL;
			Controller.ShowBossDetailsDialog(type, m_selectedBossQuestId, BossDetailsHandler, null);
			break;

		case UI_EVENT.CLOSE:
			ViewClosed(sender);
			break;
		}
	}

	private void BossDetailsHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_BOSS_APPLY:
			// The event is only recorded here; ViewClosed sends it once the view has finished
			// closing.
			m_closeEvent = Menu.EVENT.BOSS_ORDER_ENTRY;
			Hide();
			break;
		case UI_EVENT.TAP_BOSS_ABORT:
			m_closeEvent = Menu.EVENT.BOSS_ABORT_ENTRY;
			Hide();
			break;
		}
	}

	/// <summary>
	/// ビューが閉じ終わった：次のビューを開くか、メニューを閉じる
	/// </summary>
	private void ViewClosed(object sender)
	{
		// sender is compared as a plain object reference to tell which view finished closing; only
		// that view is destroyed and cleared, so it is rebuilt the next time it opens.
		if (sender == (object)m_questView && m_questView != null) {
			Object.Destroy(m_questView.gameObject);
			m_questView = null;
		} else if (sender == (object)m_bossView && m_bossView != null) {
			Object.Destroy(m_bossView.gameObject);
			m_bossView = null;
		}

		VIEW next = m_next;
		m_next = VIEW.NONE;
		if (next != VIEW.NONE) {
			Open(next, false);
			return;
		}
		m_current = VIEW.NONE;
		// The stored boss event goes out before CLOSE so the owner can act on it while the menu
		// still exists, and it is cleared so it fires only once.
		if (m_closeEvent != Menu.EVENT.NONE) {
			Menu.EVENT ev = m_closeEvent;
			m_closeEvent = Menu.EVENT.NONE;
			NotifyMenuEvent(ev);
		}
		IsDestroyable = true;
		NotifyMenuEvent(Menu.EVENT.CLOSE);
	}
}
