/*
 * Fetches a list of ranked users: it posts the loginkey and, on completion, parses a big-endian
 * error code, a count and that many entries of a 4-byte uid and a fixed 32-byte UTF-8 name. The
 * entries go into one RankingForOutingList that is reused across requests, and the optional
 * callback receives the error code and that list even when parsing failed.
 */
using System;
using System.Text;
using System.Net;
using System.Runtime.InteropServices;
using IxtaVel;
using NetCore;

//------------------------------------------------------
// 特定ランキングリスト
//------------------------------------------------------

namespace IxtaVel
{
	public class RankingForOutingData
	{
		public uint uid;
		public string user_name;
	}

	public class RankingForOutingList
	{
		public uint total_num;
		public RankingForOutingData[] list;
	}

	public class ReqGetRankingForOutingList : HttpRequest
	{
		public delegate void CompCbFunc(uint error, RankingForOutingList res);

		private CompCbFunc m_comp_cb_func;

		/// <summary>
		/// Created once and overwritten by each completion; GetData returns this same instance.
		/// </summary>
		RankingForOutingList m_data;

		public ReqGetRankingForOutingList()
		{
			m_data = new RankingForOutingList();
		}

		public bool StartGetRankingForOutingListAsync(byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null)
		{
			bool bRet = false;

			if(IsRun() == false)
			{
				HttpQuery query = new HttpQuery();


				query.Start(true);
				query.AddQueryParam("loginkey", loginkey, 20u);
				if(query.End() == true)
				{
					m_comp_cb_func = cb_func;

					if(SetupPostRequest(	ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_RANKING_FOR_OUTING_LIST),
											query,
											crypt,
											CompCallback, 300000
										) == true)
					{
						if(Run() == true)
						{
							m_comp_cb_func = cb_func;
							bRet = true;
						}
					}
				}
			}
			return(bRet);
		}

		public RankingForOutingList GetData() {
			return m_data;
		}

		private void CompCallback()
		{
			try
			{

				if(m_nStatusCode == 200)
				{
					if(m_pResponce != null && m_pResponce.Length > 0)
					{
						int idx = 0;
						// A one-element char array holds '\0', the only character TrimEnd strips
						// from the padded names.
						char[] tmp = new char[1];
						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;

						if(m_nErrorCode == (int)COMMON_ERROR_CODE.SUCCESS)
						{
							m_data.total_num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += Marshal.SizeOf(m_data.total_num);
							// Counts above 50 are rejected with INVALID_PARAMETOR. The list is
							// then left unparsed and the callback call that follows the try
							// block still notifies the caller.
							if (m_data.total_num > 50) {
								m_nErrorCode = (uint)COMMON_ERROR_CODE.INVALID_PARAMETOR;
							}
							else if (m_data.total_num > 0) {
								m_data.list = new RankingForOutingData[m_data.total_num];
								for(int i = 0; i < (int)m_data.total_num; ++i) {
									m_data.list[i] = new RankingForOutingData();
									m_data.list [i].uid = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += Marshal.SizeOf(m_data.list[i].uid);
									// Each name takes exactly 32 bytes, so one entry is 36 bytes.
									// Trailing NUL padding is trimmed: a 5-byte name followed by
									// 27 zero bytes gives a 5-character string. No byte-length
									// check precedes the loop, so a body shorter than total_num ×
									// 36 throws here and ends as error code 20.
									m_data.list [i].user_name = Encoding.UTF8.GetString(m_pResponce, idx, 32).TrimEnd(tmp); idx += 32;

								}
							}
						}
					}
					else
					{
						DebugUtil.LogError("response is 0!!");
						m_nErrorCode = (uint)COMMON_ERROR_CODE.FAIL;
					}
				}
			}
			catch(Exception e)
			{
				DebugUtil.LogError("error:" + e.Message);
				m_nErrorCode = 20;
			}
			
			if(m_comp_cb_func != null)
			{
				m_comp_cb_func(m_nErrorCode, m_data);
			}
		}
	}
}
