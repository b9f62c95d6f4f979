/*
 * Posts a new user's name and birthday month and day with the login key, and hands the server's
 * four-byte result code to an optional callback. StartCreateUserDataAsync checks the name, builds
 * the query and starts the request; CompCallback decodes the reply.
 */
using System;
using System.Net;

namespace IxtaVel {
	public class ReqCreateUserData : NetCore.HttpRequest {
		public delegate void CompCbFunc(uint error);
		ReqCreateUserData.CompCbFunc m_comp_cb_func = null;

		public ReqCreateUserData() {
		}
	
		public bool StartCreateUserDataAsync(byte[] loginkey, string name, byte birthday_m, byte birthday_d, bool crypt=false, CompCbFunc cb_func = null) {
			bool res = false;
			if (!IsRun()) {
				// Names must be 1 to 32 characters; anything else returns false before a query is
				// built. A null name throws here.
				if (name.Length == 0 || name.Length > 32) {
					return false;
				}
				NetCore.HttpQuery query = new NetCore.HttpQuery(1024);
				query.Start(true);
				query.AddQueryParam("loginkey", loginkey, 20);
				query.AddQueryParam("name", name);
				// Month and day are widened to uint with no range check, so values such as 0 or 31
				// for February are sent as given.
				query.AddQueryParam("birthday_m", (uint)birthday_m);
				query.AddQueryParam("birthday_d", (uint)birthday_d);
				if (query.End() == true) {
					m_comp_cb_func = cb_func;
					if (this.SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.CREATE_USER_DATA), query, crypt, new RequestCompCbFunc(CompCallback), 300000) && this.Run()) {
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
					// An empty body gives 0xE000 and a parse exception gives 20, while a non-200
					// status leaves the code as it was.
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
