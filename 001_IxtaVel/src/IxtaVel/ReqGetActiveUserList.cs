/*
 * Requests the list of active users for a login key and decodes the server's fixed-layout binary
 * reply into an ActiveUserList. StartGetActiveUserListAsync builds a POST query holding the
 * 20-byte key, registers CompCallback as the completion handler and starts the request through the
 * base class. CompCallback then parses m_pResponce, sets m_nErrorCode and passes both to the
 * caller's delegate. The same m_data object is refilled on each response and is also what GetData
 * returns.
 */
using System;
using UnityEngine;
namespace IxtaVel {
	public class ActiveUserList {
		public uint total_num;
		public ActiveUserData[] list;
	};
	public class ReqGetActiveUserList : NetCore.HttpRequest
	{
		// 完了コールバック
		public delegate void CompCbFunc(uint error, ActiveUserList res);

		private CompCbFunc m_comp_cb_func;

		/// <summary>
		/// Created once and refilled, not replaced, by each CompCallback, so earlier callers
		/// holding it see later results.
		/// </summary>
		private ActiveUserList m_data = new ActiveUserList();

		/// <summary>
		/// Returns false without sending when a request is already running, the query cannot be
		/// closed or setup or Run fails, and true only after Run succeeds; with a null callback the
		/// result must be read through GetData.
		/// </summary>
		public bool StartGetActiveUserListAsync(byte[] loginkey,
		                                        bool crypt = false, 
		                                        CompCbFunc cb_func = null)
		{
			bool res = false;
			if(!IsRun()) {
				NetCore.HttpQuery http_query = new NetCore.HttpQuery(1024);
				http_query.Start();
				// The key is always sent as exactly 20 bytes, the same size the string overloads
				// in the other requests build.
				http_query.AddQueryParam("loginkey", loginkey, 20);
				if(http_query.End()) {
					m_comp_cb_func = cb_func;
					if(SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_ACTIVE_USER_LIST), http_query, crypt, CompCallback, 300000)) {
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
			// A response shorter than its header or count claims makes BitConverter or GetString
			// throw; the catch turns that into error code 20 so the callback still runs.
			try {
				// For any other status nothing is parsed, m_nErrorCode is left as it was and the
				// callback still fires with m_data unchanged.
				if(m_nStatusCode == 200) {	// HTTPは正常終了
					if(m_pResponce != null && m_pResponce.Length > 0) {
						int index = 0;
						char[] chars = new char[1];
						
						// Integers arrive big-endian; NetworkToHostOrder swaps them to host order
						// and the uint cast keeps the bits, so bytes 00 00 00 05 become 5.
						m_nErrorCode = (uint)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
						index += 4;
						if(m_nErrorCode == 0) {
							// 拘束人数		
							m_data.total_num = (uint)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
							// Marshal.SizeOf of a uint is 4, so this advances the same 4 bytes as
							// the literal above.
							index += System.Runtime.InteropServices.Marshal.SizeOf(m_data.total_num);
							// 人数が多すぎるといけないので
							if(m_data.total_num > 100) {
								// A count above 100 is rejected with 0x100 and no list is built;
								// only counts from 1 to 100 allocate a new array.
								m_nErrorCode = 0x100;
							}
							// リスト確保
							else if(m_data.total_num > 0) {
								m_data.list = new ActiveUserData[m_data.total_num];
								// Each record is 4+32+4+64+64+2+2+2 = 174 bytes after an 8-byte
								// header, so entry i starts at 8+174*i; entry 2 begins at byte
								// 356.
								for (int i = 0; i < m_data.total_num; ++i) {
									m_data.list[i] = new ActiveUserData();
									// uid
									m_data.list[i].uid = (uint)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
									index += System.Runtime.InteropServices.Marshal.SizeOf(m_data.list[i].uid);
									// user_name
									m_data.list[i].user_name = System.Text.Encoding.UTF8.GetString(m_pResponce, index, 32).TrimEnd(chars);
									index += 32;
									// time
									m_data.list[i].time = (uint)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
									index += System.Runtime.InteropServices.Marshal.SizeOf(m_data.list[i].time);
									// hello_comment
									m_data.list[i].hello_comment = System.Text.Encoding.UTF8.GetString(m_pResponce, index, 64).TrimEnd(chars);
									index += 64;
									// eat_comment
									m_data.list[i].eat_comment = System.Text.Encoding.UTF8.GetString(m_pResponce, index, 64).TrimEnd(chars);
									index += 64;
									// hair_id
									m_data.list[i].hair_id = (ushort)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, index));
									index += System.Runtime.InteropServices.Marshal.SizeOf(m_data.list[i].hair_id);
									// head_id
									m_data.list[i].head_id = (ushort)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, index));
									index += System.Runtime.InteropServices.Marshal.SizeOf(m_data.list[i].head_id);
									// body_id
									m_data.list[i].body_id = (ushort)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, index));
									index += System.Runtime.InteropServices.Marshal.SizeOf(m_data.list[i].body_id);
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
			// Reached on every path, including HTTP errors and exceptions, so the delegate must
			// check the error code before trusting m_data.
			if(m_comp_cb_func != null) {
				m_comp_cb_func(
					m_nErrorCode,
					m_data
					);
			}
		}
		/// <summary>
		/// Returns the shared instance, not a copy; its contents change when the next response is
		/// parsed.
		/// </summary>
		public ActiveUserList GetData()
		{
			return m_data;
		}
	}
}
