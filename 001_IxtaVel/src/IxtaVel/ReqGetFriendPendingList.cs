/*
 * Fetches the pending friend list for a login key and decodes uid and name pairs.
 * StartGetFriendPendingListAsync posts the query through the HttpRequest base with CompCallback as
 * its completion. CompCallback fills the shared m_data, which GetData also returns, and passes the
 * error code and m_data to the caller's callback.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using NetCore;

namespace IxtaVel
{
    /// <summary>
    /// フレンド申請中情報
    /// </summary>
	public class FriendPendingData
    {
		public UInt32 uid;							// UID
		public string user_name;					// ユーザー名
	}

	public class FriendPendingList
	{
		public uint total_num;
		public FriendPendingData[] list;
	}

public class ReqGetFriendPendingList : HttpRequest
{
	public delegate void CompCbFunc(uint error, FriendPendingList res);

	private CompCbFunc m_comp_cb_func = null;
	private FriendPendingList m_data = new FriendPendingList();
	
	/// <summary>
	/// Returns false, sending nothing, while a request runs or if the query, setup or Run fails.
	/// </summary>
	public bool StartGetFriendPendingListAsync(Byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null)
	{
		var isSucess = false;

		if (!IsRun())
		{
			var query = new HttpQuery(1024);
			query.Start(true);
			
			query.AddQueryParam("loginkey", loginkey, 20);

			if (query.End())
			{
				m_comp_cb_func = cb_func;

				if(SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_FRIEND_PENDING_LIST), query, crypt, CompCallback, 300000) && Run())
				{
					m_comp_cb_func = cb_func;
					
					isSucess = true;
				}
			}
		}

		return isSucess;
	}

	public FriendPendingList GetData()
	{
		return m_data;
	}

	/// <summary>
	/// Reply layout: a 4-byte error code; on 0, a 4-byte total_num and that many 36-byte records
	/// (big-endian uid, 32-byte NUL-padded UTF-8 name).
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

						// The limit here is 10 entries, lower than the other friend lists;
						// exceeding it skips parsing and reports an error through the callback.
						if (m_data.total_num > 10)
						{
							// When the callback runs, total_num keeps the rejected count, for
							// example 11, and list keeps any earlier array.
							m_nErrorCode = (uint)SERVER_ERR.UNKNOWN_COMMAND;
						}

						else if (m_data.total_num > 0)
						{
							// A reply too short for total_num records throws in this loop and is
							// reported as INVALID_DATA_RECVED.
							m_data.list = new FriendPendingData[m_data.total_num];

							for (int i = 0; i < m_data.total_num; ++i)
							{
								m_data.list[i] = new FriendPendingData();

								m_data.list[i].uid = (uint) IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
								p += Marshal.SizeOf(m_data.list[i].uid);

								m_data.list[i].user_name = Encoding.UTF8.GetString(m_pResponce, p, 32);
								m_data.list[i].user_name = m_data.list[i].user_name.TrimEnd(del);
								p += 32;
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
			m_nErrorCode = (uint)SERVER_ERR.INVALID_DATA_RECVED;
		}

		// Runs on every path; a non-OK status leaves m_nErrorCode unchanged here.
		if (m_comp_cb_func != null)
		{
			m_comp_cb_func(m_nErrorCode, m_data);
		}
	}
}
}
