/*
 * Item menu driven by m_state: view events are acted on only in the expected state, and Update
 * polls the two purchase steps. A purchase goes STORE to RESERVE when the reserve request is sent,
 * to ASK once it is done, to CONFIRM on yes, to RESULT once confirmed, and back to STORE when the
 * result or error dialog closes. Switching between inventory and store hides one view with
 * m_switching set so its CLOSE is ignored, and both views are kept for reuse. Close destroys both
 * views and notifies CLOSE; it is reached from a view's real CLOSE, from HideCurrentView when
 * nothing is shown, or after a failed first load.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// アイテムメニュー。持ち物（MenuItemsView）とショップ（MenuStoreView）を切り替えて表示する。
/// 持ち物で選んだアイテム（LastSelectedItemID）は ITEMS_USE_ITEM で呼び出し元に使ってもらう。
/// ショップで選んだ商品は 予約 → 確認ダイアログ → 確定 で買い、所持数とお金をサーバから取り直す。
/// 切り替えるたびに ITEMS_SWITCH_TO_STORE / ITEMS_SWITCH_TO_INVENTORY を通知する。
/// Showの引数は持ち物の表示の種類（MenuItemsView.TYPE、なければALL）。開くと所持数を取り直す。
/// </summary>
public class MenuItems : MenuBase
{
	private enum STATE
	{
		INVENTORY,	// 持ち物を表示中
		LOADING,	// ショップの商品を取得中
		STORE,		// ショップを表示中
		RESERVE,	// 購入の予約中
		ASK,		// 購入確認中
		CONFIRM,	// 購入の確定中
		RESULT,		// 購入結果の表示中
		CLOSE,		// 閉じた
	}

	private MenuItemsView m_inventory;
	private MenuStoreView m_store;
	private MenuItemsView.TYPE m_type = MenuItemsView.TYPE.ALL;
	/// <summary>
	/// Starts as CLOSE so HideCurrentView before Show does nothing.
	/// </summary>
	private STATE m_state = STATE.CLOSE;
	private bool m_switching;	// 切り替えで隠したビューのCLOSEは閉じる合図ではない

	/// <summary>
	/// 持ち物で最後に選んだアイテム
	/// </summary>
	public uint LastSelectedItemID { get; private set; }

	public override void Show(object param)
	{
		base.Show(param);
		// A param that is not a TYPE keeps the previous m_type, which is ALL the first time.
		if (param is MenuItemsView.TYPE) {
			m_type = (MenuItemsView.TYPE)param;
		}
		m_state = STATE.LOADING;
		StartCoroutine(OpenInventory());
	}

	public override void Hide()
	{
		HideCurrentView();
	}

	public override void OnPushBack()
	{
		// Back is ignored while loading or in the middle of a purchase.
		if (m_state == STATE.INVENTORY || m_state == STATE.STORE) {
			HideCurrentView();
		}
	}

	void Update()
	{
		switch (m_state) {
		case STATE.RESERVE:
			// Waits until ItemWork reports the reservation and no request is busy before checking
			// the error.
			if (ItemWork.Reserved && !HttpRequestManager.IsBusy()) {
				if (!CheckError()) {
					m_state = STATE.ASK;
					// ASK stops Update from opening the dialog again; TAP_NO returns to STORE
					// without confirming.
					Controller.ShowDialogYesNo(Dialog.TYPE.NORMAL, ItemWork.Message ?? string.Empty, (object sender, UI_EVENT ui_event, object arg) => {
						switch (ui_event) {
						case UI_EVENT.TAP_YES:
							ItemWork.ExchangeItemShopProductConfirm();
							m_state = STATE.CONFIRM;
							break;
						case UI_EVENT.TAP_NO:
							m_state = STATE.STORE;
							break;
						}
					}, null);
				}
			}
			break;
		case STATE.CONFIRM:
			// Same wait for the confirm step; RESULT then stops polling while the result coroutine
			// runs.
			if (ItemWork.Comfirmed && !HttpRequestManager.IsBusy()) {
				if (!CheckError()) {
					m_state = STATE.RESULT;
					StartCoroutine(ShowPurchaseResult());
				}
			}
			break;
		}
	}

	private void ShowInventory(bool reset_tab)
	{
		if (m_inventory == null) {
			m_inventory = Controller.CreateMenuView<MenuItemsView>(Menu.TYPE.INVENTORY, InventoryHandler, null);
		}
		// true shows the type given to Show; false passes TYPE.PREVIOUS instead of m_type.
		m_inventory.Show(reset_tab ? m_type : MenuItemsView.TYPE.PREVIOUS, reset_tab);
		m_state = STATE.INVENTORY;
	}

	private void HideCurrentView()
	{
		// Hides the inventory in INVENTORY state, otherwise an active store, otherwise closes
		// directly when no view is up, for example during LOADING.
		if (m_state == STATE.INVENTORY && m_inventory != null) {
			m_inventory.Hide();
		} else if (m_store != null && m_store.gameObject.activeSelf) {
			m_store.Hide();
		} else if (m_state != STATE.CLOSE) {
			Close();
		}
	}

	private void InventoryHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_ITEM_MENU_ITEM:
			if (m_state == STATE.INVENTORY) {
				LastSelectedItemID = m_inventory.LastSelectedItemID;
				NotifyMenuEvent(Menu.EVENT.ITEMS_USE_ITEM);
			}
			break;
		case UI_EVENT.TAP_SWITCH_TO_STORE:
			if (m_state == STATE.INVENTORY) {
				m_state = STATE.LOADING;
				// The flag is set only around the Hide call, so only a CLOSE raised within that
				// call is ignored.
				m_switching = true;
				m_inventory.Hide();
				m_switching = false;
				StartCoroutine(ShowStore());
			}
			break;
		case UI_EVENT.TAP_CLOSE:
			if (m_state == STATE.INVENTORY) {
				m_inventory.Hide();
			}
			break;
		case UI_EVENT.CLOSE:
			if (!m_switching) {
				Close();
			}
			break;
		}
	}

	private void StoreHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_STORE_MENU_ITEM:
			if (m_state == STATE.STORE) {
				m_state = STATE.RESERVE;
				ItemWork.ExchangeItemShopProductReserve(m_store.LastSelectedShopItemID);
			}
			break;
		case UI_EVENT.TAP_SWITCH_TO_ITEM:
			if (m_state == STATE.STORE) {
				m_switching = true;
				m_store.Hide();
				m_switching = false;
				ShowInventory(false);
				// The owner is told only after the inventory is shown again.
				NotifyMenuEvent(Menu.EVENT.ITEMS_SWITCH_TO_INVENTORY);
			}
			break;
		case UI_EVENT.TAP_CLOSE:
			if (m_state == STATE.STORE) {
				m_store.Hide();
			}
			break;
		case UI_EVENT.CLOSE:
			if (!m_switching) {
				Close();
			}
			break;
		}
	}

	/// <summary>
	/// 所持数をサーバから取り直してから持ち物を表示する（プレゼントで受け取ったアイテムも数える）
	/// </summary>
	private IEnumerator OpenInventory()
	{
		yield return StartCoroutine(ItemWork.RequestLoadItemNum());
		if (HttpRequestManager.IsError()) {
			ShowRequestError(() => {
				// A failed first load closes the menu; returning false keeps the base from closing
				// it a second time.
				Close();
				return false;
			});
			yield break;
		}
		ShowInventory(true);
	}

	/// <summary>
	/// 商品一覧（とユーザデータ）を取り直してからショップを表示する
	/// </summary>
	private IEnumerator ShowStore()
	{
		yield return StartCoroutine(ItemWork.RequestLoadShopItemList());
		if (HttpRequestManager.IsError()) {
			ShowRequestError(() => {
				// A failed store load goes back to the inventory instead.
				ShowInventory(false);
				return false;
			});
			yield break;
		}
		if (m_store == null) {
			m_store = Controller.CreateMenuView<MenuStoreView>(Menu.TYPE.STORE, StoreHandler, null);
		}
		m_store.Show(false);
		m_state = STATE.STORE;
		NotifyMenuEvent(Menu.EVENT.ITEMS_SWITCH_TO_STORE);
	}

	/// <summary>
	/// 買ったあと売上を精算してから所持数とお金をサーバから取り直し、結果を出す
	/// </summary>
	private IEnumerator ShowPurchaseResult()
	{
		// Order: settle money, reload item counts, then fetch user data again, before the error
		// check.
		yield return StartCoroutine(RestaurantManager.Instance.AccountForMoney());
		yield return StartCoroutine(ItemWork.RequestLoadItemNum());
		int index = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest(index, IxtaVel.Communicate.GET_SIMPLE_USER_DATA);
		CommunicateManager.SetCallback(index, new CommunicateManager.GetSimpleUserDataCallback((uint error, IxtaVel.SimpleUserData res) => {
			if (error == 0 && res != null) {
				UserData.SetSimpleUserData(res);
			}
		}));
		RequestData request = CommunicateManager.FinishCreateRequest(index, false);
		yield return StartCoroutine(Send(request));
		if (CheckError()) {
			yield break;
		}
		// User data is saved only when no error was found.
		UserData.Save();
		Controller.ShowDialogOK(Dialog.TYPE.NORMAL, ItemWork.Message ?? string.Empty, (object sender, UI_EVENT ui_event, object arg) => {
			if (ui_event == UI_EVENT.CLOSE) {
				m_state = STATE.STORE;
			}
		}, null);
	}

	/// <summary>
	/// 通信エラーならダイアログを出し（閉じたらショップへ戻る）true
	/// </summary>
	private bool CheckError()
	{
		if (!HttpRequestManager.IsError()) {
			return false;
		}
		// RESULT keeps Update idle until the dialog closes and the callback returns to STORE.
		m_state = STATE.RESULT;
		ShowRequestError(() => {
			m_state = STATE.STORE;
			return false;
		});
		return true;
	}

	private void Close()
	{
		// Set first so HideCurrentView and back do nothing afterwards.
		m_state = STATE.CLOSE;
		if (m_inventory != null) {
			Object.Destroy(m_inventory.gameObject);
			m_inventory = null;
		}
		if (m_store != null) {
			Object.Destroy(m_store.gameObject);
			m_store = null;
		}
		IsDestroyable = true;
		NotifyMenuEvent(Menu.EVENT.CLOSE);
	}
}
