/*
 * Fetches footprint entries for a login key and a check_time value and decodes each entry's uid,
 * name, time, two comments and three part ids. StartGetFootprintListAsync sends the POST through
 * the HttpRequest base with CompCallback as its completion. CompCallback fills the shared m_data,
 * which GetData also returns, and then passes the error code and m_data to the caller's callback.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using NetCore;

namespace IxtaVel
{
    /// <summary>
    /// 足跡情報
    /// </summary>
	public class FootprintData
    {
		public UInt32 uid;							// UID
		public string user_name;					// ユーザー名
		public UInt32 footprint_time;				// 足跡付けた時間
		public string hello_comment;				// こんにちはコメント
		public string eat_comment;					// 食べたよコメント
		public UInt16 hair_id;						// RID
		public UInt16 head_id;						// HID
		public UInt16 body_id;						// BID
	}

	public class FootprintList
	{
		public uint total_num;
		public FootprintData[] list;
	}

public class ReqGetFootprintList : HttpRequest
{
	public delegate void CompCbFunc(uint error, FootprintList res);

	private CompCbFunc m_comp_cb_func = null;
	private FootprintList m_data = new FootprintList();
	
	/// <summary>
	/// Returns false, sending nothing, while a request runs or if the query, setup or Run fails.
	/// </summary>
	public bool StartGetFootprintListAsync(Byte[] loginkey, UInt32 check_time, bool crypt = false, CompCbFunc cb_func = null)
	{
		var isSucess = false;

		if (!IsRun())
		{
			var query = new HttpQuery(1024);
			query.Start(true);
			
			query.AddQueryParam("loginkey", loginkey, 20);
			query.AddQueryParam("check_time", check_time);

			if (query.End())
			{
				m_comp_cb_func = cb_func;

				if(SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_FOOTPRINT_LIST), query, crypt, CompCallback, 300000) && Run())
				{
					m_comp_cb_func = cb_func;
					
					isSucess = true;
				}
			}
		}

		return isSucess;
	}

	public FootprintList GetData()
	{
		return m_data;
	}

	/// <summary>
	/// Reply layout: a 4-byte error code; on 0, a 4-byte total_num and that many 174-byte records
	/// (4-byte uid, 32-byte name, 4-byte time, two 64-byte comments, three 2-byte ids), with
	/// integers big-endian.
	/// </summary>
	void CompCallback()
	{
		try
		{
			if (m_nStatusCode == (int) System.Net.HttpStatusCode.OK)
			{
				if (m_pResponce != null && m_pResponce.Length > 0)
				{
					int p = 0;

					char[] del = new char[] {'\0'};

					m_nErrorCode = (uint) IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
					p += sizeof(int);

					if (m_nErrorCode == 0)
					{
						m_data.total_num = (uint) IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
						p += Marshal.SizeOf(m_data.total_num);

						// More than 100 entries is treated as an error, which the callback after
						// the parse reports.
						if (m_data.total_num > 100)
						{
							// total_num keeps the rejected count and list keeps any earlier array,
							// so the callback sees both alongside this error.
							m_nErrorCode = (uint)SERVER_ERR.UNKNOWN_COMMAND;
						}

						else if (m_data.total_num > 0)
						{
							// A reply too short for total_num records makes BitConverter or
							// GetString throw, and the catch reports INVALID_DATA_RECVED.
							m_data.list = new FootprintData[m_data.total_num];

							for (int i = 0; i < m_data.total_num; ++i)
							{
								m_data.list[i] = new FootprintData();

								m_data.list[i].uid = (uint) IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
								p += Marshal.SizeOf(m_data.list[i].uid);

								m_data.list[i].user_name = Encoding.UTF8.GetString(m_pResponce, p, 32);
								m_data.list[i].user_name = m_data.list[i].user_name.TrimEnd(del);
								p += 32;

								m_data.list[i].footprint_time = (uint) IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
								p += Marshal.SizeOf(m_data.list[i].footprint_time);

								m_data.list[i].hello_comment = Encoding.UTF8.GetString(m_pResponce, p, 64);
								m_data.list[i].hello_comment = m_data.list[i].hello_comment.TrimEnd(del);
								p += 64;

								m_data.list[i].eat_comment = Encoding.UTF8.GetString(m_pResponce, p, 64);
								m_data.list[i].eat_comment = m_data.list[i].eat_comment.TrimEnd(del);
								p += 64;

								// The Int16 overload of NetworkToHostOrder swaps the two bytes,
								// and the result is then reinterpreted as ushort, so FF FF on the
								// wire becomes 65535.
								m_data.list[i].hair_id = (ushort) IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, p));
								p += Marshal.SizeOf(m_data.list[i].hair_id);

								m_data.list[i].head_id = (ushort) IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, p));
								p += Marshal.SizeOf(m_data.list[i].head_id);

								m_data.list[i].body_id = (ushort) IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, p));
								p += Marshal.SizeOf(m_data.list[i].body_id);
							}
						}
					}
				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					m_nErrorCode = (uint)SERVER_ERR.DIRECT_STRING_COUNT_SHORT;
				}
			}
		}
		catch (Exception e)
		{
			DebugUtil.LogError("error:" + e.Message);
			// Any exception during parsing becomes this code, and list may then hold entries that
			// are only partly set.
			m_nErrorCode = (uint)SERVER_ERR.INVALID_DATA_RECVED;
		}

		// Runs on every path, including a non-OK status, where m_nErrorCode is not changed here.
		if (m_comp_cb_func != null)
		{
			m_comp_cb_func(m_nErrorCode, m_data);
		}
	}
}
}
