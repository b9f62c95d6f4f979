/*
 * Drives an item menu. The chosen item is reserved, the player confirms in a yes/no dialog, and
 * the use is confirmed. The local count then drops by one and the user data is fetched again
 * through SeqRequesting before a result dialog. MENU, ASK and RESULT have no case in Update; those
 * states wait for menu or dialog callbacks to move them. A network error shows a dialog and
 * returns to MENU, so the player can pick again.
 */
using UnityEngine;

namespace Restaurant
{
	/// <summary>
	/// アイテム使用メニュー: アイテムメニュー (MenuItems: 持ち物とショップ, only_recover_tab なら
	/// 回復タブだけ) の持ち物から選んだアイテムを 予約 → 確認ダイアログ → 確定 の順で使い,
	/// 効果はサーバのユーザデータを取り直して反映する. 使うか閉じたら終わり.
	/// </summary>
	public class SeqUsingItem : Sequence
	{
		private enum STATE
		{
			OPEN,
			MENU,
			RESERVE,
			ASK,
			CONFIRM,
			REFRESH,
			RESULT,
			CLOSE,
			END,
		}

		private bool m_only_recover_tab;
		private STATE m_state = STATE.OPEN;
		private bool m_menu_open;
		private uint m_item_id;
		private Sequence m_sub_seq;

		public SeqUsingItem(bool only_recover_tab)
		{
			m_only_recover_tab = only_recover_tab;
		}

		public override bool Update()
		{
			switch (m_state) {
			case STATE.OPEN:
				Open();
				break;
			case STATE.RESERVE:
				// Waits both for ItemWork's reserved flag and for the HTTP manager to go idle
				// before reading its error state.
				if (ItemWork.Reserved && !HttpRequestManager.IsBusy()) {
					if (CheckError()) {
						Ask();
					}
				}
				break;
			case STATE.CONFIRM:
				if (ItemWork.Comfirmed && !HttpRequestManager.IsBusy()) {
					if (CheckError()) {
						// The count drops locally right away; fresh user data follows.
						ItemWork.AddItemNum(m_item_id, -1);
						RequestUserData();
					}
				}
				break;
			case STATE.REFRESH:
				if (m_sub_seq.Update()) {
					m_sub_seq = null;
					ShowResult();
				}
				break;
			case STATE.CLOSE:
				Close();
				break;
			}
			return m_state == STATE.END;
		}

		private void Open()
		{
			if (uiController == null) {
				DebugUtil.LogError("SeqUsingItem: cannot open the item menu");
				m_state = STATE.END;
				return;
			}
			m_menu_open = true;
			m_state = STATE.MENU;
			// Shows only the recover tab when asked; otherwise every tab.
			RestaurantManager.Instance.Menus.ShowItemsMenu(m_only_recover_tab ? MenuItemsView.TYPE.POTION_ONLY : MenuItemsView.TYPE.ALL, MenuHandler);
		}

		private void MenuHandler(MenuBase sender, Menu.EVENT menu_event, object arg)
		{
			switch (menu_event) {
			case Menu.EVENT.ITEMS_USE_ITEM:
				// Selections made while a dialog or request is in progress are ignored.
				if (m_state != STATE.MENU) {
					return;
				}
				m_item_id = ((MenuItems)sender).LastSelectedItemID;
				// With none held the tap is ignored and the menu stays open.
				if (ItemWork.GetItemNum(m_item_id) == 0) {
					return;
				}
				ItemWork.UseFiniteItemReserve(m_item_id);
				m_state = STATE.RESERVE;
				break;
			case Menu.EVENT.CLOSE:
				m_menu_open = false;
				// Closing the menu ends the sequence from any state.
				m_state = STATE.END;
				break;
			}
		}

		/// <summary>
		/// 通信エラーならダイアログを出してメニューへ戻し false
		/// </summary>
		private bool CheckError()
		{
			if (!HttpRequestManager.IsError()) {
				return true;
			}
			uint error = HttpRequestManager.GetErrorCode();
			HttpRequestManager.ClearError();
			// RESULT here just parks Update while the error dialog is shown.
			m_state = STATE.RESULT;
			uiController.ShowErrorDialog((NetCore.HTTP_ERROR)(int)error, NetworkManager.IsFatalError(error), (s, e, a) => {
				if (e == UI_EVENT.CLOSE) {
					m_state = STATE.MENU;
				}
			}, null);
			return false;
		}

		private void Ask()
		{
			m_state = STATE.ASK;
			uiController.ShowDialogYesNo(Dialog.TYPE.NORMAL, ItemWork.Message, (s, e, a) => {
				switch (e) {
				case UI_EVENT.TAP_YES:
					ItemWork.UseFiniteItemConfirm();
					m_state = STATE.CONFIRM;
					break;
				case UI_EVENT.TAP_NO:
					m_state = STATE.MENU;
					break;
				}
			}, null);
		}

		private void RequestUserData()
		{
			int index = CommunicateManager.StartCreateRequest();
			CommunicateManager.AddRequest(index, IxtaVel.Communicate.GET_SIMPLE_USER_DATA);
			CommunicateManager.SetCallback(index, new CommunicateManager.GetSimpleUserDataCallback((error, res) => {
				if (error == 0 && res != null) {
					UserData.UpdateUserDataWithoutAccountingForMoney(res);
				}
			}));
			m_sub_seq = new SeqRequesting(CommunicateManager.FinishCreateRequest(index, true));
			m_state = STATE.REFRESH;
		}

		private void ShowResult()
		{
			// Saves the refreshed user data locally before the result.
			UserData.Save();
			if (sound != null) {
				sound.PlaySe("SE_JIN_KAIFUKU");
			}
			m_state = STATE.RESULT;
			uiController.ShowDialogOK(Dialog.TYPE.NORMAL, ItemWork.Message, (s, e, a) => {
				if (e == UI_EVENT.CLOSE) {
					m_state = STATE.CLOSE;
				}
			}, null);
		}

		/// <summary>
		/// メニューを閉じる (閉じた通知で終わり)
		/// </summary>
		private void Close()
		{
			// While the menu is open, Close asks it to hide on every frame in CLOSE; the menu's
			// CLOSE event then ends the sequence.
			if (m_menu_open) {
				RestaurantManager.Instance.Menus.HideCurrentMenu();
			} else {
				m_state = STATE.END;
			}
		}
	}
}
