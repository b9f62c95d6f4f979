/*
 * Sends the 20-byte login key to the CMP_DOWNLOAD_DATA endpoint and reports only the server's
 * result code. StartCmpDownloadDataAsync returns false while a request is still running.
 * CompCallback reads the big-endian code from the first four bytes and passes it to the stored
 * callback.
 */
using System;
using System.Net;

namespace IxtaVel {
	public class ReqCmpDownloadData : NetCore.HttpRequest {
		public delegate void CompCbFunc(uint error);
		private CompCbFunc m_comp_cb_func = null;
		public ReqCmpDownloadData() { }

		public bool StartCmpDownloadDataAsync(byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null) {
			bool res = false;
			if (!IsRun()) {
				NetCore.HttpQuery query = new NetCore.HttpQuery(1024);
				query.Start(true);
				query.AddQueryParam("loginkey", loginkey, 20);
				if (query.End()) {
					m_comp_cb_func = cb_func;
					if (this.SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.CMP_DOWNLOAD_DATA), query, crypt, new RequestCompCbFunc(CompCallback), 300000) && this.Run()) {
						m_comp_cb_func = cb_func;
						res = true;
					}
				}
			}
			return res;
		}
	
		/// <summary>
		/// A non-200 status passes m_nErrorCode on unchanged. An empty body gives 0xE000, and a
		/// body shorter than four bytes throws inside BitConverter and gives 20.
		/// </summary>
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
	}
}
