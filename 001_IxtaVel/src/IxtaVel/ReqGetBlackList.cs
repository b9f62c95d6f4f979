/*
 * Retrieves the user's black list for a login key: the maximum number of entries, the current
 * count and a uid and name for each entry. StartGetBlackListAsync posts the 20-byte key and
 * registers CompCallback. CompCallback decodes the big-endian binary reply into the shared m_data
 * and reports it, with the error code, to the optional delegate, while GetData exposes that same
 * object.
 */
using System;
namespace IxtaVel {
	public class BlackData {
		public uint uid;
		public string user_name;
	}
	public class BlackList {
		public uint max_num;
		public uint total_num;
		public BlackData[] list;
	};
	public class ReqGetBlackList : NetCore.HttpRequest
	{
		// 完了コールバック
		public delegate void CompCbFunc(uint error, BlackList res);

		private CompCbFunc m_comp_cb_func;
		
		/// <summary>
		/// Created once and refilled by each CompCallback rather than replaced.
		/// </summary>
		private BlackList m_data = new BlackList();
		
		/// <summary>
		/// Returns false when busy or when query setup or Run fails, and true once the request is
		/// running.
		/// </summary>
		public bool StartGetBlackListAsync(byte[] loginkey, 
		                                   bool crypt = false,
		                                   CompCbFunc cb_func = null)
		{
			bool res = false;
			if(!IsRun()) {
				NetCore.HttpQuery http_query = new NetCore.HttpQuery(1024);
				http_query.Start();
				http_query.AddQueryParam("loginkey", loginkey, 20);
				if(http_query.End()) {
					m_comp_cb_func = cb_func;
					if(SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_BLACK_LIST), http_query, crypt, CompCallback, 300000)) {
						if(Run()) {
							m_comp_cb_func = cb_func;
							res = true;
						}
					}
				}
			}
			return res;
		}
		// 通信終了コールバック関数
		private void CompCallback()
		{
			try {
				if(m_nStatusCode == 200) {	// HTTPは正常終了
					if(m_pResponce != null && m_pResponce.Length > 0) {
						int index = 0;
						char[] chars = new char[1];
						
						m_nErrorCode = (uint)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
						index += 4;
						if(m_nErrorCode == 0) {
							// 最大登録数
							m_data.max_num = (uint)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
							index += System.Runtime.InteropServices.Marshal.SizeOf(m_data.max_num);
							// 登録数
							m_data.total_num = (uint)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
							index += System.Runtime.InteropServices.Marshal.SizeOf(m_data.total_num);
							// 登録数が多すぎるといけないので
							if(m_data.total_num > 100) {
								// More than 100 entries is rejected with 0x100, and the list keeps
								// its previous contents.
								m_nErrorCode = 0x100;
							}
							// リスト確保
							else if(m_data.total_num > 0) {
								m_data.list = new BlackData[m_data.total_num];
								// Each entry is 36 bytes (4-byte uid plus 32-byte name) after a
								// 12-byte header, so entry i starts at 12+36*i and three entries
								// need 120 bytes in all.
								for (int i = 0; i < m_data.total_num; ++i) {
									m_data.list[i] = new BlackData();
									// uid
									m_data.list[i].uid = (uint)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
									index += System.Runtime.InteropServices.Marshal.SizeOf(m_data.list[i].uid);
									// user_name
									m_data.list[i].user_name = System.Text.Encoding.UTF8.GetString(m_pResponce, index, 32).TrimEnd(chars);
									index += 32;
								}
							}
						}
					} else {
						DebugUtil.LogError("response is 0!!");
						m_nErrorCode = 0xE000;		//サーバから受け取ったレスポンスのデータが不正
					}
				}
			} catch (Exception e) {
				DebugUtil.LogError("error:"+e.Message);
				m_nErrorCode = 20;
			}
			// Called on every path, including failures, with the same m_data instance.
			if(m_comp_cb_func != null) {
				m_comp_cb_func(
					m_nErrorCode,
					m_data
					);
			}
		}
		public BlackList GetData()
		{
			return m_data;
		}
	}
}
