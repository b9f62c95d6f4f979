/*
 * Shows each forced notice that has important-notice data in its own OK dialog, one after another.
 * It then sends the shown IDs as read through SeqRequesting and clears the important notices.
 * WAIT_DIALOG has no case, so Update idles until a dialog's CLOSE sets SHOW again.
 */
using System.Collections.Generic;
using System.Linq;
using IxtaVel;

namespace Restaurant
{
	/// <summary>
	/// 起動時に受け取った重要なお知らせを 1 件ずつダイアログで見せ, 全部見たら既読を送って消す.
	/// </summary>
	public class SeqNotifyingNews : Sequence
	{
		private enum STATE
		{
			SHOW,
			WAIT_DIALOG,
			READ,
			END,
		}

		private STATE m_state = STATE.SHOW;
		private Queue<NotifyInfo> m_infos;
		private List<int> m_shown_ids = new List<int>();
		private Sequence m_sub_seq;

		public SeqNotifyingNews()
		{
			// The notices are copied once here; later additions are not shown.
			m_infos = new Queue<NotifyInfo>(NotifyInfoWork.GetInfosForced().ToList());
		}

		public override bool Update()
		{
			switch (m_state) {
			case STATE.SHOW:
				ShowNext();
				break;
			case STATE.READ:
				if (m_sub_seq.Update()) {
					m_sub_seq = null;
					NotifyInfoWork.ClearImportantInfo();
					m_state = STATE.END;
				}
				break;
			}
			return m_state == STATE.END;
		}

		private void ShowNext()
		{
			while (m_infos.Count > 0) {
				NotifyInfo info = m_infos.Dequeue();
				ResGetNotifyInfoData data;
				// Notices without important data are skipped and not marked read.
				if (!NotifyInfoWork.NotifyDataDictionaryImportant.TryGetValue(info.id, out data) || data == null) {
					continue;
				}
				m_shown_ids.Add(info.id);
				// The ID is recorded before this check, so without a UI a notice is still sent as
				// read.
				if (uiController == null) {
					continue;
				}
				m_state = STATE.WAIT_DIALOG;
				uiController.ShowDialogOK(Dialog.TYPE.NORMAL, data.message, (s, e, a) => {
					if (e == UI_EVENT.CLOSE) {
						m_state = STATE.SHOW;
					}
				}, null);
				return;
			}

			// Nothing shown means no read request, only the clear.
			if (m_shown_ids.Count == 0) {
				NotifyInfoWork.ClearImportantInfo();
				m_state = STATE.END;
				return;
			}
			m_sub_seq = new SeqRequesting(NotifyInfoWork.CreateRequestReadData(m_shown_ids.ToArray(), null));
			m_state = STATE.READ;
		}
	}
}
