using UnityEngine;

namespace Restaurant
{
	/// <summary>
	/// アイテム使用メニュー: 一覧 (only_recover_tab なら回復タブだけ) から選んだアイテムを
	/// 予約 → 確認ダイアログ → 確定 の順で使い, 効果はサーバのユーザデータを取り直して反映する.
	/// 使うか閉じたら終わり.
	/// </summary>
	public class SeqUsingItem : Sequence
	{
		private const string VIEW_PREFAB = "UI/View/MenuItemsView";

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
		private MenuItemsView m_view;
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
				if (ItemWork.Reserved && !HttpRequestManager.IsBusy()) {
					if (CheckError()) {
						Ask();
					}
				}
				break;
			case STATE.CONFIRM:
				if (ItemWork.Comfirmed && !HttpRequestManager.IsBusy()) {
					if (CheckError()) {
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
			Object prefab = Resources.Load(VIEW_PREFAB);
			if (uiController == null || prefab == null) {
				DebugUtil.LogError("SeqUsingItem: cannot open " + VIEW_PREFAB);
				m_state = STATE.END;
				return;
			}
			m_view = uiController.CreateDialogView<MenuItemsView>(prefab);
			m_view.SetUIHandler(ViewHandler, null);
			m_view.Show(m_only_recover_tab ? MenuItemsView.TYPE.POTION_ONLY : MenuItemsView.TYPE.ALL, true);
			m_state = STATE.MENU;
		}

		private void ViewHandler(object sender, UI_EVENT ui_event, object arg)
		{
			if (m_state != STATE.MENU) {
				return;
			}
			switch (ui_event) {
			case UI_EVENT.TAP_ITEM_MENU_ITEM:
				m_item_id = m_view.LastSelectedItemID;
				if (ItemWork.GetItemNum(m_item_id) == 0) {
					return;
				}
				ItemWork.UseFiniteItemReserve(m_item_id);
				m_state = STATE.RESERVE;
				break;
			case UI_EVENT.CLOSE:
				m_state = STATE.CLOSE;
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

		private void Close()
		{
			if (m_view != null) {
				m_view.Hide();
				Object.Destroy(m_view.gameObject);
				m_view = null;
			}
			m_state = STATE.END;
		}
	}
}
