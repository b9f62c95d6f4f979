/*
 * Asks the server which downloadable data items exist for a data type, sending the login key, the
 * type, the client's current version and a fixed client value. The byte[] StartAsync builds the
 * query and registers CompCallback; the string overload packs the key into 20 ASCII bytes and
 * forwards the call. CompCallback turns the big-endian reply into ResGetDownloadDataInfo, a count
 * plus records holding a version, a size and two fixed-width strings, and hands it with the error
 * code to the optional delegate; GetDownloadDataInfo returns the same instance.
 */
using System;
using UnityEngine;
namespace IxtaVel {
	public class DownloadDataInfo {
		public int version;
		public int size;
		public string ticket;
		public string name;
	}
	public class ResGetDownloadDataInfo {
		public int nums;
		public DownloadDataInfo[] infos;
	}
	public class ReqGetDownloadDataInfo : NetCore.HttpRequest {
		// 完了コールバック
		public delegate void CompCbFunc(uint error, ResGetDownloadDataInfo res);
		private CompCbFunc m_comp_cb_func;
		
		private ResGetDownloadDataInfo m_res = new ResGetDownloadDataInfo();
		
		/// <summary>
		/// data_type and now_version are cast to uint before sending, so -1 would go out as
		/// 4294967295; now_version defaults to 0.
		/// </summary>
		public bool StartAsync(byte[] loginkey,
		                       int data_type,
		                       int now_version = 0,
		                       bool crypt = false, 
		                       CompCbFunc cb_func = null)
		{
			bool res = false;
			if(!IsRun()) {
				NetCore.HttpQuery http_query = new NetCore.HttpQuery(1024);
				http_query.Start();
				http_query.AddQueryParam("loginkey", loginkey, 20);
				http_query.AddQueryParam("data_type_id", (uint)data_type);
				http_query.AddQueryParam("version", (uint)now_version);
				// This parameter is always the same literal and does not depend on any argument.
				http_query.AddQueryParam("client", 45u);
				if(http_query.End()) {
					m_comp_cb_func = cb_func;
					if(SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_DL_DATA_INFO), http_query, crypt, CompCallback, 300000)) {
						
						
						if(Run()) {
							m_comp_cb_func = cb_func;
							res = true;
						}
					}
				}
			}
			return res;
		}
		public ResGetDownloadDataInfo GetDownloadDataInfo()
		{
			return m_res;
		}
		// 通信終了コールバック関数
		private void CompCallback()
		{
			try {
				if(m_nStatusCode == 200) {	// HTTPは正常終了
					if(m_pResponce != null && m_pResponce.Length > 0) {
						int index = 0;
						// エラーコード
						char[] chars = new char[1];
						m_nErrorCode = (uint)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
						index += 4;
						// Records are parsed only for server error 0; otherwise m_res is left as
						// it was.
						if(m_nErrorCode == 0) {
							// dlデータの数
							m_res.nums = 	System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
							index += 4;
							// Each record is 4+4+32+64 = 104 bytes after an 8-byte header, so
							// record i starts at 8+104*i and two records need 216 bytes.
							if(m_res.nums > 0) {
								m_res.infos = new DownloadDataInfo[m_res.nums];
								for (int i = 0; i < m_res.nums; i++) {
									m_res.infos[i] = new DownloadDataInfo();
									m_res.infos[i].version = 	System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
									index += 4;
									m_res.infos[i].size    = 	System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
									index += 4;
									// Fixed-width UTF-8 fields; TrimEnd removes only the trailing
									// NUL padding.
									m_res.infos[i].ticket  = 	System.Text.Encoding.UTF8.GetString(m_pResponce, index, 32).TrimEnd(chars);
									index += 32;
									m_res.infos[i].name    =	System.Text.Encoding.UTF8.GetString(m_pResponce, index, 64).TrimEnd(chars);
									index += 64;
								}
							}
						}
					} else {
						DebugUtil.LogError("response is 0!!");
						// An empty body yields 0x12 here, not the 0xE000 used by the other list
						// requests in this set, so callers comparing codes must handle both.
						m_nErrorCode = 0x12;		//サーバから受け取ったレスポンスのデータが不正
					}
				}
			} catch (Exception e) {
				DebugUtil.LogError("error:"+e.Message);
				// Reading past the end of a short response throws and is reported as error code
				// 20.
				m_nErrorCode = 20;
			}
			if(m_comp_cb_func != null) {
				m_comp_cb_func(
					m_nErrorCode,
					m_res
					);
			}
		}
		/// <summary>
		/// Copies at most 20 characters of the key into a zeroed 20-byte buffer and forwards all
		/// other arguments unchanged.
		/// </summary>
		public bool StartAsync(string loginkey,
		                       int data_type,
		                       int now_version = 0,
		                       bool crypt = false, 
		                       CompCbFunc cb_func = null)
		{
			byte[] key = new byte[20];
			int copylen = loginkey.Length;
			if(copylen > 20){
				copylen = 20;
			}
			System.Array.Copy(System.Text.Encoding.GetEncoding("ascii").GetBytes(loginkey), 0, key, 0, copylen);
			
			return StartAsync(
				key, 
				data_type,
				now_version,
				crypt, 
				cb_func
				);
		}
	}
}
