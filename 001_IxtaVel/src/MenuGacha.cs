/*
 * Gacha flow driven by server calls in coroutines and by view events. Selecting a gacha reserves
 * it and opens its confirm dialog; yes draws, fetches the player's money again and keeps the
 * result in m_drawn. The select view is then hidden, the animation view plays, and its CLOSE opens
 * a single or multi result view depending on the reward count. Closing the result destroys it and
 * the sound player, then shows the select view again or rebuilds it with a fresh load. m_busy runs
 * from reservation to result close, so the select view's CLOSE in that time does not end the menu;
 * only a close with no animation, result or request pending does.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ガチャメニュー。選択画面でガチャを選ぶと予約して確認のダイアログを出し、「はい」で引く。
/// 引いたら演出、結果（1件／複数件）を見せて選択画面に戻る。履歴ボタンで選択中のタブの履歴を、
/// 複数件の結果で報酬を押すとその詳細をダイアログで見せる。
/// </summary>
public class MenuGacha : MenuBase
{
	private MenuGachaSelectView m_select;
	private MenuGachaAnimationView m_anim;
	private ViewBase m_result;
	private Gacha.Result m_drawn;	// 引いた結果（ゲームワークへの反映でGachaWorkからは消える）
	private SoundEffectPlayer m_player;
	private bool m_busy;	// 予約・抽選の通信中

	/// <summary>
	/// このメニューでガチャを引いたか
	/// </summary>
	public bool GachaDrawn { get; private set; }

	public override void Show(object param)
	{
		base.Show(param);
		GachaDrawn = false;
		// The argument goes to the select view's Show: true when the menu opens, false when coming
		// back from a result.
		StartCoroutine(ShowSelect(true));
	}

	public override void Hide()
	{
		if (m_select != null) {
			m_select.Hide();
		}
	}

	public override void OnPushBack()
	{
		// Back is ignored while the select view is hidden or a request is pending.
		if (m_select != null && m_select.gameObject.activeInHierarchy && !m_busy) {
			m_select.NotifyUIEvent(UI_EVENT.TAP_CLOSE);
		}
	}

	private IEnumerator ShowSelect(bool reset_pos)
	{
		yield return StartCoroutine(GachaWork.RequestLoadInfos());
		if (HttpRequestManager.IsError()) {
			// The menu closes after the dialog only when no select view exists yet.
			ShowRequestError(() => m_select == null);
			yield break;
		}
		if (m_select == null) {
			m_select = Controller.CreateMenuView<MenuGachaSelectView>(Menu.TYPE.GACHA_SELECT, SelectEventHandler, null);
		}
		if (m_select != null) {
			m_select.Show(reset_pos);
		}
	}

	private void SelectEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_GACHA_MODE:
			if (!m_busy) {
				StartCoroutine(Reserve(m_select.LastSelectedID));
			}
			break;

		case UI_EVENT.TAP_GACHA_HISTORY:
			if (!m_busy) {
				StartCoroutine(ShowHistory(m_select.SelectedTab));
			}
			break;

		case UI_EVENT.TAP_CLOSE:
			if (!m_busy) {
				m_select.Hide();
			}
			break;

		case UI_EVENT.CLOSE:
			// The view is destroyed even when only hidden for a draw, which is why the result's
			// CLOSE may have to rebuild it through ShowSelect.
			Object.Destroy(m_select.gameObject);
			m_select = null;
			// 結果を見せている間の選択画面の非表示では閉じない
			if (m_anim == null && m_result == null && !m_busy) {
				IsDestroyable = true;
				NotifyMenuEvent(Menu.EVENT.CLOSE);
			}
			break;
		}
	}

	/// <summary>
	/// 選択中のタブのガチャ履歴を読んでダイアログで見せる
	/// </summary>
	private IEnumerator ShowHistory(int group)
	{
		m_busy = true;
		yield return StartCoroutine(GachaWork.RequestLoadHistory(group));
		m_busy = false;
		if (HttpRequestManager.IsError()) {
			ShowRequestError(() => m_select == null);
			yield break;
		}
		Controller.ShowDialogOK(Dialog.TYPE.NORMAL, GachaWork.HistoryMessage, null, null);
	}

	/// <summary>
	/// 予約して確認ダイアログを出す
	/// </summary>
	private IEnumerator Reserve(int gacha_id)
	{
		m_busy = true;
		yield return StartCoroutine(GachaWork.RequestReserveGacha(gacha_id));
		if (HttpRequestManager.IsError()) {
			// m_busy is cleared here only on error; on success it stays set through the dialog
			// and, if confirmed, the whole draw.
			m_busy = false;
			ShowRequestError(() => m_select == null);
			yield break;
		}
		Controller.ShowDialog(GachaWork.ReserveDialog, (object sender, UI_EVENT ui_event, object arg) => {
			switch (ui_event) {
			case UI_EVENT.TAP_YES:
			case UI_EVENT.TAP_OK:
				StartCoroutine(Draw(gacha_id));
				break;
			case UI_EVENT.TAP_NO:
			case UI_EVENT.TAP_CLOSE:
				// Declining releases the busy flag; confirming keeps it until the result view
				// closes.
				m_busy = false;
				break;
			}
		}, null);
	}

	/// <summary>
	/// 引いて演出を始める
	/// </summary>
	private IEnumerator Draw(int gacha_id)
	{
		yield return StartCoroutine(GachaWork.RequestDrawGacha(gacha_id));
		if (!HttpRequestManager.IsError()) {
			// 払ったお金・ジュエルは家具の購入と同じくサーバから取り直す
			int index = CommunicateManager.StartCreateRequest();
			// Sent only after the draw succeeded; an error in either request reaches the check
			// below.
			CommunicateManager.AddRequest(index, IxtaVel.Communicate.GET_SIMPLE_USER_DATA);
			CommunicateManager.SetCallback(index, (uint error, IxtaVel.SimpleUserData res) => {
				if (error == 0 && res != null) {
					UserData.SetSimpleUserData(res);
				}
			});
			yield return StartCoroutine(Send(CommunicateManager.FinishCreateRequest(index, false)));
		}
		if (HttpRequestManager.IsError()) {
			m_busy = false;
			ShowRequestError(() => m_select == null);
			yield break;
		}
		// Marks that this menu has drawn; Show resets it.
		GachaDrawn = true;
		Gacha.Result result = GachaWork.Result;
		// Read before UpdateGameWorkByResult because the animation's CLOSE handler needs it
		// afterwards.
		m_drawn = result;
		GachaWork.UpdateGameWorkByResult();

		// One sound player serves both the animation and the result view and is destroyed when the
		// result closes.
		m_player = SoundEffectPlayer.Create(gameObject, GameWork.GetSETableNameCrc(result.se_tbl_id));
		if (m_select != null) {
			// 選択画面は表示タブを保存して閉じ、結果の後で作り直す
			m_select.Hide();
		}
		m_anim = Controller.CreateMenuView<MenuGachaAnimationView>(Menu.TYPE.GACHA_ANIMATION, AnimEventHandler, null);
		m_anim.Show(m_player, Controller, result.eft_base_id, result.eft_add_ids);
	}

	private void AnimEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		if (ui_event != UI_EVENT.CLOSE) {
			return;
		}
		Object.Destroy(m_anim.gameObject);
		m_anim = null;

		Gacha.Result result = m_drawn;
		// A null reward array counts as zero rewards; exactly one reward uses the single view,
		// while 0 or 10 rewards use the multi view.
		Gacha.Reward[] rewards = result.recipe_ids ?? new Gacha.Reward[0];
		if (rewards.Length == 1) {
			MenuGachaResultSingleView view = Controller.CreateMenuView<MenuGachaResultSingleView>(Menu.TYPE.GACHA_RESULT_SINGLE, ResultEventHandler, null);
			view.Show(m_player, Controller, rewards[0], result.eft_last_id, false);
			m_result = view;
		} else {
			MenuGachaResultManyView view = Controller.CreateMenuView<MenuGachaResultManyView>(Menu.TYPE.GACHA_RESULT_MANY, ResultEventHandler, null);
			view.Show(m_player, Controller, rewards, result.eft_last_id, false, result.eft_heroine_id);
			m_result = view;
		}
	}

	private void ResultEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_GACHA_RECIPE_ICON:
			// 複数件の結果で押した報酬の詳細
			Gacha.Reward reward = (m_result as MenuGachaResultManyView).LastSelectedRecipeID;
			// Furniture opens the furniture dialog with its rarity; anything else opens recipe
			// details, marked new when new_flag is nonzero.
			if (reward.type == IxtaVel.GACHA_PACK_REWARD_TYPE.FURNITURE) {
				Controller.ShowDialogFurnitureDetails(reward.id, reward.rare, null, null);
			} else {
				Controller.ShowDialogRecipeDetails(reward.id, reward.new_flag != 0, null, null);
			}
			break;

		case UI_EVENT.TAP_CLOSE:
			MenuGachaResultSingleView single = m_result as MenuGachaResultSingleView;
			if (single != null) {
				single.Hide();
			} else {
				(m_result as MenuGachaResultManyView).Hide();
			}
			break;

		case UI_EVENT.CLOSE:
			// 結果を閉じたら選択画面へ戻る
			Object.Destroy(m_result.gameObject);
			m_result = null;
			if (m_player != null) {
				Object.Destroy(m_player.gameObject);
				m_player = null;
			}
			// Busy ends only here after a draw, so back and new selections stay blocked until the
			// result closes.
			m_busy = false;
			if (m_select != null) {
				m_select.gameObject.SetActive(true);
				m_select.Show(false);
			} else {
				// The select view is rebuilt with a fresh info load when it was destroyed during
				// the draw.
				StartCoroutine(ShowSelect(false));
			}
			break;
		}
	}
}
