/*
 * Fetches the BGM entries for a login key and decodes the binary reply into ResGetBGMList, a count
 * plus an array of BGMInfo records. Both StartAsync overloads end in the byte[] version, which
 * posts the key and registers CompCallback; the string overload first packs the key into a 20-byte
 * ASCII buffer. CompCallback reads the big-endian error code, count and records, then passes the
 * code and the shared m_res to the caller's delegate, and GetBGMList returns that same object.
 */
using System;
using UnityEngine;
namespace IxtaVel {
	public class BGMInfo {
		public int id;
		public string name;
		public string label;
		public int group_id;
		public int idol_id;
	}
	public class ResGetBGMList {
		public int nums;
		public BGMInfo[] infos;
	}
	public class ReqGetBGMList : NetCore.HttpRequest {
		// 完了コールバック
		public delegate void CompCbFunc(uint error, ResGetBGMList res);
		private CompCbFunc m_comp_cb_func;

		private ResGetBGMList m_res = new ResGetBGMList();
		
		/// <summary>
		/// Returns false when a request is already running or the query, setup or Run fails; true
		/// means the request was started.
		/// </summary>
		public bool StartAsync(byte[] loginkey, 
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
					if(SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_BGM_LIST), http_query, crypt, CompCallback, 300000)) {
						if(Run()) {
							m_comp_cb_func = cb_func;
							res = true;
						}
					}
				}
			}
			return res;
		}
		public ResGetBGMList GetBGMList()
		{
			return m_res;
		}
		// 通信終了コールバック関数
		private void CompCallback()
		{
			// Any read past the end of a short response throws and is reported through the catch
			// as error code 20.
			try {
				if(m_nStatusCode == 200) {	// HTTPは正常終了
					if(m_pResponce != null && m_pResponce.Length > 0) {
						int index = 0;
						// エラーコード
						char[] chars = new char[1];
						
						m_nErrorCode = (uint)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
						index += 4;
                        // Count and records are parsed only when the server returns error 0;
                        // otherwise m_res keeps its earlier contents.
                        if (m_nErrorCode == 0)
                        {
                            // bgmの数
                            m_res.nums = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
                            index += 4;
                            // bgm情報の代入
                            if (m_res.nums > 0)
                            {
                                // The count is not capped here; if the buffer holds fewer records
                                // than it claims, a read throws and the catch reports error 20. A
                                // count of zero or less skips allocation and leaves infos as
                                // before.
                                m_res.infos = new BGMInfo[m_res.nums];
                                // Each record is 4+144+32+4+4 = 188 bytes after an 8-byte header,
                                // so record 1 begins at byte 196.
                                for (int i = 0; i < m_res.nums; i++)
                                {
                                    m_res.infos[i] = new BGMInfo();

                                    m_res.infos[i].id = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
                                    index += 4;
                                    // Fixed 144-byte UTF-8 field; TrimEnd with the single default
                                    // char removes only the NUL padding.
                                    m_res.infos[i].name = System.Text.Encoding.UTF8.GetString(m_pResponce, index, 144).TrimEnd(chars);
                                    index += 144;
                                    m_res.infos[i].label = System.Text.Encoding.UTF8.GetString(m_pResponce, index, 32).TrimEnd(chars);
                                    index += 32;
                                    m_res.infos[i].group_id = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
                                    index += 4;
                                    m_res.infos[i].idol_id = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
                                    index += 4;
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
			if(m_comp_cb_func != null) {
				m_comp_cb_func(
					m_nErrorCode,
					m_res
					);
			}
		}
		/// <summary>
		/// Copies at most 20 characters into a zeroed 20-byte key, so "abc" gives 3 bytes followed
		/// by 17 zero bytes.
		/// </summary>
		public bool StartAsync(string loginkey,
		                       bool crypt = false, 
		                       CompCbFunc cb_func = null)
		{
			byte[] key = new byte[20];
			int copylen = loginkey.Length;
			if(copylen > 20){
				copylen = 20;
			}
			// ASCII gives one byte per character, so copylen taken from the string length never
			// exceeds the encoded array; non-ASCII characters become '?'.
			System.Array.Copy(System.Text.Encoding.GetEncoding("ascii").GetBytes(loginkey), 0, key, 0, copylen);
			
			return StartAsync(
				key, 
				crypt, 
				cb_func
				);
		}
	}
}
