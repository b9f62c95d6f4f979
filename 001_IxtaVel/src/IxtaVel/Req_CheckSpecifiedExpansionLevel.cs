/*
 * Sends an expansion level with the login key and, on success, reads back one fixed-width text
 * field into a CheckSpecifiedExpansionLevel. The request keeps that object for later reads: the
 * same instance goes to the callback and is returned by GetData.
 */
using System;
using System.Net;
using System.Text;

namespace IxtaVel {
	/// <summary>
	/// Holds the decoded reply text. The object is reused, so after a failed call it still holds
	/// the text of the last successful one.
	/// </summary>
	public class CheckSpecifiedExpansionLevel{
		public string result_article;
	}
	
	public class ReqCheckSpecifiedExpansionLevel : NetCore.HttpRequest {
		public delegate void CompCbFunc(uint error, CheckSpecifiedExpansionLevel res);
		private CompCbFunc m_comp_cb_func = null;
		private CheckSpecifiedExpansionLevel m_data = new CheckSpecifiedExpansionLevel();

		public ReqCheckSpecifiedExpansionLevel() {
		}
	
		public bool StartCheckSpecifiedExpansionLevelAsync(byte[] loginkey, uint expansion_level, bool crypt=false, CompCbFunc cb_func = null) {
			bool res = false;
			if (!IsRun()) {
				NetCore.HttpQuery query = new NetCore.HttpQuery(1024);
				query.Start(true);
				query.AddQueryParam("loginkey", loginkey, 20);
				// The level is sent as the query parameter ex_level.
				query.AddQueryParam("ex_level", expansion_level);
				if (query.End() == true) {
					m_comp_cb_func = cb_func;
					if (this.SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.CHECK_SPECIFIED_EXPANSION_LEVEL), query, crypt, new RequestCompCbFunc(CompCallback), 300000) && this.Run()) {
						m_comp_cb_func = cb_func;
						res = true;
					}
				}
			}
			return res;
		}

		public CheckSpecifiedExpansionLevel GetData(){
			return m_data;
		}

		private void CompCallback() {
			try {
				if (m_nStatusCode == 200) {
					if (m_pResponce != null && 0 < m_pResponce.Length) {
						int offset = 0;
						char[] crlf = {'\0'};
						// 形式情報-エラー
						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));	offset += 4;
						if (m_nErrorCode == 0) {
							// The field is always 768 bytes of UTF-8, with trailing NUL padding
							// removed. A reply shorter than 4 + 768 bytes throws, and the catch
							// gives error 20.
							m_data.result_article = Encoding.UTF8.GetString(m_pResponce, offset, 768).TrimEnd(crlf);offset += 768;//256*3
						}
					}else {
						DebugUtil.LogError("response is 0!!");
						m_nErrorCode = 0xE000;
					}
				}
			} catch (Exception e) {
				DebugUtil.LogError("error:" + e.Message);
				m_nErrorCode = 20;
			}
			if (m_comp_cb_func != null) {
				// Called on success and on failure alike; m_data is passed even when
				// result_article was not updated.
				m_comp_cb_func(m_nErrorCode, m_data);
			}
		}
	}
}
