/*
 * Fetches another user's friend list, sent as peer_uid together with the login key, and decodes a
 * uid, a name and three part ids for each entry. StartGetFriendOfFriendListAsync posts the query
 * through the HttpRequest base with CompCallback as its completion. CompCallback fills the shared
 * m_data, which GetData also returns, and then hands the error code and m_data to the caller's
 * callback.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using NetCore;

namespace IxtaVel
{
    /// <summary>
    /// フレンドのフレンド情報
    /// </summary>
	public class FriendOfFriendData
	{
		public UInt32 uid;							// UID
		public string user_name;					// ユーザー名
		public UInt16 hair_id;						// RID
		public UInt16 head_id;						// HID
		public UInt16 body_id;						// BID
	}

	public class FriendOfFriendList
	{
		public uint total_num;
		public FriendOfFriendData[] list;
	}

public class ReqGetFriendOfFriendList : HttpRequest
{
	public delegate void CompCbFunc(uint error, FriendOfFriendList res);

	private CompCbFunc m_comp_cb_func = null;
	private FriendOfFriendList m_data = new FriendOfFriendList();
	
	/// <summary>
	/// friend_uid is sent under the name peer_uid. Returns false, sending nothing, while a request
	/// runs or if the query, setup or Run fails.
	/// </summary>
	public bool StartGetFriendOfFriendListAsync(Byte[] loginkey, UInt32 friend_uid, bool crypt = false, CompCbFunc cb_func = null)
	{
		var isSucess = false;

		if (!IsRun())
		{
			var query = new HttpQuery(1024);
			query.Start(true);
			
			query.AddQueryParam("loginkey", loginkey, 20);
			query.AddQueryParam("peer_uid", friend_uid);

			if (query.End())
			{
				m_comp_cb_func = cb_func;

				if(SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_FRIEND_OF_FRIEND_LIST), query, crypt, CompCallback, 300000) && Run())
				{
					m_comp_cb_func = cb_func;
					
					isSucess = true;
				}
			}
		}

		return isSucess;
	}

	public FriendOfFriendList GetData()
	{
		return m_data;
	}

	/// <summary>
	/// Reply layout: a 4-byte error code; on 0, a 4-byte total_num and that many 42-byte records
	/// (4-byte uid, 32-byte name, three 2-byte ids), with integers big-endian.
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

						// More than 100 entries is rejected.
						if (m_data.total_num > 100)
						{
							// Parsing is skipped; when the callback runs, total_num keeps the
							// rejected count and list keeps any earlier array.
							m_nErrorCode = (uint)SERVER_ERR.UNKNOWN_COMMAND;
						}

						else if (m_data.total_num > 0)
						{
							// A total_num of 2 needs 8 + 2 * 42 = 92 bytes; a shorter reply throws
							// in the loop and ends as INVALID_DATA_RECVED.
							m_data.list = new FriendOfFriendData[m_data.total_num];

							for (int i = 0; i < m_data.total_num; ++i)
							{
								m_data.list[i] = new FriendOfFriendData();

								m_data.list[i].uid = (uint) IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
								p += Marshal.SizeOf(m_data.list[i].uid);

								m_data.list[i].user_name = Encoding.UTF8.GetString(m_pResponce, p, 32);
								m_data.list[i].user_name = m_data.list[i].user_name.TrimEnd(del);
								p += 32;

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
