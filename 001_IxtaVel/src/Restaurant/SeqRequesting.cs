/*
 * Sends one RequestData and waits for it. It retries AddRequest each frame until accepted, waits
 * until the manager reports the request started, then waits until the manager is no longer busy.
 * The error state is read from the manager. A null request ends immediately.
 */
using System;
using NetCore;

namespace Restaurant
{
	/// <summary>
	/// 通信を 1 つ送って終わるまで待つ. エラーは on_error に渡し, true が返ればそこで終わる.
	/// それ以外はエラーダイアログを出し, 閉じたら終わる (致命的なエラーなら再起動).
	/// </summary>
	public class SeqRequesting : Sequence
	{
		private enum STATE
		{
			ADD,
			WAIT_START,
			WAIT_END,
			ERROR_DIALOG,
			END,
		}

		private RequestData m_request;
		private Func<uint, bool> m_on_error;
		private STATE m_state;

		public SeqRequesting(RequestData request, Func<uint, bool> on_error = null)
		{
			m_request = request;
			m_on_error = on_error;
			m_state = (request != null) ? STATE.ADD : STATE.END;
		}

		public override bool Update()
		{
			switch (m_state) {
			case STATE.ADD:
				// 受け付けられるまで毎フレーム試す
				if (HttpRequestManager.AddRequest(m_request)) {
					m_state = STATE.WAIT_START;
				}
				break;
			case STATE.WAIT_START:
				// Waiting for the start first keeps the IsBusy check from passing before this
				// request has begun.
				if (HttpRequestManager.IsStarted(m_request.ID)) {
					m_state = STATE.WAIT_END;
				}
				break;
			case STATE.WAIT_END:
				if (HttpRequestManager.IsBusy()) {
					break;
				}
				if (HttpRequestManager.IsError()) {
					OnError();
				} else {
					m_state = STATE.END;
				}
				break;
			}
			return m_state == STATE.END;
		}

		private void OnError()
		{
			uint error = HttpRequestManager.GetErrorCode();
			// The error is cleared before handling so later requests do not see it.
			HttpRequestManager.ClearError();

			// A handler returning true takes over and no dialog appears.
			if (m_on_error != null && m_on_error(error)) {
				m_state = STATE.END;
				return;
			}

			bool is_fatal = NetworkManager.IsFatalError(error);
			if (uiController == null) {
				DebugUtil.LogError("SeqRequesting: error " + error + " (no UIController)");
				m_state = STATE.END;
				return;
			}

			m_state = STATE.ERROR_DIALOG;
			uiController.ShowErrorDialog((HTTP_ERROR)(int)error, is_fatal, (s, e, a) => {
				if (e != UI_EVENT.CLOSE) {
					return;
				}
				// After a fatal error the restaurant reboots once the dialog closes; either way
				// the sequence ends.
				if (is_fatal && RestaurantManager.Instance != null) {
					RestaurantManager.Instance.Reboot();
				}
				m_state = STATE.END;
			}, null);
		}
	}
}
