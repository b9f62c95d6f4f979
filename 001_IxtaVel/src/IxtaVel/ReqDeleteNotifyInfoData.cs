/*
 * Asks the server to delete one notification by id for the logged-in user, and reports the result
 * code through an optional callback. One overload takes the 20-byte key directly. The string
 * overload converts the key to a fixed 20-byte buffer and forwards to it.
 */
using System;
using System.Net;
using System.Text;

namespace IxtaVel {
	public class ReqDeleteNotifyInfoData : NetCore.HttpRequest {
		public delegate void CompCbFunc(uint error);
		private CompCbFunc m_comp_cb_func = null;
		
		public ReqDeleteNotifyInfoData() {}

		public bool StartAsync(byte[] loginkey, int id, bool crypt = false, CompCbFunc cb_func = null) {
			bool res = false;
			if (!IsRun()) {
				NetCore.HttpQuery query = new NetCore.HttpQuery(1024);
				query.Start(true);
				query.AddQueryParam("loginkey", loginkey, 20);
				// The int id is cast to uint, so -1 is sent as 4294967295.
				query.AddQueryParam("id", (uint)id);
				if (query.End()) {
					m_comp_cb_func = cb_func;
					if (this.SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.DELETE_NOTIFY_INFO_DATA), query, crypt, new RequestCompCbFunc(CompCallback), 300000) && this.Run()) {
						m_comp_cb_func = cb_func;
						res = true;
					}
				}
			}
			return res;
		}
	
		private void CompCallback() {
			try {
				if (m_nStatusCode == 200) {
					if (m_pResponce != null && 0 < m_pResponce.Length) {
						int offset = 0;
						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));	offset += 4;
					} else {
						DebugUtil.LogError("response is 0!!");
						m_nErrorCode = 0xE000;
					}
				}
			} catch (Exception e) {
				DebugUtil.LogError("error:" + e.Message);
				m_nErrorCode = 20;
			}
			if (m_comp_cb_func != null) {
				m_comp_cb_func(m_nErrorCode);
			}
		}

		/// <summary>
		/// Keys shorter than 20 characters leave the rest of the buffer zero-filled, and longer
		/// ones are cut to their first 20 bytes. Each character becomes one ASCII byte, so "abc"
		/// gives 61 62 63 followed by 17 zero bytes.
		/// </summary>
		public bool StartAsync(string loginkey, int id, bool crypt = false, CompCbFunc cb_func = null) {
			byte[] loginkey_bin = new byte[20];
			int len = loginkey.Length;
			if (len > 20) { // Illegal format
				len = 20;
			}
			Array.Copy(Encoding.GetEncoding("ascii").GetBytes(loginkey), 0, loginkey_bin, 0, len);
			return this.StartAsync(loginkey_bin, id, crypt, cb_func);
		}
	}
}
